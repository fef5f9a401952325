/*
 * Sends a song search for a keyword to the search endpoint.
 */
using ZalteTec.Common;
using ZalteTec.Helper;

namespace ZalteTec.Protocol
{
    public class ProtocolSearchSong : ProtocolBase
    {

        public ProtocolSearchSong()
            : base(CgiSource.ISD)
        { }

        /// <summary>
        /// 搜索你的歌曲
        /// </summary>
        /// <param name="keyWord"></param>
        public void Search(string keyWord)
        {
            string model = Helper.Protocol.GetSearchStr();
            // The keyword is Base64-encoded; the uid and sid come from the shared client state
            // that the session reply fills in.
            string postData = string.Format(model, ZalteTecClientInfo.uid, ZalteTecClientInfo.sid, ZalteTecClientInfo.protocolVer, Base64Helper.Base64Encode(keyWord));
            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_SEARCH, postData);
        }
    }
}
