/*
 * Adds two extension helpers: one runs an action on every element of a sequence, and the other
 * formats a number of seconds as a clock string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalteTec.Common
{
    /// <summary>
    /// 拓展
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// 循环所有元素并执行指定操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="action"></param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // The sequence is enumerated once, in order, and an exception from the action stops
            // the loop.
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// 根据秒数转换为分秒格式
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static string SecondToTimeString(this double seconds)
        {
            TimeSpan ts = TimeSpan.FromSeconds(seconds);
            StringBuilder result = new StringBuilder();
            string formatString = "{0:00}";
            // Hours appear only when nonzero, so 3725 seconds gives "01:02:05" while 65 seconds
            // gives "01:05". The fraction of a second is dropped, so 65.9 seconds also gives
            // "01:05".
            if (ts.Hours > 0)
            {
                result.Append(string.Format(formatString, ts.Hours)).Append(":");
            }
            result.Append(string.Format(formatString, ts.Minutes)).Append(":");
            result.Append(string.Format(formatString, ts.Seconds));
            return result.ToString();
        }
    }
}
