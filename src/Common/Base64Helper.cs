using System;
using System.Text;

namespace ZalteTec.Common
{
    /// <summary>
    /// The music service's text fields travel as Base64 of their UTF-8 bytes.
    /// </summary>
    public static class Base64Helper
    {
        public static string Base64Encode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string Base64Decode(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
