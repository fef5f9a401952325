/*
 * Opens a session, logs in and loads favourites against the test server, through ProtocolSession,
 * LoginViewModel and the favourite-folder protocol. ZalteTecClientInfo holds uid, sid, uin, auth
 * and name as static state shared by all these tests. So each test opens its own session first,
 * and reads the results of a login from those fields.
 */
using System;
using System.Linq;
using Xunit;
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Protocol;
using ZalteTec.ViewModels.Controls;

namespace ZalteTec.Tests
{
    [Collection("server")]
    public class SessionAndLoginTests
    {
        /// <summary>
        /// ProtocolSession.GetSession first reads the saved user id from Windows' local settings,
        /// which are not here; this sends what it sends after that. Its Parse sets uid and sid,
        /// then saves the uid in those settings (which throws here, before the forbidden switch is
        /// read).
        /// </summary>
        class SessionRequest : ProtocolSession
        {
            /// <summary>
            /// Formats the session request with a fixed user id, the client protocol version and
            /// 10000, and sends it to the session CGI.
            /// </summary>
            public void Send()
            {
                Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_GETSESSION, string.Format(Helper.Protocol.GetSessionStr(), "UnknownUserId", ZalteTecClientInfo.protocolVer, 10000));
            }
        }

        /// <summary>
        /// sid is cleared first, so the wait ends only when this request's reply sets it.
        /// </summary>
        public static void OpenSession()
        {
            ZalteTecClientInfo.sid = null;
            new SessionRequest().Send();
            ServerFixture.WaitFor(() => ZalteTecClientInfo.sid != null);
        }

        [Fact]
        public void TheSessionGivesUidAndSid()
        {
            // uid is cleared so that a non-empty uid after the wait can only come from this reply.
            ZalteTecClientInfo.uid = null;
            OpenSession();
            Assert.False(string.IsNullOrEmpty(ZalteTecClientInfo.uid));
        }

        /// <summary>
        /// Returns the outcome of one login. The handler is removed afterwards so that later logins
        /// do not write into this call's result.
        /// </summary>
        static bool? Login(string uin, string password)
        {
            bool? result = null;
            var login = LoginViewModel.GetInstance();
            // LoginCompleted passes the outcome as its sender, boxed as a bool.
            EventHandler done = (o, e) => result = (bool)o;
            login.LoginCompleted += done;
            // The password is sent as its MD5 hash string.
            login.Login(uin, MD5Core.GetHashString(password));
            ServerFixture.WaitFor(() => result != null);
            login.LoginCompleted -= done;
            return result;
        }

        [Fact]
        public void LoginSucceedsWithTheRightPasswordFailsWithAWrongOneAndLogoutForgetsIt()
        {
            OpenSession();

            // A wrong password reports false and leaves auth empty.
            Assert.False(Login("10001", "wrong"));
            Assert.True(string.IsNullOrEmpty(ZalteTecClientInfo.auth));

            Assert.True(Login("10001", "secret1"));
            Assert.Equal("10001", ZalteTecClientInfo.uin);
            Assert.Equal("Listener", ZalteTecClientInfo.name);
            Assert.True(LoginViewModel.GetInstance().Logined);

            // Logging out forgets the account and keeps the session.
            LoginViewModel.GetInstance().Logout();
            Assert.True(string.IsNullOrEmpty(ZalteTecClientInfo.uin) && string.IsNullOrEmpty(ZalteTecClientInfo.auth));
            Assert.False(LoginViewModel.GetInstance().Logined);
            Assert.False(string.IsNullOrEmpty(ZalteTecClientInfo.sid));
        }

        [Fact]
        public void ACaptchaLoginAsksAgainAfterAWrongCodeAndSendsTheTypedCode()
        {
            OpenSession();
            var login = LoginViewModel.GetInstance();
            bool asked = false;
            EventHandler ask = (o, e) => asked = true;
            login.LoginNeedCaptcha += ask;
            // This account answers with a captcha challenge. CaptchaEncode holds it as Base64,
            // which must decode to at least one byte.
            login.Login("10002", MD5Core.GetHashString("secret2"));
            ServerFixture.WaitFor(() => asked);
            Assert.NotEmpty(Convert.FromBase64String(login.CaptchaEncode));

            // A wrong code brings the challenge back.
            asked = false;
            // The code "0000" is refused, and LoginNeedCaptcha fires again.
            login.LoginWithCaptcha("10002", MD5Core.GetHashString("secret2"), "0000");
            ServerFixture.WaitFor(() => asked);
            login.LoginNeedCaptcha -= ask;

            bool? result = null;
            EventHandler done = (o, e) => result = (bool)o;
            login.LoginCompleted += done;
            // With the accepted code, LoginWithCaptcha completes like a plain login and sets uin.
            login.LoginWithCaptcha("10002", MD5Core.GetHashString("secret2"), "7K3Q");
            ServerFixture.WaitFor(() => result != null);
            login.LoginCompleted -= done;
            Assert.True(result);
            Assert.Equal("10002", ZalteTecClientInfo.uin);
        }

        [Fact]
        public void FavouriteFoldersOfTheLoggedInAccountThenTheSongsOfOne()
        {
            OpenSession();
            Assert.True(Login("10001", "secret1"));

            // As FavoriteViewModel joins them after a login.
            var folders = new FavoriteFolderModels();
            bool loaded = false;
            folders.LoadFoldersCompleted = (o, e) => loaded = true;
            // The protocol is given the folder model's own completion handler, which fills the
            // list and then raises LoadFoldersCompleted.
            new ProtocolGetFavFolder(folders.OnGetFavFolderComplete).GetFolder();
            ServerFixture.WaitFor(() => loaded);
            Assert.Equal(new[] { "Favourites", "Road Trip" }, folders.Select(x => x.name));

            bool songs = false;
            folders.LoadMusicCompleted = (o, e) => songs = true;
            // Loads the songs of the second folder and raises LoadMusicCompleted when done.
            folders.GetMusic(folders[1]);
            ServerFixture.WaitFor(() => songs);
            // Only the folder's online songs are kept.
            Assert.Equal(2, folders[1].musicModels.Count);
        }
    }
}
