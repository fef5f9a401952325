/*
 * Converts a two-byte GB2312 character to a Unicode char by looking up a shared table keyed by the
 * code with 0x8080 removed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace HtmlExtractor
{
    static partial class Gb2312toUnicodeDictinary
    {
        public static readonly int Count;

        public static Dictionary<ushort, ushort> gb2312toUnicode;

        public static bool TryGetChar(byte[] b, out char gbchar)
        {
            if (b.Length > 2)
                throw new ArgumentOutOfRangeException();
            // Swapping lets a little-endian read put the first byte high; the caller's array stays
            // swapped.
            byte t = b[0];
            b[0] = b[1];
            b[1] = t;
            // Example: bytes B0 A1 give 0xB0A1 - 0x8080 = 0x3021.
            ushort gbCode = (ushort)(BitConverter.ToUInt16(b, 0) - 0x8080);
            ushort unicode;
            if (gb2312toUnicode.TryGetValue(gbCode, out unicode))
            {
                gbchar = Encoding.Unicode.GetChars(BitConverter.GetBytes(unicode))[0];
                return true;
            }
            else
            {
                gbchar = 'e';
                return false;
            }
        }
    }
}
