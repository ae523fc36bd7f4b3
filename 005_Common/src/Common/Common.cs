/*
 * Hashes the string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 uppercase
 * hexadecimal characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    public class Common
    {
        /// <summary>
        /// 计算字符串的MD5值
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns>32位十六进制的MD5值(string型)</returns>
        public static string md5(string str)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str)));
        }
    }
}
