/*
 * Opens a session with the server and keeps the uid and sid that other requests put into their
 * posts. GetSession posts the stored user id. The Parse override copies uid and sid into the
 * static ZalteTecClientInfo, saves the uid to settings and raises ForbiddenUse when the reply
 * marks the client as forbidden.
 */
using System;
using ZalteTec.Common;
using ZalteTec.Helper;
using System.Xml.Linq;

namespace ZalteTec.Protocol
{
    public class ProtocolSession : ProtocolBase
    {
        public event EventHandler ForbiddenUse;

        public ProtocolSession()
            : base(CgiSource.ISD)
        {

        }

        /// <summary>
        /// 获取会话的方法
        /// </summary>
        public void GetSession()
        {
            string clientUid = GlobalSetting.GetUserId();
            // An empty stored id is replaced with a fixed placeholder; a null id is not, because
            // the comparison is with string.Empty.
            if (clientUid == string.Empty)
            {
                clientUid = "UnknownUserId";
            }
            string model = Helper.Protocol.GetSessionStr();
            string postData = string.Format(model, clientUid, ZalteTecClientInfo.protocolVer, 10000);
            Send(ZalteTecServerInfo.IPHONEMUSIC_CGI_GETSESSION, postData);
        }

        protected override void Parse(string strContent)
        {
            XElement element = XElement.Parse(strContent);
            XElement body = element.Element("body");
            // A missing body or session element throws a NullReferenceException here; nothing in
            // this method catches it.
            XElement session = body.Element("session");
            ZalteTecClientInfo.uid = session.Element("uid").Value;
            ZalteTecClientInfo.sid = session.Element("sid").Value;
            // 保存uid到设置中
            GlobalSetting.SetUserId(ZalteTecClientInfo.uid);
            GlobalSetting.Save();

            XElement forbidden = session.Element("forbidden");
            // Raised only when the forbidden element is exactly "1" and there is at least one
            // subscriber.
            if (forbidden != null && forbidden.Value == "1" && ForbiddenUse != null)
            {
                // 被服务器禁止使用
                this.ForbiddenUse(this, EventArgs.Empty);
            }
        }
    }
}
