/*
 * Small string helpers: an MD5 hex digest of a string's UTF-8 bytes and a whitespace counter.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Seal.General
{
    public class StringFunc
    {
        /// <summary>
        /// 指定した文字列のハッシュ値 (16進数の文字列)
        /// </summary>
        public static string StringHash(string from)
        {
            var bytes = Encoding.UTF8.GetBytes(from);
            var md5 = new MD5CryptoServiceProvider();
            // Gives 32 lowercase hex digits; a null input throws in GetBytes.
            return string.Join("", md5.ComputeHash(bytes).Select(x => $"{x:x2}"));
        }

        /// <summary>
        /// Returns the number of whitespace chars, e.g. 2 for "a b c". With break_first it stops at
        /// the first one, so it returns only 0 or 1.
        /// </summary>
        public static int CountWhiteSpace(string token, bool break_first)
        {
            int ret = 0;
            for (int i = 0; i < token.Length; i++)
            {
                if (Char.IsWhiteSpace(token, i))
                {
                    ret++;
                    if (break_first)
                        break;
                }
            }
            return ret;
        }
    }
}
