/*
 * Requests lyrics from the server and turns the XML reply into a sorted list of timed lyric lines.
 * GetLyric picks a local or web request; each one fills a server-supplied template with the client
 * ids and Base64-encoded song fields and posts it with Send. ParseLyric Base64-decodes the
 * body/item/txt text, feeds each line to parseLine, shifts every begin time by the offset tag and
 * sorts by time. parseLine, parseTime and parseOffset share the mOffset field, which ParseLyric
 * resets first and which the line parsers may set while reading. SaveLyric writes lyric text next
 * to a media file under the same name with an .lrc extension.
 */
using ZalteTec.Common;
using ZalteTec.Helper;
using ZalteTec.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Storage;

namespace ZalteTec.Protocol
{
    public class ProtocolLyric : ProtocolBase
    {
        #region 成员变量及构造函数

        private const string TAG = "LyricParser";

        private const long serialVersionUID = 20100628L;

        // 用于匹配单行歌词的正则表达式
        private const string mPattern = "(?<=\\[).*?(?=\\])";

        /// <summary>
        /// Shared comparer for the final sort; List.Sort is not a stable sort, so lines with equal
        /// BeginTime may come out in either order.
        /// </summary>
        private static LyricComparator mLineComparator = new LyricComparator();

        // 歌词偏移时间
        private int mOffset;
        /// <summary>
        /// Compared without regard to case with the text before the colon in a tag such as
        /// [offset:500].
        /// </summary>
        private const string OFFSET_TAG = "offset";

        public ProtocolLyric() : base(CgiSource.WX)
        {
        }

        #endregion

        /// <summary>
        /// 获取歌词
        /// </summary>
        /// <param name="isLocal">是否获取本地歌词</param>
        /// <param name="keyWord">歌曲名称</param>
        /// <param name="songInfo">歌曲的详细信息</param>
        public void GetLyric(bool isLocal, string keyWord, SongInfo songInfo)
        {
            if (isLocal)
            {
                GetLocalLyric(keyWord, songInfo);
            }
            else
            {
                GetWebLyric(keyWord, songInfo);
            }
        }

        /// <summary>
        /// 获取本地歌词
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="song"></param>
        private void GetLocalLyric(string keyWord, SongInfo song)
        {
            // Keyword, singer and album are Base64-encoded before they go into the template; the
            // client uid, sid and protocol version come from shared static client state.
            string postData = string.Format(Helper.Protocol.GetLocalLyricStr(), ZalteTecClientInfo.uid, ZalteTecClientInfo.sid,
                ZalteTecClientInfo.protocolVer, Base64Helper.Base64Encode(keyWord), Base64Helper.Base64Encode(song.singer),
                Base64Helper.Base64Encode(song.album));
            Send(ZalteTecServerInfo.WX_MUSIC_CGI, postData);
        }

        /// <summary>
        /// 获取网络歌词字符串
        /// </summary>
        /// <param name="keyWord"></param>
        private void GetWebLyric(string keyWord, SongInfo songInfo)
        {
            // Unlike the local request, this one also sends the song's gt and gl values.
            string postData = string.Format(Helper.Protocol.GetWebLyricStr(), ZalteTecClientInfo.uid, ZalteTecClientInfo.sid,
                ZalteTecClientInfo.protocolVer, songInfo.gt, songInfo.gl, Base64Helper.Base64Encode(keyWord),
                Base64Helper.Base64Encode(songInfo.singer), Base64Helper.Base64Encode(songInfo.album));
            Send(ZalteTecServerInfo.WX_MUSIC_CGI, postData);
        }

        /// <summary>
        /// 保存歌词文件
        /// </summary>
        /// <param name="content"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static async Task SaveLyric(string content, string filename)
        {
            // Replaces everything after the last dot, so "song.mp3" becomes "song.lrc". A name
            // with no dot makes LastIndexOf return -1, and Substring then throws.
            string lrcPath = filename.Substring(0, filename.LastIndexOf(".")) + ".lrc";
            await FileHelper.WriteFile(lrcPath, content);
        }

        /// <summary>
        /// 解析歌词(将其相应的值付给其它的Collection)
        /// </summary>
        /// <param name="strContent">歌词的原始数据</param>
        /// <param name="lyricContent">出参，歌词的内容</param>
        /// <returns></returns>
        public List<LyricLine> ParseLyric(string strContent, out string lyricContent)
        {
            // Stays null when the reply has no item, the decoded text is empty, or parsing fails
            // before the list is created.
            List<LyricLine> listLyricLine = null;
            mOffset = 0;    // 重置为0
            try
            {
                // Malformed XML, or a missing body or txt element, throws here or below and ends
                // in the catch block.
                XElement lyricBusiness = XElement.Parse(strContent);
                XElement body = lyricBusiness.Element("body");
                XElement item = body.Element("item");
                if (item == null)
                {
                    lyricContent = null;
                    return listLyricLine;
                }
                XElement txt = item.Element("txt");
                // 读取歌词内容
                lyricContent = Base64Helper.Base64Decode(txt.Value);
                if (!string.IsNullOrEmpty(lyricContent))
                {
                    lyricContent = lyricContent.Trim();
                    listLyricLine = new List<LyricLine>();
                    // Lines are read one at a time and trimmed, so "\r\n" and "\n" endings and
                    // leading spaces make no difference to the tags found.
                    StringReader sr = new StringReader(lyricContent);
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // parseLine appends entries to the list and may set mOffset. The shift and
                        // sort below therefore run only after every line has been read.
                        parseLine(line.Trim(), ref listLyricLine);
                    }
                    sr.Dispose();
                    // [offset:] is in ms; a positive offset shows the lyrics earlier.
                    listLyricLine.ForEach(x => x.BeginTime -= mOffset);
                    // 按照时间进行排序
                    listLyricLine.Sort(mLineComparator);
                }
            }
            catch (Exception ex)
            {
                // Any failure ends here with lyricContent set to null. The method returns whatever
                // listLyricLine held at that point.
                lyricContent = null;
            }
            return listLyricLine;
        }

        /// <summary>
        /// 解析单行歌词
        /// </summary>
        /// <param name="line">单行歌词</param>
        /// <param name="listLyricLine"></param>
        private void parseLine(string line, ref List<LyricLine> listLyricLine)
        {
            // Empty lines produce nothing.
            if (!line.Equals(""))
            {
                // Each match is the text between a '[' and the next ']', without the brackets.
                // "[00:12.50][01:30.00]Hi" yields "00:12.50" and "01:30.00".
                MatchCollection matches = Regex.Matches(line, mPattern, RegexOptions.IgnoreCase);
                List<string> listTime = new List<string>();

                int pos = -1;   // 存储上一匹配的歌词开始位置
                int length = -1;    // 存储匹配到的外面的中括号[内容]的长度
                int pos1;
                string lTime;
                // Tags pile up in listTime until text appears between one tag and the next. That
                // text is then given to every pending time, so stacked tags share one lyric.
                foreach (Match match in matches)
                {
                    lTime = match.ToString();
                    pos1 = line.IndexOf("[" + lTime + "]");
                    // A gap wider than the previous tag plus its two brackets means text lies
                    // between the tags. In "[00:01]a[00:02]b" the first tag gives pos 0 and length
                    // 5; the second has pos1 8, and 8 − 0 > 7 takes Substring(7, 1) = "a".
                    if (pos != -1 && pos1 - pos > length + 2)
                    {
                        // 内容不为空
                        string content = line.Substring(pos + length + 2, pos1 - pos - length - 2);
                        foreach (string time in listTime)
                        {
                            long timeLong = parseTime(time);
                            // Tags that are not times, such as "ti:Title", make parseTime return
                            // -1 and are skipped.
                            if (timeLong != -1)
                            {   // 必须在时间转化成功的条件下才进行添加
                                listLyricLine.Add(new LyricLine(timeLong, content));
                            }
                        }
                        // Flushed tags are cleared so the next run of tags starts empty.
                        listTime.Clear();
                    }
                    listTime.Add(lTime);
                    pos = pos1;
                    length = lTime.Length;
                }

                // Handles the tags still pending after the last match, whose text is the rest of
                // the line.
                if (listTime.Count > 0)
                {
                    try
                    {
                        // Index just past the last tag's ']'. For "[00:24.06]…" pos is 0 and
                        // length 8, so endPos is 10.
                        int endPos = length + 2 + pos;
                        // [00:24.06]试过了俗话说明天天气大概率都会下雨：
                        string str = line.Substring(endPos > line.Length ? line.Length : endPos).Trim();    // 即：试过了俗话说明天天气大概率都会下雨
                        // A line with no trailing text is read as a metadata line while no offset
                        // is known yet. Its tags are checked for an offset, and the method returns
                        // either way, so a bare time tag adds no entry.
                        if (str.Equals("") && mOffset == 0)
                        {
                            foreach (string time in listTime)
                            {
                                int off = parseOffset(time);
                                if (off != int.MaxValue)
                                {
                                    // The first offset tag found on the line is used and the
                                    // others are ignored.
                                    mOffset = off;
                                    break;
                                }
                            }
                            return;
                        }
                        // When mOffset is already set and the text is empty, this loop still runs
                        // but adds nothing, because of the length check below.
                        foreach (string time in listTime)
                        {
                            long timeLong = parseTime(time);
                            if (timeLong != -1 && str != null && str.Trim().Length > 0)
                            {
                                listLyricLine.Add(new LyricLine(timeLong, str));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 解析偏移(即歌词提前或延迟的时间)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private int parseOffset(string str)
        {
            // "offset:-200" splits into "offset" and "-200" and returns -200.
            string[] s = Regex.Split(str, "\\:");
            // Anything other than exactly "offset:value" gives int.MaxValue, so the caller goes on
            // to the line's next tag.
            if (s.Length != 2)
            {
                return int.MaxValue;
            }
            if (!s[0].Equals(OFFSET_TAG, StringComparison.OrdinalIgnoreCase))
            {
                return int.MaxValue;
            }
            // TryParse leaves 0 when the value is not a number, so "offset:abc" returns 0 and the
            // caller takes it as a found offset.
            int offset = 0;
            if (int.TryParse(s[1], out offset))
            {
                return offset;
            }
            return offset;
        }

        /// <summary>
        /// 解析歌词时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns>返回的记录" mm:ss.ss"中，ss.ss是以毫秒为单位的，当为-1时说明转换失败</returns>
        private long parseTime(string time)
        {
            // "01:23.45" splits into three parts and "02:05" into two. Any other count returns -1
            // at the end.
            string[] strTime = Regex.Split(time, "\\:|\\."); // 此种情况必须使用\符号加点
            if (strTime.Length >= 2)
            {
                int min, sec;   // 注意单位
                if (strTime.Length == 2)
                {
                    try
                    {
                        // 2012/5/8 修复了有些歌词中带有offset不是在最前段对时间进行匹配的错误
                        if (mOffset == 0 && strTime[0].Equals(OFFSET_TAG, StringComparison.OrdinalIgnoreCase))
                        {
                            // A two-part offset tag met here (for example, one followed by lyric
                            // text) sets mOffset and returns -1, so it never becomes a lyric line.
                            // A bad number throws and also gives -1.
                            mOffset = int.Parse(strTime[1]);
                            return -1;
                        }
                        min = int.Parse(strTime[0]);
                        sec = int.Parse(strTime[1]);
                        if (min < 0 || sec < 0 || sec >= 60)
                        {
                            return -1;
                        }
                        // "02:05" gives (2·60 + 5)·1000 = 125000 ms.
                        return (min * 60 + sec) * 1000L;
                    }
                    catch (Exception ex)
                    {
                        return -1;
                    }

                }
                int hundredSec; // 以秒为单位的百分秒
                if (strTime.Length == 3)
                {
                    try
                    {
                        min = int.Parse(strTime[0]);
                        sec = int.Parse(strTime[1]);
                        hundredSec = int.Parse(strTime[2]);
                        // The fraction is read as hundredths, 0–99. "01:02.345" is rejected, and
                        // ".5" counts as 5 hundredths, that is 50 ms.
                        if (min < 0 || sec < 0 || sec >= 60 || hundredSec < 0 || hundredSec > 99)
                        {
                            return -1;
                        }
                        // "01:02.50" gives (60 + 2)·1000 + 50·10 = 62500 ms.
                        return (min * 60 + sec) * 1000L + hundredSec * 10;
                    }
                    catch (Exception ex)
                    {
                        return -1;
                    }
                }
            }
            // An hours form such as "1:02:03.00" splits into four parts and lands here as -1.
            return -1;
        }
    }

    /// <summary>
    /// 进行歌词排序的比较器
    /// </summary>
    class LyricComparator : IComparer<LyricLine>
    {
        /// <summary>
        /// Orders lines by ascending BeginTime and returns 0 when the times are equal.
        /// </summary>
        public int Compare(LyricLine line1, LyricLine line2)
        {
            if (line1.BeginTime < line2.BeginTime)
            {
                return -1;
            }
            return line1.BeginTime > line2.BeginTime ? 1 : 0;
        }
    }
}
