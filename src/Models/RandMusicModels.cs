/*
 * Turns an XML document into a list of online songs and replaces whatever the list held before.
 * Each body/item element becomes a SongInfo. Its info1, info2 and info3 texts are Base64-decoded
 * into title, singer and album, and href1 to href3, gt and gl are copied as plain text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ZalteTec.Common;
using Windows.UI.Xaml;

namespace ZalteTec.Models
{
    public class RandMusicModels : List<SongInfo>
    {
        public void Load(string xmlDoc)
        {
            XElement itemsElement = XElement.Parse(xmlDoc);
            XElement bodyElement = itemsElement.Element("body");
            // Clear runs only after XElement.Parse succeeds, so malformed XML throws and leaves
            // the previous songs in place.
            this.Clear();
            foreach (XElement childEle in bodyElement.Elements("item"))
            {
                SongInfo info = new SongInfo();
                // Every item must carry all eight child elements; a missing one makes Element
                // return null and .Value throw, ending the load with only the earlier items added.
                info.href1 = childEle.Element("href1").Value;
                info.href2 = childEle.Element("href2").Value;
                info.href3 = childEle.Element("href3").Value;
                info.title = Base64Helper.Base64Decode(childEle.Element("info1").Value);
                info.singer = Base64Helper.Base64Decode(childEle.Element("info2").Value);
                info.album = Base64Helper.Base64Decode(childEle.Element("info3").Value);
                info.imgUrl = ImageHelper.GetDefaultSongImage();
                info.gt = childEle.Element("gt").Value;
                info.gl = childEle.Element("gl").Value;
                info.songType = Enum.SongType.Online;
                this.Add(info);
            }
        }
    }
}
