/*
 * Reads and writes a few per-app values in the Windows local settings container under fixed string
 * keys. The public getters and setters for the last QQ uin, the remember-password flag, the
 * remembered password string and the user id each pass their key to one of three private helpers.
 * Those helpers fetch ApplicationData.Current.LocalSettings on every call, so the class caches no
 * state. Missing keys come back as an empty string or the type's default.
 */
using System.Collections.Generic;
using Windows.Storage;

namespace ZalteTec.Common {
    /// <summary>
    /// 处理本地设置数据
    /// </summary>
    public class GlobalSetting {

        public const string PlaylistFileName = "Playlist.xml";
       

        #region 数据读取与本地化管理
        /// <summary>
        /// 获取本地数据里名为param的数据并转换为string
        /// </summary>
        private static string getStringKey<T>(string param) {
            ApplicationDataContainer LocalSettings = ApplicationData.Current.LocalSettings;
            if (LocalSettings.Values.ContainsKey(param)) {
                return LocalSettings.Values[param].ToString();
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取本地数据里名为param的数据并转换为T类型
        /// </summary>
        private static T getKey<T>(string param) {
            ApplicationDataContainer LocalSettings = ApplicationData.Current.LocalSettings;
            if (LocalSettings.Values.ContainsKey(param)) {
                // The direct cast throws InvalidCastException if the stored value is of another
                // type; a missing key yields default, e.g. false for bool.
                return (T)LocalSettings.Values[param];
            } else {
                return default(T);
            }
        }

        /// <summary>
        /// 写入本地数据，存储名为param的数据为数值（类型T）t
        /// </summary>
        private static void setKey<T>(string param, T t) {
            ApplicationDataContainer LocalSettings = ApplicationData.Current.LocalSettings;
            // An existing entry is removed first because Add on the values map rejects a key that
            // is already present.
            if (LocalSettings.Values.ContainsKey(param)) {
                LocalSettings.Values.Remove(param);
            }
            LocalSettings.Values.Add(param, t);
        }
        #endregion

        public static void Save() {
        }

        #region 各种本地保存的信息，如最后一次登录账户，是否记住密码，密码哈希值等
        public static string GetLastQQUin() {
            return getStringKey<string>("lastQQUin");
        }

        public static void SetLastQQUin(string lastQQUin) {
            setKey<string>("lastQQUin", lastQQUin);
        }

        public static bool IsRemeberPasswd() {
            // Returns false when the flag was never written.
            return getKey<bool>("isRememberedPwd");
        }

        public static void SetRemeberPasswd(bool remeber) {
            setKey<bool>("isRememberedPwd", remeber);
        }

        public static string GetRemeberPasswdHash() {
            return getStringKey<string>("rememberedPwd");
        }

        public static void SetRemeberPasswdHash(string passwdHash) {
            setKey<string>("rememberedPwd", passwdHash);
        }

        public static string GetUserId() {
            return getStringKey<string>("userid");
        }

        public static void SetUserId(string id) {
            setKey<string>("userid", id);
        }
        #endregion
    }
}
