namespace VeldaVia.Coord
{
    /// <summary>
    /// 椭球体类型
    /// </summary>
    public enum EllipsoidType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None,
        /// <summary>
        /// Krasovsky椭球体
        /// </summary>
        Krasovsky,
        /// <summary>
        /// IUGG1975椭球体
        /// </summary>
        IUGG1975,
        /// <summary>
        /// WGS84椭球体
        /// </summary>
        WGS84,
        /// <summary>
        /// CGCS2000椭球体
        /// </summary>
        CGCS2000
    }
    /// <summary>
    /// 坐标转换参数类型
    /// </summary>
    public enum CoordTransParamType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None,
        /// <summary>
        /// 四参数
        /// </summary>
        FourParameter,
        /// <summary>
        /// 七参数
        /// </summary>
        SevenParameter
    }
    /// <summary>
    /// 坐标系名称
    /// </summary>
    public enum CoordinateSystemName
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None,
        /// <summary>
        /// CGCS2000坐标系
        /// </summary>
        CGCS2000,
        /// <summary>
        /// CGCS2000坐标系投影
        /// </summary>
        CGCS2000Proj,
        /// <summary>
        /// WGS84坐标系
        /// </summary>
        WGS84,
        /// <summary>
        /// BD09坐标系
        /// </summary>
        BD09,
        /// <summary>
        /// GCJ02坐标系
        /// </summary>
        GCJ02,
        /// <summary>
        /// 西安80坐标系投影
        /// </summary>
        Xian80Proj,
        /// <summary>
        /// Mercator坐标系
        /// </summary>
        Mercator,
        /// <summary>
        /// MercatorBD09坐标系
        /// </summary>
        MercatorBD09,
        /// <summary>
        /// 西安80坐标系
        /// </summary>
        Xian80,
        /// <summary>
        /// 北京54坐标系投影
        /// </summary>
        Beijing54Proj,
        /// <summary>
        /// 北京54坐标系
        /// </summary>
        Beijing54,
        /// <summary>
        /// WGS84坐标系投影
        /// </summary>
        WGS84Proj,
        /// <summary>
        /// WGS84坐标系UTM投影第1带（北）
        /// </summary>
        WGS84UTMZone1N
    }
    /// <summary>
    /// 坐标系类型
    /// </summary>
    public enum CoordinateSystemType
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None,
        /// <summary>
        /// 投影坐标系
        /// </summary>
        Projected,
        /// <summary>
        /// 地理坐标系
        /// </summary>
        Geographic
    }
}
