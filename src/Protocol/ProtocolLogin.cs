/*
 * Both login calls clear the stored account info before sending, then Parse reads the <meta> block
 * of the reply. A ret of 0 fills uin, auth, name and face and reports success. 101 hands the
 * captcha key and image to the captcha callback. Any other value reports failure with the decoded
 * message.
 */
using System;
using System.Xml.Linq;
using ZalteTec.Common;
using ZalteTec.Helper;
namespace ZalteTec.Protocol
{
    /// <summary>
    /// Logs in with a password hash and, when the server asks, with a captcha; on success it stores
    /// the account details in ZalteTecClientInfo.
    /// </summary>
    public class ProtocolLogin : ProtocolBase
    {
        public delegate void OnLogin(bool bSuccessful,string message);
        public delegate void OnLoginNeedCaptcha(string strCaptchaKey, string strCaptchaEncode);

        private readonly OnLogin onLogin;
        private readonly OnLoginNeedCaptcha onLoginNeedCaptcha;

        public ProtocolLogin(OnLogin onLogin, OnLoginNeedCaptcha onLoginNeedCaptcha)
            : base(CgiSource.ISD)
        {
            this.onLogin = onLogin;
            this.onLoginNeedCaptcha = onLoginNeedCaptcha;
        }
        public void Login(string uin,string pwdHash)
        {
            // Cleared first, so a failed or unanswered login leaves no earlier account values
            // behind.
            ZalteTecClientInfo.ClearAccountInfo();
            string postBody = string.Format(ZalteTec.Helper.Protocol.GetLoginStr(),
                                              ZalteTecClientInfo.uid,
                                              ZalteTecClientInfo.sid,
                                              ZalteTecClientInfo.protocolVer,
                                              uin,
                                              pwdHash,
                                              10000);
            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_LOGIN, postBody);
        }

        public void LoginWithCaptcha(string uin, string pwdHash, string strCaptchaKey, string strCaptcha)
        {
            ZalteTecClientInfo.ClearAccountInfo();
            // Only the captcha text is Base64-encoded; the key goes in exactly as the server sent
            // it.
            strCaptcha = Base64Helper.Base64Encode(strCaptcha);
            string postBody = string.Format(ZalteTec.Helper.Protocol.GetLoginWithCodeStr(),
                                            ZalteTecClientInfo.uid,
                                            ZalteTecClientInfo.sid,
                                            uin,
                                            pwdHash,
                                            strCaptchaKey,
                                            strCaptcha,
                                            10000);

            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_LOGIN, postBody);
        }

        protected override void Parse(string strContent)
        {
            XElement element = XElement.Parse(strContent);
            XElement body = element.Element("body");
            XElement meta = body.Element("meta");
            // Convert.ToInt32 throws on non-numeric text; OnReceive then logs the error and
            // neither callback is called.
            int retn = Convert.ToInt32(meta.Element("ret").Value);
            // The message comes from the first attribute of <ret>, Base64-decoded, and reaches
            // onLogin on both success and failure.
            string msg = meta.Element("ret").FirstAttribute.Value;
            msg = Base64Helper.Base64Decode(msg);
            if (retn == 0)
            {
                ZalteTecClientInfo.uin = meta.Element("qq").Value;
                ZalteTecClientInfo.auth = meta.Element("auth").Value;
                // The name arrives Base64-encoded; qq, auth and face are stored as they are.
                ZalteTecClientInfo.name = Base64Helper.Base64Decode(meta.Element("name").Value);
                ZalteTecClientInfo.face = meta.Element("face").Value;
                onLogin(true, msg);
            }
            else
            {
                if (101 == retn)        //需要输入验证码
                {
                    string skey = meta.Element("skey").Value;
                    string img = meta.Element("img").Value;
                    // onLogin isn't called in this case; the key matches the strCaptchaKey
                    // parameter of LoginWithCaptcha.
                    onLoginNeedCaptcha(skey, img);
                }
                else
                {
                    onLogin(false,msg);
                }
            }
        }
    }
}
