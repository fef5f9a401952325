using System;

namespace ZalteTec.Protocol
{
    /// <summary>
    /// Addresses of the music service, all under one server address taken from the ZALTETEC_SERVER
    /// environment variable (default http://localhost:8088/). It is read on every use, so a run or a
    /// test can point the client at another server at any time.
    /// </summary>
    public static class ZalteTecServerInfo
    {
        public static string ServerAddress
        {
            get
            {
                string server = Environment.GetEnvironmentVariable("ZALTETEC_SERVER");
                if (string.IsNullOrEmpty(server))
                {
                    server = "http://localhost:8088/";
                }
                return server.EndsWith("/") ? server : server + "/";
            }
        }

        public static string IPHONEMUSIC_CGI_GETSESSION { get { return ServerAddress + "cgi/getsession"; } }
        public static string IPHONEMUSIC_CGI_LOGIN { get { return ServerAddress + "cgi/login"; } }
        public static string IPHONEMUSIC_CGI_GETFAV { get { return ServerAddress + "cgi/getfav"; } }
        public static string IPHONEMUSIC_CGI_SEARCH { get { return ServerAddress + "cgi/search"; } }
        public static string IPHONEMUSIC_CGI_NORMAL { get { return ServerAddress + "cgi/normal"; } }
        public static string IPHONEMUSIC_CGI_GETZHUANTI { get { return ServerAddress + "cgi/getzhuanti"; } }
        public static string WX_MUSIC_CGI { get { return ServerAddress + "cgi/wx"; } }

        /// <summary>
        /// Address (GET) of one MV's playing info; {0} = MV id.
        /// </summary>
        public static string QQVideo_GetMV { get { return ServerAddress + "mv/info?vid={0}"; } }
    }
}
