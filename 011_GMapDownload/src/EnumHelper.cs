using System;
using System.ComponentModel;

namespace GMapDownload
{
    /// <summary>
    /// 枚举帮助类
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// 枚举项的文字：有 Description 特性时取其描述，否则取枚举项名称。
        /// </summary>
        public static string GetEnumItemText(Enum value)
        {
            // A value with no declared member, such as (DownloadType)99, has "99" as its ToString.
            // No field is found for it, so "99" is returned.
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? value.ToString() : description.Description;
        }
    }

    /// <summary>
    /// 坐标系方案的标识
    /// </summary>
    public enum CoordSysIDEnum
    {
        /// <summary>CGCS2000 3度分带高斯-克吕格投影（中央经线）</summary>
        CGCS2000_3_Degree_Gauss_Kruger_Zone_CM
    }
}
