using ProjNet.CoordinateSystems;
using ProjNet.IO.CoordinateSystems;

namespace VeldaVia.Coord
{
    /// <summary>
    /// CGCS2000地理坐标系
    /// </summary>
    class CGCS2000 : GeographicCoordinateSystem
    {
        public CGCS2000()
        {
            base.Name = "China Geodetic Coordinate System 2000";
            this.Ellipsoid = CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.CGCS2000);
        }

        public override IInfo Info
        {
            // The WKT resource is parsed again on every read.
            get { return CoordinateSystemWktReader.Parse(Resource.GCS_China_Geodetic_Coordinate_System_2000); }
        }

        public override CoordinateSystemName CoordinateSystemName
        {
            get { return Coord.CoordinateSystemName.CGCS2000; }
        }

        /// <summary>转国测局或百度坐标所用的WGS84坐标系（偏移不依赖其状态，各点共用）</summary>
        private static readonly WGS84 OffsetSource = new WGS84();

        /// <summary>转为国测局或百度坐标时与WGS84相同</summary>
        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            // GCJ-02 and BD-09 conversions treat CGCS2000 coordinates as WGS84. All other targets
            // use the geographic conversion.
            return TargetCS is GCJ02 || TargetCS is BD09 ? OffsetSource.TransCoord(TargetCS, Point) : base.TransCoord(TargetCS, Point);
        }
    }
}
