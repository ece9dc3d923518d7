using VeldaVia.Coord.Ellipsoid;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 由坐标系名称创建坐标系统，由椭球体类型创建椭球体
    /// </summary>
    internal static class CoordinateSystemFactory
    {
        /// <summary>
        /// 创建坐标系统；投影坐标系的带宽未给出时为3度带，中央子午线为空时由坐标所在的带确定。
        /// 没有对应坐标系统的名称返回null。
        /// </summary>
        /// <param name="coordinateSystemType">坐标系名称</param>
        /// <param name="ZoneWide">投影带宽：3/6</param>
        /// <param name="Meridian">中央子午线</param>
        /// <param name="IsContianProjNO">投影坐标是否包含带号</param>
        public static ICoordinateSystem CreateCoordinateSystem(CoordinateSystemName coordinateSystemType, double? ZoneWide = null, double? Meridian = null, bool IsContianProjNO = true)
        {
            // A missing zone width means 3-degree zones.
            double zoneWide = ZoneWide ?? 3;
            // Geographic and Mercator systems ignore the zone arguments. Only the projected
            // systems receive them.
            switch (coordinateSystemType)
            {
                case CoordinateSystemName.CGCS2000:
                    return new CGCS2000();
                case CoordinateSystemName.CGCS2000Proj:
                    return new CGCS2000Proj(zoneWide, Meridian, IsContianProjNO);
                case CoordinateSystemName.WGS84:
                    return new WGS84();
                case CoordinateSystemName.BD09:
                    return new BD09();
                case CoordinateSystemName.GCJ02:
                    return new GCJ02();
                case CoordinateSystemName.Xian80Proj:
                    return new Xian80Proj(zoneWide, Meridian, IsContianProjNO);
                case CoordinateSystemName.Mercator:
                    return new Mercator();
                case CoordinateSystemName.MercatorBD09:
                    return new MercatorBD09();
                case CoordinateSystemName.Xian80:
                    return new Xian80();
                case CoordinateSystemName.Beijing54Proj:
                    return new Beijing54Proj(zoneWide, Meridian, IsContianProjNO);
                case CoordinateSystemName.Beijing54:
                    return new Beijing54();
                case CoordinateSystemName.WGS84Proj:
                    return new WGS84Proj(zoneWide, Meridian, IsContianProjNO);
                // Names without a matching system return null, so callers must check the result.
                default:
                    return null;
            }
        }

        /// <summary>
        /// 创建以WGS84、CGCS2000、BD09或GCJ02经纬度为基础的墨卡托投影坐标系统
        /// </summary>
        public static ICoordinateSystem CreateMercatorCoordinateSystem(CoordinateSystemName coordinateSystemType)
        {
            // The argument picks which geographic system the Mercator projection is based on.
            return new Mercator(coordinateSystemType);
        }

        /// <summary>
        /// 创建椭球体，未定义的类型返回null
        /// </summary>
        public static EllipsoidBase CreateEllipsoid(EllipsoidType ellipsoidType)
        {
            switch (ellipsoidType)
            {
                case EllipsoidType.Krasovsky:
                    return new Krasovsky();
                case EllipsoidType.IUGG1975:
                    return new IUGG1975();
                case EllipsoidType.WGS84:
                    // The qualification is needed because the unqualified WGS84 and CGCS2000
                    // resolve to the coordinate system classes in VeldaVia.Coord.
                    return new Ellipsoid.WGS84();
                case EllipsoidType.CGCS2000:
                    return new Ellipsoid.CGCS2000();
                default:
                    // An unlisted ellipsoid type gives null, so the coordinate system that
                    // receives it is left without an ellipsoid.
                    return null;
            }
        }
    }
}
