/*
 * A single shared view model runs login through a new ProtocolLogin per attempt and exposes
 * Logining and Logined for binding. Login and LoginWithCaptcha clear the cancel flag, set
 * Logining, and pass OnLogin and OnLoginNeedCaptcha as callbacks. OnLogin clears the captcha data,
 * sets both flags and raises LoginCompleted. OnLoginNeedCaptcha stores the key and encoding and
 * raises LoginNeedCaptcha, unless CancelLogin was called since the attempt began, so the UI can
 * collect a captcha and call LoginWithCaptcha.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;
using ZalteTec.Protocol;

namespace ZalteTec.ViewModels.Controls
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first GetInstance call; the private constructor leaves GetInstance as the
        /// only way to obtain an instance.
        /// </summary>
        private static LoginViewModel Instance;

        private bool _Logined;
        public bool Logining
        {
            get { return _Logining; }
            set
            {
                _Logining = value;
                OnPropertyChanged("Logining");
            }
        }
        public bool Logined
        {
            get { return _Logined; }
            set
            {
                _Logined = value;
                OnPropertyChanged("Logined");
            }
        }
        private bool _Logining;

        /// <summary>
        /// Set only by CancelLogin and cleared at the start of each attempt; it suppresses captcha
        /// callbacks but not OnLogin.
        /// </summary>
        private bool ManualCancelLogin;

        //used for login with captcha
        public string CaptchaKey;
        public string CaptchaEncode;

        private LoginViewModel()
        {
        }

        public static LoginViewModel GetInstance()
        {
            if (Instance == null)
                Instance = new LoginViewModel();
            return Instance;
        }

        public void Login(string uin, string pwdHash)
        {
            ManualCancelLogin = false;
            this.Logining = true;
            ProtocolLogin protocolLogin = new ProtocolLogin(OnLogin, OnLoginNeedCaptcha);
            protocolLogin.Login(uin, pwdHash);
        }

        public void LoginWithCaptcha(string uin, string pwdHash, string captcha)
        {
            ManualCancelLogin = false;
            Logining = true;
            ProtocolLogin protocolLogin = new ProtocolLogin(OnLogin, OnLoginNeedCaptcha);
            // CaptchaKey is the value stored by the last OnLoginNeedCaptcha; OnLogin empties it,
            // so after any completed attempt this sends an empty key.
            protocolLogin.LoginWithCaptcha(uin, pwdHash, CaptchaKey, captcha);
        }

        /// <summary>
        /// Ignores the captcha requests of the attempt under way.
        /// </summary>
        public void CancelLogin()
        {
            ManualCancelLogin = true;
        }

        /// <summary>
        /// Forgets the account; the session stays.
        /// </summary>
        public void Logout()
        {
            ZalteTecClientInfo.ClearAccountInfo();
            Logined = false;
        }

        private void OnLogin(bool bSuccessful, string message)
        {
            // Captcha data is cleared on success and on failure alike.
            this.CaptchaKey = string.Empty;
            this.CaptchaEncode = string.Empty;
            this.Logining = false;
            this.Logined = bSuccessful;
            // The success flag goes out as the boxed sender with null args; the message text is
            // not passed on.
            if (LoginCompleted != null)
                LoginCompleted(bSuccessful, null);
        }

        private void OnLoginNeedCaptcha(string strCaptchaKey, string strCaptchaEncode)
        {
            if (!ManualCancelLogin)
            {
                this.CaptchaKey = strCaptchaKey;
                this.CaptchaEncode = strCaptchaEncode;
                if (LoginNeedCaptcha != null)
                    LoginNeedCaptcha(this, EventArgs.Empty);
            }
        }

        public event EventHandler LoginNeedCaptcha;
        public event EventHandler LoginCompleted;

        public BitmapImage CaptchaImg
        {
            get { return _captchaImg; }
            set
            {
                _captchaImg = value;
                OnPropertyChanged("CaptchaImg");
            }
        }
        private BitmapImage _captchaImg;
        
    }
}
