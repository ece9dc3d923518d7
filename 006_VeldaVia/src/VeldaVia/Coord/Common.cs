/*
 * Holds two static helpers. One exchanges a point's X and Y in place. The other digests a byte
 * sequence by writing it as hex text and hashing that text with MD5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace VeldaVia.Coord
{
    class Common
    {
        /// <summary>
        /// 转换经纬度
        /// </summary>
        /// <param name="point">经纬度点</param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SwapXY(Point point)
        {
            // The point is modified in place, so every holder of this Point instance sees the
            // exchanged values.
            double temp = point.X;
            point.X = point.Y;
            point.Y = temp;
        }

        /// <summary>
        /// byte数组转hash码
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            var sb = new StringBuilder();
            foreach (byte value in bytes)
            {
                // Hex digits are not zero-padded, so 0x0A gives "a" and 0xFF gives "ff"; the
                // sequence {0x0A, 0xFF} becomes "aff", the same text as {0xAF, 0x0F}.
                var temp = Convert.ToString(value, 16);
                sb.Append(temp);
            }
            // The MD5 digest is taken over the joined hex text, not over the raw bytes, so
            // sequences that yield the same text yield the same digest.
            string strMd5 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sb.ToString(), "md5");
            return strMd5;
        }
    }
}
