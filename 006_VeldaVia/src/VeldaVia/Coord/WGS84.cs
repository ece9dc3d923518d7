/*
 * Defines a geographic system whose Name comes from a message resource and whose Info is parsed
 * from WKT. TransCoord returns the input as it is when the target is named WGS84. Otherwise it
 * swaps X and Y when only the swapped order lies in China, converts through PositionUtil for BD09
 * or GCJ02 targets or defers to the base class, and swaps back if it swapped.
 */
using System.Collections.Generic;
using System.Text;
using ProjNet.IO.CoordinateSystems;
using adc1mrcdlTA3ZhXBpg5;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 开源的坐标转换类
    /// </summary>
    internal class WGS84 : GeographicCoordinateSystem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WGS84()
        {
            this.Name = MessageResources.GetString(2724);
            this.Ellipsoid = CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.CGCS2000);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="c">坐标转换参数</param>
        public WGS84(CoordTransParamBase c) : this()
        {
            this._coordTransParam = c;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SamePoints">同名点</param>
        public WGS84(Dictionary<Point, Point> SamePoints) : this()
        {
            this._samePoints = SamePoints;
        }

        /// <summary>
        /// 坐标系信息
        /// </summary>
        public override ProjNet.CoordinateSystems.IInfo Info
        {
            get
            {
                // The WKT is parsed on every get; nothing is cached.
                return CoordinateSystemWktReader.Parse(Resource.GCS_WGS_1984);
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
            //目标为WGS84坐标系时直接返回（GCJ02、BD09派生自WGS84，按名称判断）
            if (c.CoordinateSystemName == CoordinateSystemName.WGS84)
                return f;

            //当前坐标点是否交换了XY
            bool BeHuTransform = false;
            //如果不是中国区坐标，并且反转坐标后是中国区坐标
            if (!VeldaVia.Coord.CoordTrans.IsChinaGeographicCoordinate(f.X, f.Y) && VeldaVia.Coord.CoordTrans.IsChinaGeographicCoordinate(f.Y, f.X)) {
                // The swap happens only when the given order is outside China and the reversed
                // order is inside; the flag lets the swap be undone so the result keeps the
                // caller's axis order.
                Common.SwapXY(f);
                BeHuTransform = true;
            }

            //转换为百度或国测局坐标
            if (c is BD09)
            {
                // X and Y of f are overwritten with the converted values, while Z and the rest of
                // the point stay as they were.
                Point Tmp45 = PositionUtil.Gps84_To_bd09(f.X, f.Y);
                f.X = Tmp45.X;
                f.Y = Tmp45.Y;
            }
            else if (c is GCJ02)
            {
                Point Tmp54 = PositionUtil.gps84_To_Gcj02(f.X, f.Y);
                f.X = Tmp54.X;
                f.Y = Tmp54.Y;
            }
            else
            {
                // The base class may return a different Point instance; the swap-back below
                // applies to whatever is returned.
                f = base.TransCoord(c, f);
            }

            // This restores the original axis order, so a caller that passed latitude first gets
            // latitude first back.
            if (BeHuTransform)
                Common.SwapXY(f);

            return f;
        }
    }
}
