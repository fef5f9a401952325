/*
 * Parses XML category lists into RandMusicType entries and attaches a parsed song list to a given
 * category.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ZalteTec.Common;

namespace ZalteTec.Models
{
   public class RandMusicTypeModels : List<RandMusicType>
    {
        public void LoadType(string xmlDoc)
        {
            XElement itemsElement = XElement.Parse(xmlDoc);
            XElement bodyElement = itemsElement.Element("body");
            // Clearing happens after parsing, so malformed XML keeps the old entries.
            this.Clear();
            foreach (XElement childEle in bodyElement.Elements("item"))
            {
                RandMusicType type = new RandMusicType();
                type.name = Base64Helper.Base64Decode(childEle.Element("info1").Value);
                // cid and gt must be integer text; otherwise Convert.ToInt32 throws and the load
                // stops, keeping the entries already added.
                type.cid = Convert.ToInt32(childEle.Element("cid").Value);
                type.gt = Convert.ToInt32(childEle.Element("gt").Value);
                type.gl =childEle.Element("gl").Value;
                type.imgUrl = childEle.Element("img").Value;
                this.Add(type);
            }
        }

        public static void LoadMusic(RandMusicType type, string content)
        {
            // Assigning null first raises a notification for the empty state. The second
            // notification then fires while the new list is still empty, because Load fills it
            // only afterwards.
            type.randMusicModels = null;
            type.randMusicModels = new RandMusicModels();
            type.randMusicModels.Load(content);
        }
    }
}
