/*
 * Backs the favorites screen: it logs the user in through the shared LoginViewModel, loads
 * favorite folders and their songs, and steps through the selected folder's songs for playback. A
 * successful login fetches folders. The folder-load callback then selects the first folder and
 * requests its music, and the music-load callback refreshes FavoriteMusicList. Song selection,
 * play, pause and playlist requests leave as Messenger messages, while PlayNextMsg and PlayPrevMsg
 * come back in and move the selection. The login fields are restored from GlobalSetting at
 * construction.
 */
using ZalteTec.Common;
using ZalteTec.Models;
using ZalteTec.Models.Message;
using ZalteTec.Protocol;
using ZalteTec.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Media.Imaging;
namespace ZalteTec.ViewModels
{
    public class FavoriteViewModel : ViewModelBase
    {
        private const string PasswordDescription = "上次保存的密码";
        /// <summary>
        /// Holds the single shared instance that GetInstance creates on first use; the constructor
        /// is private.
        /// </summary>
        private static FavoriteViewModel Instance;
        private List<FavoriteFolder> _favoriteFolderList;
        private FavoriteFolder _selectFolder;

        private SongInfo _selectSong;

        private BitmapImage _captchaImg;
        private string _password;
        /// <summary>
        /// Set only in Login, and reused by LoginWithCaptcha, so a captcha retry sends the hash
        /// from the last Login call.
        /// </summary>
        private string HashPassword;
        private string _userId;
        private bool _isRemember;

        public bool IsShowList;
        public EventHandler OnLoginCompleted;

        public List<FavoriteFolder> FavoriteFolderList
        {
            get { return _favoriteFolderList; }
            set
            {
                _favoriteFolderList = value;
                OnPropertyChanged("FavoriteFolderList");
            }
        }

        public FavoriteFolder SelectFolder
        {
            get { return _selectFolder; }
            set
            {
                _selectFolder = value;
                OnPropertyChanged("SelectFolder");
            }
        }
        /// <summary>
        /// Has no setter; bindings learn of changes through the LoadMusicCompleted callback or a
        /// SelectFolder change seen by the view. It is null while no folder is selected.
        /// </summary>
        public List<SongInfo> FavoriteMusicList
        {
            get { 
                if(SelectFolder==null)
                {
                    return null;
                }
                else
                {
                    return SelectFolder.musicModels;
                }
            
            
            }
           
        }

       

        public SongInfo SelectSong
        {
            get { return _selectSong; }
            // SongSelected runs before the change notification, so the SelectSongMsg goes out
            // before bound views update.
            set
            {
                _selectSong = value;
                SongSelected();
                OnPropertyChanged("SelectSong");
            }
        }

        public BitmapImage CaptchaImg
        {
            get { return _captchaImg; }
            set
            {
                _captchaImg = value;
                OnPropertyChanged("CaptchaImg");
            }
        }
        public String Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }
        public String UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                OnPropertyChanged("UserId");
            }
        }
        public bool IsRemember
        {
            get { return _isRemember; }
            set
            {
                _isRemember = value;


                OnPropertyChanged("IsRemember");
            }
        }






        public static FavoriteViewModel GetInstance()
        {
            if (Instance == null)
            {
                Instance = new FavoriteViewModel();
            }
            return Instance;
        }

        public FavoriteFolderModels FavoriteFolders = new FavoriteFolderModels();
        /// <summary>
        /// Shared with other users of LoginViewModel, so its login events reach this instance too.
        /// </summary>
        public LoginViewModel loginHelper = LoginViewModel.GetInstance();
        private FavoriteViewModel()
        {
            // Every folder load replaces the list, selects the first folder and asks for its
            // music; an empty result leaves SelectFolder as it was.
            FavoriteFolders.LoadFoldersCompleted = (o, e) =>
            {
                FavoriteFolderList = FavoriteFolders.ToList();
                if(FavoriteFolderList.Count>0)
                {
                    SelectFolder = FavoriteFolderList[0];
                    GetMusicInFolder();
                }
            };
            FavoriteFolders.LoadMusicCompleted = (o, e) =>
            {
                OnPropertyChanged("FavoriteMusicList");
            };
            
            // Only messages whose CurrentPlayType is Favorite are handled; playback restarts only
            // when the selection moved and the player was already playing.
            Messenger.AddListener(this, "PlayNextMsg", (o, msg) =>
            {
                var realMsg = msg as PlayNextMsg;
                if (realMsg.CurrentPlayType != Models.Enum.SongType.Favorite) return;

                if( PlayNext()&& realMsg.CurrentStatus==Models.Enum.PlayStatus.Playing)
                {
                    Play();
                }
            });
            // Reads the message as PlayNextMsg, the same type the next-song handler uses.
            Messenger.AddListener(this, "PlayPrevMsg", (o, msg) =>
            {
                var realMsg = msg as PlayNextMsg;
                if (realMsg.CurrentPlayType != Models.Enum.SongType.Favorite) return;
                if (PlayPrev() && realMsg.CurrentStatus == Models.Enum.PlayStatus.Playing)
                {
                    Play();
                }
            });

           

            // Removing before adding keeps exactly one subscription of this method on the shared
            // helper.
            loginHelper.LoginCompleted -= loginHelper_LoginCompleted;
            loginHelper.LoginCompleted += loginHelper_LoginCompleted;


            loginHelper.LoginNeedCaptcha -= loginHelper_LoginNeedCaptcha;
            loginHelper.LoginNeedCaptcha += loginHelper_LoginNeedCaptcha;
       
            GetSettting();

           

            
        }
        /// <summary>
        /// Restores the remember flag and, only when it is set, the last user id; the password
        /// field is not filled here.
        /// </summary>
        private void GetSettting()
        {
            IsRemember = GlobalSetting.IsRemeberPasswd();
            if (IsRemember)
            {
                UserId = GlobalSetting.GetLastQQUin();
               
            }
        }
      

        void loginHelper_LoginCompleted(object sender, EventArgs e)
        {

            // The sender doubles as a success flag; only a true value starts the folder fetch,
            // while the event and the LoginMsg go out on every outcome.
            if (sender != null && Convert.ToBoolean(sender) == true)
            {
                var protocolFavFolder = new ProtocolGetFavFolder(FavoriteFolders.OnGetFavFolderComplete);
                protocolFavFolder.GetFolder();
            }
            if (OnLoginCompleted != null)
                OnLoginCompleted.Invoke(sender, e);
            Messenger.Send(this, "LoginMsg", sender);
        }

        /// <summary>
        /// 需要验证码
        /// </summary>
        private async void loginHelper_LoginNeedCaptcha(object sender, EventArgs e)
        {

            // Decodes the helper's base64 captcha into an image before raising OnLoginNeedCaptcha,
            // so the view can show CaptchaImg when the event arrives.
            this.CaptchaImg = await ImageHelper.FromBytes(Convert.FromBase64String(loginHelper.CaptchaEncode));
            if (OnLoginNeedCaptcha != null)
                OnLoginNeedCaptcha(null, null);
        }
        public void Login()
        {
            // A blank password aborts without contacting the helper.
            if (string.IsNullOrWhiteSpace(Password)) return;
           
            // When Password equals the placeholder constant, the hash already held in HashPassword
            // is sent instead of hashing the placeholder text.
            if (Password != PasswordDescription)
            {
                HashPassword = MD5Core.GetHashString(Password);
            }
            // Remember is forced to true on every login, so the flag and the user id are always
            // saved before the request.
            IsRemember = true;
            GlobalSetting.SetRemeberPasswd(IsRemember);
            if (IsRemember)
            {
                GlobalSetting.SetLastQQUin(UserId);
            }
            loginHelper.Login(UserId, HashPassword);

        }
        /// <summary>
        /// Assumes Login ran first, since it reuses the stored user id and hash.
        /// </summary>
        public void LoginWithCaptcha(string Captcha)
        {

            loginHelper.LoginWithCaptcha(UserId, HashPassword, Captcha);
        }
        /// <summary>
        /// Loads music for SelectFolder; the result surfaces through LoadMusicCompleted.
        /// </summary>
        public void GetMusicInFolder()
        {
            FavoriteFolders.GetMusic(SelectFolder);
         

        }
        public void AddFolder()
        { }
        public void DeleteFolder()
        {

        }

        #region 歌曲操作
        public EventHandler OnLoginNeedCaptcha;
        private void SongSelected()
        {
            // Clearing the selection sends no message.
            if (SelectSong == null) return;
            Messenger.Send(this, "SelectSongMsg", new SelectSongMsg(SelectSong,null));
        }
        /// <summary>
        /// Moves the selection forward without wrapping and returns whether it moved. For example,
        /// with 3 songs and index 1 selected, it selects index 2 and returns true. From index 2,
        /// Count 3 is not greater than 3, so it returns false. With no selection it picks the first
        /// song.
        /// </summary>
        private bool PlayNext()
        {

            if (FavoriteMusicList == null || FavoriteMusicList.Count < 1) return false;
            if (SelectSong == null)
            {
                SelectSong = FavoriteMusicList[0];
                return true;
            }
            else
            {
                // A song not found in the current list gives -1 and counts as no move.
                var index = FavoriteMusicList.IndexOf(SelectSong);
                if (index > -1 && FavoriteMusicList.Count > index + 1)
                {
                    SelectSong = FavoriteMusicList[index + 1];
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Mirror of PlayNext: with no selection it picks the last song, and at index 0 or when the
        /// song is not in the list it returns false.
        /// </summary>
        private bool PlayPrev()
        {
            if (FavoriteMusicList == null || FavoriteMusicList.Count < 1) return false;
            if (SelectSong == null)
            {
                SelectSong = FavoriteMusicList[FavoriteMusicList.Count - 1];
                return true;
            }
            else
            {
                var index = FavoriteMusicList.IndexOf(SelectSong);
                if (index > 0)                    
                {
                    SelectSong = FavoriteMusicList[index - 1];
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Sends the selected song together with the whole folder list, so the player can continue
        /// through the folder.
        /// </summary>
        public void Play()
        {
            Messenger.Send(this, "PlaySongMsg", new SelectSongMsg(SelectSong,FavoriteMusicList));
        }
        public void Pause()
        {
            Messenger.Send(this, "PauseSong", null);
        }
        
        


        #endregion



        /// <summary>
        /// Null or empty lists send no message.
        /// </summary>
        public void AddToPlayList(List<SongInfo> songs)
        {
            if (songs == null || songs.Count < 1) return;
         
            var msg = new AddToPlaylistMsg { songs = songs };
            Messenger.Send(this, "AddToPlayList", msg);
        }
    }
}
