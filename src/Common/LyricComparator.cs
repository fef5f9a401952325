/*
 * Orders lyric lines by BeginTime ascending, with equal times comparing as 0, so a sort places the
 * lines in playback order.
 */
using System.Collections.Generic;
using ZalteTec.Models;

namespace ZalteTec.Common
{
    class LyricComparator : IComparer<LyricLine>
    {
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
