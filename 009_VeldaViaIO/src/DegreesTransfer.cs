using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace VeldaVia.IO
{
    /// <summary>
    /// 度分秒坐标文本转换为十进制度
    /// </summary>
    public static class DegreesTransfer
    {
        // 116°23'45.6" / 116°23′45.6″ / 116度23分45.6秒 (the minute and second marks may be left out, as
        // readers strip quotes), with an optional sign or hemisphere letter.
        private static readonly Regex DegreesPattern = new Regex(
            @"^\s*([-+NSEW]?)\s*(\d+(?:\.\d+)?)\s*[°度]\s*(?:(\d+(?:\.\d+)?)\s*['′’分]?\s*(?:(\d+(?:\.\d+)?)\s*(?:""|″|”|''|′′|秒)?)?)?\s*([NSEW]?)\s*$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// 是否为度分秒格式的文本（含度符号）
        /// </summary>
        public static bool IsContainDegrees(string text)
        {
            // Only the degree mark is tested. A true result does not mean ConvertDegreesToDigital
            // will succeed.
            return !string.IsNullOrEmpty(text) && (text.Contains("°") || text.Contains("度"));
        }

        /// <summary>
        /// 度分秒文本转换为十进制度；S、W 或负号为负值
        /// </summary>
        public static double ConvertDegreesToDigital(string text)
        {
            // Null is matched as empty text, so it fails with FormatException rather than
            // ArgumentNullException.
            Match match = DegreesPattern.Match(text ?? string.Empty);
            if (!match.Success)
                throw new FormatException("不是有效的度分秒坐标：" + text);
            // InvariantCulture keeps the dot as the decimal separator in any locale. Example:
            // 116°23'45.6" gives 116 + 23/60 + 45.6/3600 = 116.396.
            double degrees = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            if (match.Groups[3].Success)
                degrees += double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) / 60;
            if (match.Groups[4].Success)
                degrees += double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture) / 3600;
            // Prefix and suffix are joined, so a minus sign together with S still negates only
            // once.
            string sign = (match.Groups[1].Value + match.Groups[5].Value).ToUpperInvariant();
            return sign.Contains("-") || sign.Contains("S") || sign.Contains("W") ? -degrees : degrees;
        }
    }
}
