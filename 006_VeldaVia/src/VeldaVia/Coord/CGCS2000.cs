using System.Collections.Generic;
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

        public CGCS2000(CoordTransParamBase Param) : this()
        {
            _coordTransParam = Param;
        }

        public CGCS2000(Dictionary<Point, Point> SamePoints) : this()
        {
            _samePoints = SamePoints;
        }

        public override IInfo Info
        {
            get { return CoordinateSystemWktReader.Parse(Resource.GCS_China_Geodetic_Coordinate_System_2000); }
        }

        public override CoordinateSystemName CoordinateSystemName
        {
            get { return Coord.CoordinateSystemName.CGCS2000; }
        }
    }
}
