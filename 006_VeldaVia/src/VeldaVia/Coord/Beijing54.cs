/*
 * Defines the Beijing 1954 geographic coordinate system on the Krasovsky ellipsoid. The
 * parameterless constructor sets the name and ellipsoid, and the other two constructors chain to
 * it before adding transformation parameters or a set of paired points. Transformation is done by
 * the base class. First, though, it checks whether the input's axes arrive swapped, and if so
 * flips them around the base call so the result comes back in the caller's order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 北京54坐标系
    /// </summary>
    class Beijing54 : GeographicCoordinateSystem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Beijing54()
            : base()
        {
            this.Name = "Beijing 1954";
            this.Ellipsoid = CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.Krasovsky);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="Param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Beijing54(CoordTransParamBase Param)
            : this()
        {
            // Runs after this() has set the name and ellipsoid, so only the transformation
            // parameters are added here.
            this._coordTransParam = Param;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SamePoints"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Beijing54(Dictionary<Point, Point> SamePoints)
            : this()
        {
            this._samePoints = SamePoints;
        }

        /// <summary>
        /// 地理坐标系信息
        /// </summary> 
        public override ProjNet.CoordinateSystems.IInfo Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The WKT resource is parsed again on every read of Info; nothing is cached.
                return ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(Resource.GCS_Beijing_1954);
            }
        }

        /// <summary>
        /// 坐标系名称
        /// </summary> 
        public override CoordinateSystemName CoordinateSystemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CoordinateSystemName.Beijing54; }
        }

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="TargetCS">目标坐标系</param>
        /// <param name="Point">点坐标</param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            bool isSwapXY = false;
            // Swap only when the point fails the China range check as given yet passes with X and
            // Y exchanged; a point that passes both ways, or neither way, is left as is.
            if (!CoordTrans.IsChinaGeographicCoordinate(Point.X, Point.Y)
                && CoordTrans.IsChinaGeographicCoordinate(Point.Y, Point.X))
            {
                //北京54前端传过来的坐标是经纬颠倒的！进行经纬转换
                Common.SwapXY(Point);
                isSwapXY = true;
            }
            // SwapXY works in place on the Point passed in, so that object now holds the exchanged
            // axes.
            Point = base.TransCoord(TargetCS, Point);
            // The point returned by the base transform is flipped back, keeping the output in the
            // same axis order the caller used.
            if (isSwapXY)
                Common.SwapXY(Point);
            return Point;
        }
    }
}
