using ProjNet.CoordinateSystems;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 西安80坐标系高斯-克吕格投影坐标系统
    /// </summary>
    class Xian80Proj : ProjectedCoordinateSystem
    {
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">中央子午线，为空时由带号确定</param>
        /// <param name="IsContianProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        public Xian80Proj(double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
        {
            base.Name = "GCS_Xian_1980";
            GeographicCoordinate = new GeographicCoordinateSystem(CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.IUGG1975));
            // ZoneWide is not checked here to be 3 or 6; the three settings are only stored.
            this.ZoneWide = ZoneWide;
            this.Meridian = Meridian;
            this.IsContianProjNO = IsContianProjNO;
        }

        public override IInfo Info
        {
            // Built from Resource.Xian_1980_GK on every read, giving a new object each time.
            get { return GaussKrugerInfo(Resource.Xian_1980_GK); }
        }

        public override CoordinateSystemName CoordinateSystemName
        {
            get { return Coord.CoordinateSystemName.Xian80Proj; }
        }
    }
}
