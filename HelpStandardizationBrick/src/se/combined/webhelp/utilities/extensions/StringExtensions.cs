using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace se.combined.webhelp.utilities.extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces every occurrence of each of the given characters with the replacement.
        /// </summary>
        public static string Replace(this string text, IEnumerable<char> oldChars, string newValue)
        {
            var result = new StringBuilder(text);
            foreach (var oldChar in oldChars)
            {
                result.Replace(oldChar.ToString(), newValue);
            }
            return result.ToString();
        }

        /// <summary>
        /// Gives a short key that stands for the text: the first 8 bytes of its MD5 hash (UTF-8),
        /// as 16 lowercase hex digits. The same text always gives the same key.
        /// </summary>
        public static string Shorten(this string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
