/*
 * Turns search-result XML into SongInfo entries tagged as Search and clears earlier results first.
 * Unlike the random-music parser, the three href elements are optional, and an absent one leaves
 * its field unset. info1 to info3 are required and Base64-decoded into title, singer and album. gl
 * is required too, and no gt is read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ZalteTec.Common;
using Windows.UI.Xaml;

namespace ZalteTec.Models
{
    public class SearchMusicModels : List<SongInfo>
    {
        public void Load(string xmlDoc)
        {
            XElement itemsElement = XElement.Parse(xmlDoc);
            XElement bodyElement = itemsElement.Element("body");
            // Runs after a successful parse, so malformed XML leaves the earlier results
            // untouched.
            this.Clear();
            foreach (XElement childEle in bodyElement.Elements("item"))
            {
                SongInfo info = new SongInfo();

                // Element returns null for a missing child, so each link is copied only when
                // present.
                var href1 = childEle.Element("href1");
                if (href1!=null)
                {
                    info.href1 = href1.Value;
                }
                var href2 = childEle.Element("href2");
                if (href2 != null)
                {
                    info.href2 = href2.Value;
                }
                var href3 = childEle.Element("href3");
                if (href3 != null)
                {
                    info.href3 = href3.Value;
                }
                // These lookups have no null check; an item missing info1, info2, info3 or gl
                // throws and stops the load.
                info.title = Base64Helper.Base64Decode(childEle.Element("info1").Value);
                info.singer = Base64Helper.Base64Decode(childEle.Element("info2").Value);
                info.album = Base64Helper.Base64Decode(childEle.Element("info3").Value);
                info.imgUrl = ImageHelper.GetDefaultSongImage();               
                info.gl = childEle.Element("gl").Value;
                info.songType = Enum.SongType.Search;
                this.Add(info);
            }
        }
    }
}
