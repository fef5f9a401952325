/*
 * Describes one MV or video entry and parses a page of them from an XML string. LoadMvList reads
 * the total count from the "total" element and builds one MvModel per "video" child. It fills only
 * the picture, singer, title, id and creation time, so the other properties keep their defaults
 * until a caller sets them. A video without one of those five children makes the parse throw.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZalteTec.Models
{
    public class MvModel
    {
        public int c_bt { get; set; }

        /// <summary>
        /// 分类.
        /// </summary>
        public string c_cate { get; set; }

        /// <summary>
        /// 视频发布日期.
        /// </summary>
        public string c_ctime { get; set; }

        /// <summary>
        /// 图起始地址
        /// </summary>
        public string c_pic { get; set; }

        /// <summary>
        /// 总分
        /// </summary>
        public string c_score { get; set; }

        /// <summary>
        /// 歌手.
        /// </summary>
        public string c_singer { get; set; }

        /// <summary>
        /// 视频标题.
        /// </summary>
        public string c_title { get; set; }

        public string c_tl { get; set; }

        /// <summary>
        /// MV/视频的ID
        /// </summary>
        public string c_vid { get; set; }

        /// <summary>
        /// 当前视频的播放次数
        /// </summary>
        public int c_view_count { get; set; }

        public VideoInfo CurrentMvInfo { get; set; }

        /// <summary>
        /// Stored without any change notification, so bindings on PlayStatus do not update when it
        /// is set.
        /// </summary>
        private Enum.PlayStatus _playStatus;
        public Enum.PlayStatus PlayStatus { get { return _playStatus; } set { _playStatus = value; } }


        public static List<MvModel> LoadMvList(string data, out int totalCount)
        {
            List<MvModel> mvList = new List<MvModel>();
            // XElement.Parse throws on malformed XML, and a missing total element throws on the
            // next line.
            XElement xRoot = XElement.Parse(data);
            XElement total = xRoot.Element("total");
            // The return value is ignored, so non-numeric text gives totalCount 0 while the videos
            // are still parsed.
            Int32.TryParse(total.Value, out totalCount);
            foreach (XElement video in xRoot.Elements("video"))
            {
                MvModel aVideo = new MvModel()
                {
                    c_pic = video.Element("c_pic").Value,
                    c_singer = video.Element("c_singer").Value,
                    c_title = video.Element("c_title").Value,
                    c_vid = video.Element("c_vid").Value,
                    c_ctime = video.Element("c_ctime").Value
                };
                mvList.Add(aVideo);
            }
            return mvList;
        }
    }
}
