using System.Collections.Generic;
using System.Text;
using VeldaVia.Coord;
using ProjNet.Converters.WellKnownText;
using Utilities;

namespace WktCoordinates
{
    /// <summary>
    /// 开源的坐标转换类
    /// </summary>
    internal class WktGeodeticCoordinateSystem : GeodeticCoordinateSystem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WktGeodeticCoordinateSystem()
        {
            this.Name = MessageResources.GetString(2724);
            this.SetEllipsoid(CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.CGCS2000));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="c">坐标转换参数</param>
        public WktGeodeticCoordinateSystem(CoordTransParamBase c) : this()
        {
            this.ctp = c;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SamePoints">同名点</param>
        public WktGeodeticCoordinateSystem(Dictionary<Point, Point> SamePoints) : this()
        {
            this.SamePoints = SamePoints;
        }

        /// <summary>
        /// 坐标系信息
        /// </summary>
        public override GeoAPI.CoordinateSystems.IInfo Info
        {
            get
            {
                return CoordinateSystemWktReader.Parse(WktDefinitions.GetWkt());
            }
        }

        /// <summary>
        /// 坐标系名称
        /// </summary>
        public override CoordinateSystemName CoordinateSystemName => CoordinateSystemName.WGS84;

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="c">目标坐标系</param>
        /// <param name="f">原始坐标点</param>
        /// <returns>目标坐标系对应点</returns>
        public override Point TransCoord(ICoordinateSystem c, Point f)
        {
            //目标为WGS84坐标系时直接返回
            if (c is Wgs84CoordinateSystem)
                return f;

            //当前坐标点是否交换了XY
            bool BeHuTransform = false;
            //如果不是中国区坐标，并且反转坐标后是中国区坐标
            if (!VeldaVia.Coord.CoordTrans.IsChinaGeographicCoordinate(f.X, f.Y) && VeldaVia.Coord.CoordTrans.IsChinaGeographicCoordinate(f.Y, f.X)) {
                // The swap, and the offset assignments below, modify the caller's point in place
                // instead of working on a copy.
                CoordinateHelpers.SwapXY(f);
                BeHuTransform = true;
            }

            //转换为百度或国测局坐标
            if (c is Bd09CoordinateSystem)
            {
                Point Tmp45 = ChinaCoordinateConverter.Wgs84ToBd09(f.X, f.Y);
                f.X = Tmp45.X;
                f.Y = Tmp45.Y;
            }
            else if (c is GcjCoordinateSystem)
            {
                Point Tmp54 = ChinaCoordinateConverter.Wgs84ToGcj02(f.X, f.Y);
                f.X = Tmp54.X;
                f.Y = Tmp54.Y;
            }
            else
            {
                f = base.TransCoord(c, f);
            }

            if (BeHuTransform)
                CoordinateHelpers.SwapXY(f);

            return f;
        }
    }
}
