using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalteTec.Common
{
    /// <summary>
    /// MD5 of a text, as the login sends the password.
    /// </summary>
    public static class MD5Core
    {
        /// <summary>
        /// Lower-case hex MD5 of the text's UTF-8 bytes.
        /// </summary>
        public static string GetHashString(string input)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }
    }
}
