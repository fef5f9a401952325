/*
 * Turns LRC lyric text read through FileHelper into time-keyed lines, in two separate ways. The
 * static Parse matches only [mm:ss.xx] tags and returns a dictionary from milliseconds to text.
 * ParseLyric passes each trimmed line to parseLine, which collects the bracketed tags of a line,
 * converts each one to milliseconds with parseTime and adds one LyricLine per valid tag. An
 * [offset:N] tag is read into mOffset, which ParseLyric subtracts from every begin time before
 * sorting. Both methods return null when the read gives no content.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZalteTec.Models;

namespace ZalteTec.Common
{
    public class LrcParser
    {
        /// <summary>
        /// Captures the text between each '[' and the next ']' without the brackets, so
        /// "[01:30.50]" yields "01:30.50" and "[offset:500]" yields "offset:500".
        /// </summary>
        private const string mPattern = @"(?<=\[).*?(?=\])";
        private const string OFFSET_TAG = "offset";
        private const long serialVersionUID = 20100628L;
        private const string TAG = "LyricParser";
        /// <summary>
        /// Offset in milliseconds for the file being parsed. ParseLyric resets it to 0, and the
        /// first offset tag sets it; once it is nonzero, later offset tags yield no time and are
        /// skipped.
        /// </summary>
        private int mOffset = 0;

        private static LyricComparator mLineComparator = new LyricComparator();


        /// <summary>
        /// 转换歌词文本到数据集
        /// </summary>
        /// <param name="path">本地歌词</param>
        public static async Task<Dictionary<int, string>> Parse(string path)
        {
            Dictionary<int, string> DictLyric = new Dictionary<int, string>();

            var content = await FileHelper.ReadFile(path);
            if (null == content)
            {
                return null;
            }
            // Replacing the platform line break with \n lets one Split on '\n' separate the lines.
            string base_lrc = content.Replace(Environment.NewLine, "\n");
            string[] lrc_liness = base_lrc.Split('\n');
            // Matches only two-digit minutes and seconds (00 to 59) with two fraction digits; the
            // '.' is unescaped, so any character may stand between seconds and fraction.
            Regex reg_time = new Regex(@"\[[0-5][0-9]:[0-5][0-9].[0-9][0-9]\]");
            int msec = -1;
            string msg = "";
            foreach (string LineString in lrc_liness)
            {
                MatchCollection mcs = reg_time.Matches(LineString);
                // Each tag on a line gets its own entry. For [01:23.45] the time is (1*60+23)*1000
                // + 45*10 = 83450 ms.
                foreach (Match m in mcs)
                {
                    // 一定要确保正则表达式生成的时间是正确的。在上面已经给正则表达式大多数错误的情况做了处理，在使用不当话还是会出错的
                    msec = ((((int.Parse(m.Value.Substring(1, 2)) * 60) + int.Parse(m.Value.Substring(4, 2))) * 1000) + int.Parse(m.Value.Substring(7, 2)) * 10);
                    // The text is everything after the last ']', so all tags on one line map to
                    // the same trailing text.
                    msg = LineString.Substring(LineString.LastIndexOf(']') + 1);
                    // A repeated time keeps its first text, and a tag with no text after it adds
                    // nothing.
                    if (!DictLyric.ContainsKey(msec) && msg.Length > 0)
                    {
                        DictLyric.Add(msec, msg);
                    }
                }
            }

            DictLyric = DictLyric.OrderBy(x => x.Key).ToDictionary(c => c.Key, c => c.Value);

            return DictLyric;
        }

        public async Task<List<LyricLine>> ParseLyric(string path)
        {
            List<LyricLine> listLyricLine = null;

            var content = await FileHelper.ReadFile(path);
            if (null == content)
            {
                return null;
            }

            listLyricLine = null;
            mOffset = 0;
            // Whitespace-only content skips parsing and returns null, because listLyricLine was
            // set to null above.
            if (!string.IsNullOrEmpty(content.Trim()))
            {//content有歌词内容
                try
                {
                    listLyricLine = new List<LyricLine>();
                    StringReader strReader = new StringReader(content);
                    string line = null;
                    while ((line = strReader.ReadLine()) != null)
                    {
                        parseLine(line.Trim(), ref listLyricLine);
                    }
                    strReader.Dispose();
                    // [offset:] is in ms; a positive offset shows the lyrics earlier.
                    listLyricLine.ForEach(x => x.BeginTime -= mOffset);
                    listLyricLine.Sort(mLineComparator);
                }
                catch (Exception)
                {

                }
            }

            // If an exception is thrown inside the loop, it is swallowed and the partly filled
            // list is returned.
            return listLyricLine;
        }

        private void parseLine(String line, ref List<LyricLine> listLyricLine)
        {
            if (!line.Equals(""))
            {
                MatchCollection res = Regex.Matches(line, mPattern, RegexOptions.ExplicitCapture);
                List<string> times = new List<string>();//save time-out.
                int pos1 = -1;
                int timeLength = -1;
                foreach (Match match in res)
                {
                    string time = match + "";
                    // p is the tag's position in the line. When the gap since the previous tag is
                    // longer than that tag plus its two brackets, text lies between them and goes
                    // to every tag collected so far. For example, "[00:01.00]A[00:02.00]B" gives p
                    // = 11, pos1 = 0, timeLength = 8; since 11 > 10, "A" goes to 00:01.00, and "B"
                    // is handled after the loop.
                    int p = line.IndexOf("[" + time + "]");
                    //一行中有多个时间标记，每个时间标记后面都带相同歌词。如[xxxx][xxx]dfadfa
                    if (pos1 != -1 && (p - pos1) > (timeLength + 2))
                    {
                        string text = line.Substring(pos1 + timeLength + 2, p - (pos1 + timeLength + 2));
                        foreach (string item in times)
                        {
                            long time1 = parseTime(item);
                            if (time1 != -1)
                            {
                                listLyricLine.Add(new LyricLine(time1, text));
                            }
                        }
                        // Cleared so that later text goes only to the tags that follow.
                        times.Clear();
                    }
                    times.Add(time);
                    pos1 = p;
                    timeLength = time.Length;
                }
                if (times.Count != 0)
                {
                    try
                    {
                        // This is the index just past the last tag's closing bracket: for
                        // "[00:12.00][01:30.50]Hello" it is 8 + 2 + 10 = 20, the 'H'.
                        int start = (timeLength + 2 + pos1);
                        String content = line.Substring((start > line.Length ? line.Length : start)).Trim();
                        // A line made only of tags, seen while mOffset is still 0, ends here. The
                        // first tag whose parseOffset result is not Int32.MaxValue sets mOffset: N
                        // for offset:N, and 0 for any other tag.
                        if ((content.Equals("")) && (mOffset == 0))
                        {//offset行
                            foreach (string item in times)
                            {
                                int offset = parseOffset(item);
                                if (offset != Int32.MaxValue)
                                {
                                    mOffset = offset;
                                    return;
                                }
                            }
                        }

                        // All collected tags receive the trailing text, so
                        // "[00:12.00][01:30.50]Hello" adds Hello at 12000 ms and at 90500 ms; tags
                        // that parseTime rejects add nothing.
                        foreach (String item in times)
                        {
                            long time1 = parseTime(item);
                            if ((time1 != -1) && (content != null) && (content.Trim().Length > 0))
                            {
                                listLyricLine.Add(new LyricLine(time1, content));
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        private int parseOffset(String str)
        {
            // Only exactly two colon-separated parts whose first part is offset (compared ignoring
            // case) give a value; every other input, including a non-numeric value, gives 0.
            string[] times = Regex.Split(str, "\\:");//解析00:00.00
            if (times.Length != 2)
            {
                return 0;
            }
            if (!times[0].Equals(OFFSET_TAG, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            int time = 0;
            if (int.TryParse(times[1], out time))
            {
                return time;
            }
            return time;
        }

        private long parseTime(String time)
        {
            // Splits on ':' and '.', so "01:30.50" becomes three parts and "02:15" becomes two;
            // any other count returns -1.
            string[] times = Regex.Split(time, "\\:|\\.");
            if (times.Length >= 2)
            {
                if (times.Length == 2)
                {
                    try
                    {
                        // While mOffset is 0, an offset tag sets it and returns -1, so no lyric
                        // line is made; once mOffset is nonzero, int.Parse fails on the word
                        // offset and the catch returns -1.
                        if ((mOffset == 0) && times[0].Equals(OFFSET_TAG, StringComparison.OrdinalIgnoreCase))
                        {
                            mOffset = int.Parse(times[1]);
                            return -1;
                        }
                        int min = int.Parse(times[0]);
                        int sec = int.Parse(times[1]);
                        if (min < 0 || sec < 0 || sec >= 60)
                        {
                            return -1;
                        }
                        // "02:15" gives (2*60+15)*1000 = 135000 ms.
                        return (min * 60 + sec) * 1000L;
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
                if (times.Length == 3)
                {
                    try
                    {
                        int min = int.Parse(times[0]);
                        int sec = int.Parse(times[1]);
                        int mSec = int.Parse(times[2]);
                        // The fraction counts hundredths and must be 0 to 99, so a three-digit
                        // fraction such as .500 returns -1.
                        if (min < 0 || sec < 0 || sec >= 60 || mSec < 0 || mSec > 99)
                        {
                            return -1;
                        }
                        // "01:30.50" gives (60+30)*1000 + 50*10 = 90500 ms.
                        return ((min * 60 + sec) * 1000L) + (mSec * 10);
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
            }
            return -1;
        }

    }
}
