namespace ZalteTec.Protocol
{
    /// <summary>
    /// The client's session (uid, sid) and logged-in account (uin, auth, name, face), formatted into
    /// every request.
    /// </summary>
    public static class ZalteTecClientInfo
    {
        public const string protocolVer = "1";

        public static string uid = string.Empty;
        public static string sid = string.Empty;

        public static string uin = string.Empty;
        public static string auth = string.Empty;
        public static string name = string.Empty;
        public static string face = string.Empty;

        /// <summary>
        /// Forgets the account; the session (uid, sid) stays.
        /// </summary>
        public static void ClearAccountInfo()
        {
            uin = string.Empty;
            auth = string.Empty;
            name = string.Empty;
            face = string.Empty;
        }
    }
}
