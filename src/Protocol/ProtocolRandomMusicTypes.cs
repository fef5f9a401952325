/*
 * Requests the category list for a kind of online listing, such as topics, radio or charts.
 */
using ZalteTec.Common;
using ZalteTec.Models.Enum;

namespace ZalteTec.Protocol
{
    /// <summary>
    /// 根据传进来的类别获取专题，每日推荐，排行榜，电台里面的所有分类
    /// </summary>
    public class ProtocolRandomMusicTypes : ProtocolBase
    {
        public ProtocolRandomMusicTypes()
            : base(CgiSource.ISD)
        { }

        const int DianTaiCmd = 222;
        const int PaiHangCmd = 224;
        /// <summary>
        /// 获取随机播放,点歌台，排行榜类别
        /// </summary>
        /// <param name="type">类别</param>
        public void GetTypes(OnlineType type = OnlineType.ZhuanTi)
        {
            string postData = string.Empty;
            string cgi = ZalteTecServerInfo.IPHONEMUSIC_CGI_NORMAL;
            // Topics use their own template and endpoint and send no type number.
            if (type == OnlineType.ZhuanTi)
            {
                postData = string.Format(Helper.Protocol.GetZhuanTiTypesStr(), ZalteTecClientInfo.uid, ZalteTecClientInfo.sid, ZalteTecClientInfo.protocolVer, 10000);
                cgi = ZalteTecServerInfo.IPHONEMUSIC_CGI_GETZHUANTI;
            }
            else
            {
                // Other kinds share one template and pass the OnlineType's numeric value to tell
                // the server which list is wanted.
                postData = string.Format(Helper.Protocol.GetRandomTypesStr(), ZalteTecClientInfo.uid, ZalteTecClientInfo.sid, ZalteTecClientInfo.protocolVer, (int)type, 10000);
            }
            Send(cgi, postData);
        }
    }
}
