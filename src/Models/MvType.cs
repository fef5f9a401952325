/*
 * Describes one MV or video category option and parses the list of options from an XML string.
 * LoadType makes one MvType per child of the root, fills c_subtype, c_param and c_value from it,
 * and derives TypeAccording from the child's element name. The other string properties stay null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZalteTec.Models
{
    public class MvType
    {
        /// <summary>
        /// 分类中数据的类型.
        /// </summary>
        public Enum.MvTypeAccording TypeAccording { get; set; }

        public string c_mtype { get; set; }

        public string c_param { get; set; }

        public string c_pkid { get; set; }

        public string c_subtype { get; set; }

        public string c_subtype_order { get; set; }

        public string c_type { get; set; }

        public string c_type_order { get; set; }

        public string c_url { get; set; }

        public string c_value { get; set; }

        /// <summary>
        /// 解析MV/视频的分类：地区 area、情绪 genre、年代 year.
        /// </summary>
        /// <param name="data">分类数据.</param>
        /// <returns>分类列表.</returns>
        public static List<MvType> LoadType(string data)
        {
            List<MvType> typeList = new List<MvType>();
            XElement xRoot = XElement.Parse(data);
            // Nodes() yields every child node, and the typed foreach casts each one to XElement. A
            // comment or text node among the children therefore throws InvalidCastException, and a
            // child missing any of the three elements throws NullReferenceException.
            foreach (XElement item in xRoot.Nodes())
            {
                MvType aType = new MvType()
                {
                    c_subtype = item.Element("c_subtype").Value,
                    c_param = item.Element("c_param").Value,
                    c_value = item.Element("c_value").Value
                };
                // The element name chooses the category: area, genre and year map to their enum
                // values. Any other name is still added, with TypeAccording left at the enum's
                // default value.
                switch (item.Name.LocalName)
                {
                    case "area":
                        aType.TypeAccording = Enum.MvTypeAccording.Area;
                        break;
                    case "genre":
                        aType.TypeAccording = Enum.MvTypeAccording.Genre;
                        break;
                    case "year":
                        aType.TypeAccording = Enum.MvTypeAccording.Year;
                        break;
                }
                typeList.Add(aType);
            }
            return typeList;
        }
    }
}
