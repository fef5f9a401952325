using ZalteTec.Protocol;

namespace ZalteTec.Helper
{
    /// <summary>
    /// Request templates of the music service, filled in with string.Format by the protocol classes.
    /// Every POST body is one small XML document whose &lt;cmd&gt; names the request, so an address
    /// can tell the requests it takes apart; text fields arrive Base64-encoded, {..} are the callers'
    /// arguments in their order, and &lt;ct&gt; carries the 10000 the callers pass last.
    /// </summary>
    public static class Protocol
    {
        /// <summary>
        /// {0} client uid, {1} protocolVer, {2} ct.
        /// </summary>
        public static string GetSessionStr()
        {
            return "<root><cmd>session</cmd><uid>{0}</uid><ver>{1}</ver><ct>{2}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} account, {4} password hash, {5} ct.
        /// </summary>
        public static string GetLoginStr()
        {
            return "<root><cmd>login</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><uin>{3}</uin><pwd>{4}</pwd><ct>{5}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} account, {3} password hash, {4} captcha key, {5} captcha text, {6} ct.
        /// </summary>
        public static string GetLoginWithCodeStr()
        {
            return "<root><cmd>logincode</cmd><uid>{0}</uid><sid>{1}</sid><uin>{2}</uin><pwd>{3}</pwd><skey>{4}</skey><code>{5}</code><ct>{6}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} auth, {4} account, {5} folder id (0: all folders), {6} ct.
        /// </summary>
        public static string GetFolderStr()
        {
            return "<root><cmd>favfolder</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><auth>{3}</auth><uin>{4}</uin><dirid>{5}</dirid><ct>{6}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} auth, {4} account, {5} folder id, {6} folder version, {7} ct.
        /// </summary>
        public static string GetFavMusicStr()
        {
            return "<root><cmd>favsongs</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><auth>{3}</auth><uin>{4}</uin><dirid>{5}</dirid><dv>{6}</dv><ct>{7}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} keyword.
        /// </summary>
        public static string GetSearchStr()
        {
            return "<root><cmd>search</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><key>{3}</key></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} account, {4} gt, {5} gl, {6} title, {7} singer, {8} album, {9} ct.
        /// </summary>
        public static string GetQueryPicStr()
        {
            return "<root><cmd>pic</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><uin>{3}</uin><gt>{4}</gt><gl>{5}</gl><info1>{6}</info1><info2>{7}</info2><info3>{8}</info3><ct>{9}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} category cid, {4} category gt, {5} category gl, {6} ct.
        /// </summary>
        public static string GetSongsStr()
        {
            return "<root><cmd>songs</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><cid>{3}</cid><gt>{4}</gt><gl>{5}</gl><ct>{6}</ct></root>";
        }

        /// <summary>
        /// Categories of the topics; the topic address says which group. {0} uid, {1} sid, {2} protocolVer, {3} ct.
        /// </summary>
        public static string GetZhuanTiTypesStr()
        {
            return "<root><cmd>types</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><ct>{3}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} group (OnlineType number), {4} ct.
        /// </summary>
        public static string GetRandomTypesStr()
        {
            return "<root><cmd>types</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><type>{3}</type><ct>{4}</ct></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} title, {4} singer, {5} album.
        /// </summary>
        public static string GetLocalLyricStr()
        {
            return "<root><cmd>lyric</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><info1>{3}</info1><info2>{4}</info2><info3>{5}</info3></root>";
        }

        /// <summary>
        /// {0} uid, {1} sid, {2} protocolVer, {3} gt, {4} gl, {5} title, {6} singer, {7} album.
        /// </summary>
        public static string GetWebLyricStr()
        {
            return "<root><cmd>lyric</cmd><uid>{0}</uid><sid>{1}</sid><ver>{2}</ver><gt>{3}</gt><gl>{4}</gl><info1>{5}</info1><info2>{6}</info2><info3>{7}</info3></root>";
        }

        /// <summary>
        /// Address (GET) of the MV categories.
        /// </summary>
        public static string GetMVTypesStr()
        {
            return ZalteTecServerInfo.ServerAddress + "mv/types";
        }

        /// <summary>
        /// Address (GET) of one page of MVs: {0} genre, {1} area, {2} year (-1: any), {3} page index, {4} page size.
        /// </summary>
        public static string GetMVByTypeStr()
        {
            return ZalteTecServerInfo.ServerAddress + "mv/list?genre={0}&area={1}&year={2}&page={3}&size={4}";
        }
    }
}
