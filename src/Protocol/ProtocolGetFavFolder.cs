/*
 * Requests the user's favourite folder list from the favourites CGI with the stored session and
 * account values. It reports the reply's <favor> element through the callback given to the
 * constructor, or false with null when the body has no such element.
 */
using ZalteTec.Helper;
using System.Xml.Linq;

namespace ZalteTec.Protocol
{
    public class ProtocolGetFavFolder : ProtocolBase
    {
        public delegate void OnGetFavFolderCompleted(bool bSuccessful, XElement xFavor);
        private readonly OnGetFavFolderCompleted onGetFavFolderCompleted;

        public ProtocolGetFavFolder(OnGetFavFolderCompleted onGetFavFolderCompleted)
            : base(CgiSource.ISD)
        {
            this.onGetFavFolderCompleted = onGetFavFolderCompleted;
        }

        public void GetFolder()
        {
            // The placeholders are filled in argument order; the two literal values go into the
            // template's last two slots.
            string postBody = string.Format(ZalteTec.Helper.Protocol.GetFolderStr(),
                                             ZalteTecClientInfo.uid,
                                             ZalteTecClientInfo.sid,
                                             ZalteTecClientInfo.protocolVer,
                                             ZalteTecClientInfo.auth,
                                             ZalteTecClientInfo.uin,
                                             0,
                                             10000);
            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_GETFAV, postBody);
        }

        protected override void Parse(string strContent)
        {
            XElement element = XElement.Parse(strContent);
            // A reply without <body> leaves body null, so the next line throws; OnReceive logs
            // that and the callback isn't called.
            XElement body = element.Element("body");
            XElement favor = body.Element("favor");
            if (favor == null)
            {
                onGetFavFolderCompleted(false, null);
                return;
            }
            onGetFavFolderCompleted(true, favor);
        }
    }
}
