/*
 * Requests the songs of one category, posting the category's cid, gt and gl with the client's ids.
 */
using ZalteTec.Helper;
using ZalteTec.Models;
using System;

namespace ZalteTec.Protocol
{
    /// <summary>
    /// 专题，每日推荐，排行榜，电台里面的随机歌曲，通过此类别获取
    /// </summary>
    public class ProtocolRandomMusic : ProtocolBase
    {
        public ProtocolRandomMusic()
            : base(CgiSource.ISD)
        { }

        RandMusicType type;
        public void GetSongs(RandMusicType type)
        {
            this.type = type;
            string model = Helper.Protocol.GetSongsStr();
            string postData = string.Format(model, ZalteTecClientInfo.uid, ZalteTecClientInfo.sid, ZalteTecClientInfo.protocolVer,
                type.cid, type.gt, type.gl, 10000);
            // Topic categories (ZhuanTi) go to their own endpoint; every other type goes to the
            // normal one.
            string serviceUrl = type.onlineType == Models.Enum.OnlineType.ZhuanTi ? ZalteTecServerInfo.IPHONEMUSIC_CGI_GETZHUANTI
                : ZalteTecServerInfo.IPHONEMUSIC_CGI_NORMAL;
            Send(serviceUrl, postData);
        }
    }
}
