/*
 * Requests the songs of one favourite folder, chosen by its id and version, from the same
 * favourites CGI that serves the folder list; only the post template differs. The reply's <favor>
 * element goes to OnCompleted as the sender argument, with null event args.
 */
using System;
using ZalteTec.Models;
using ZalteTec.Helper;
using System.Xml.Linq;

namespace ZalteTec.Protocol
{
    public class ProtocolGetFavMusic : ProtocolBase
    {
        public EventHandler OnCompleted;
        private FavoriteFolder folder;
        public ProtocolGetFavMusic() : base(CgiSource.ISD)
        {

        }

        public void GetMusic(FavoriteFolder folder)
        {
            this.folder = folder;
            string postBody = string.Format(ZalteTec.Helper.Protocol.GetFavMusicStr(),
                                             ZalteTecClientInfo.uid,
                                             ZalteTecClientInfo.sid,
                                             ZalteTecClientInfo.protocolVer,
                                             ZalteTecClientInfo.auth,
                                             ZalteTecClientInfo.uin,
                                             folder.id,
                                             folder.ver,
                                            10000);
            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_GETFAV, postBody);
        }

        protected override void Parse(string strContent)
        {
            XElement element = XElement.Parse(strContent);
            XElement body = element.Element("body");
            // favor can be null here, and unlike the folder request it is still passed on, so
            // handlers receive null as sender when the element is missing.
            XElement favor = body.Element("favor");

            if (OnCompleted != null)
            {
                OnCompleted(favor, null);
            }
        }
    }
}
