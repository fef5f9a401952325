/*
 * Looks up a cover image for a song and stores its URL on that song. Query keeps the SongInfo in a
 * field and posts the song's ids and Base64-encoded title, singer and album. The Parse override
 * later writes the image URL from the reply into that same object, so Query must run first for
 * Parse to have a target.
 */
using ZalteTec.Common;
using ZalteTec.Helper;
using ZalteTec.Models;
using System.Xml.Linq;

namespace ZalteTec.Protocol
{
    public class ProtocolQueryPicture : ProtocolBase
    {
        private SongInfo songInfo;
        public ProtocolQueryPicture()
            : base(CgiSource.ISD)
        { }

        public void Query(SongInfo songInfo)
        {
            this.songInfo = songInfo;

            string model = Helper.Protocol.GetQueryPicStr();
            string postData = string.Format(model, ZalteTecClientInfo.uid, ZalteTecClientInfo.sid, ZalteTecClientInfo.protocolVer, 
                ZalteTecClientInfo.uin, songInfo.gt, songInfo.gl, Base64Helper.Base64Encode(songInfo.title), 
                Base64Helper.Base64Encode(songInfo.singer), Base64Helper.Base64Encode(songInfo.album), 10000);
            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_NORMAL, postData);
        }

        protected override void Parse(string strContent)
        {
            XElement mySong = XElement.Parse(strContent);
            XElement body = mySong.Element("body");
            // A reply with no body or no item leaves the song's imgUrl as it was.
            XElement item = body != null ? body.Element("item") : null;
            if (body == null || item == null)
            {
                return;
            }
            string imgUrl = string.Empty;
            // href3 is preferred, and href2 is used only when href3 is absent.
            XElement href3 = item.Element("href3");
            if (href3 != null)
            {
                imgUrl = href3.Value;
            }
            else
            {
                XElement href2 = item.Element("href2");
                if (href2 != null)
                {
                    imgUrl = href2.Value;
                }
            }
            // An empty value does not overwrite an existing imgUrl.
            if (imgUrl.Length > 0)
            {
                songInfo.imgUrl = imgUrl;
            }
        }
    }
}
