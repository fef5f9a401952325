/*
 * Fills a video's url, dur and lnk from an XML string with the Windows.Data.Xml.Dom parser. The
 * other properties are declared here but never set by this code.
 */
using System;
using Windows.Data.Xml.Dom;

namespace ZalteTec.Models
{
    public class VideoInfo
    {
        public string ch { get; set; }
        public string dt { get; set; }
        public string dur { get; set; }
        public string fs { get; set; }
        public string lnk { get; set; }
        public string st { get; set; }
        public string type { get; set; }
        public string url { get; set; }
        public string vt { get; set; }


        public void Load(string data)
        {
            // Any failure is swallowed, such as malformed XML or a missing /root/vd/vi, url, dur
            // or lnk node. Fields assigned before the failure keep their new values, and the rest
            // stay as they were.
            try
            {
                XmlDocument xdom = new XmlDocument();
                xdom.LoadXml(data);
                IXmlNode oneBody = xdom.SelectSingleNode("/root/vd/vi");


                url = oneBody.SelectSingleNode("url").FirstChild.NodeValue.ToString();
                dur = oneBody.SelectSingleNode("dur").FirstChild.NodeValue.ToString();
                lnk = oneBody.SelectSingleNode("lnk").FirstChild.NodeValue.ToString();
            }
            catch (System.Exception)
            {
            }

        }
    }
}
