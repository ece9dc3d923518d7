/*
 * Hashes a string with MD5 over its UTF-16 bytes and returns the 16-byte digest decoded back as
 * UTF-16 text rather than hex; the login view model sends this value as the password.
 */
using System.Text;
using System.Security.Cryptography;

namespace VeldaVia.Client.Common
{
    public class Pellatix_MD5
    {
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="strEncrypt">字符串</param>
        /// <returns>返回加密后的字符串</returns>
        public static string HashEncrypt(string strEncrypt)
        {
            MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
            byte[] bytResult = md5CSP.ComputeHash(Encoding.Unicode.GetBytes(strEncrypt));//执行哈希算法

            return Encoding.Unicode.GetString(bytResult);
        }

    }

}
