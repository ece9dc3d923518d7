/*
 * A coordinate point stores X, Y and an optional Z, along with an internal reference to its
 * coordinate system. Every conversion method needs that reference and throws CoordTransException
 * when it is null, so callers must assign CoordinateSystem before converting. The Mercator methods
 * accept only a GeographicCoordinateSystem: ToMercator returns a new point, while FromMercator
 * overwrites X and Y on this point. The TransCoordinateSystem overloads can first configure the
 * source system with transformation parameters or common points, then delegate to its TransCoord.
 * ProjectionChangingZone delegates to ProjectedCoordinateSystem.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 坐标点
    /// </summary>
#pragma warning disable CA1724
    public class Point
    {
        #region 成员变量
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _X = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _Y = 0;
        /// <summary>
        /// Z starts as NaN to mark a two-dimensional point, and ToMercator tests IsNaN to decide
        /// whether Z is carried over.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _Z = double.NaN;

        /// <summary>
        /// Stays null until internal code assigns it; no constructor sets it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICoordinateSystem _CoordinateSystem;
        #endregion

        #region 公共构造
        /// <summary>
        /// 创建空坐标点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point()
        {
        }

        /// <summary>
        /// 根据X和Y坐标创建坐标点
        /// </summary>
        /// <param name="X">X坐标</param>
        /// <param name="Y">Y坐标</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point(double X, double Y)
        {
            // Z keeps its NaN default here, so a point built this way counts as two-dimensional.
            this.X = X;
            this.Y = Y;
        }

        /// <summary>
        /// 根据X、Y和Z坐标创建坐标点
        /// </summary>
        /// <param name="X">X坐标</param>
        /// <param name="Y">Y坐标</param>
        /// <param name="Z">Z坐标</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point(double X, double Y, double Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// X坐标
        /// </summary>
        public double X { [MethodImpl(MethodImplOptions.NoInlining)]get => _X; [MethodImpl(MethodImplOptions.NoInlining)]set => _X = value; }
        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y { [MethodImpl(MethodImplOptions.NoInlining)]get => _Y; [MethodImpl(MethodImplOptions.NoInlining)]set => _Y = value; }
        /// <summary>
        /// Z坐标
        /// </summary>
        public double Z { [MethodImpl(MethodImplOptions.NoInlining)]get => _Z; [MethodImpl(MethodImplOptions.NoInlining)]set => _Z = value; }
        #endregion

        #region 内部属性
        /// <summary>
        /// Internal only, so external callers cannot attach a system themselves. A point created by
        /// any constructor, including the one returned by ToMercator, has this null until internal
        /// code sets it.
        /// </summary>
        internal ICoordinateSystem CoordinateSystem { [MethodImpl(MethodImplOptions.NoInlining)]get => _CoordinateSystem; [MethodImpl(MethodImplOptions.NoInlining)]set => _CoordinateSystem = value; }
        #endregion

        #region 内部方法

        /// <summary>
        /// 转换为墨卡托投影坐标系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point ToMercator()
        {
            // A point without a system cannot tell whether X and Y are longitude and latitude, so
            // it is rejected before any arithmetic.
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换为墨卡托投影坐标系出错：CoordinateSystem == null");

            if (this.CoordinateSystem is GeographicCoordinateSystem)
            {
                double MercatorX;
                double MercatorY;
                // X is passed as longitude and Y as latitude, so a geographic point must hold them
                // in that order.
                MercatorTransfer.lonlat2mercator(this.X, this.Y, out MercatorX, out MercatorY);
                // The new point is given no CoordinateSystem, so any conversion on it throws until
                // one is assigned.
                Point MercatorPoint = new Point(MercatorX, MercatorY);
                // Copying only a real Z keeps the result two-dimensional when the source is. Z is
                // not projected; it passes through unchanged.
                if (!double.IsNaN(this.Z))
                    MercatorPoint.Z = this.Z;
                return MercatorPoint;
            }
            else
            {
                throw new CoordTransException("当前坐标点不是地理坐标系投影，无法转换为墨卡托投影坐标系");
            }
        }

        /// <summary>
        /// 反解墨卡托投影坐标系
        /// </summary>
        /// <param name="mercatorX">X坐标</param>
        /// <param name="mercatorY">Y坐标</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromMercator(double mercatorX, double mercatorY)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点反解墨卡托投影坐标系出错：CoordinateSystem == null");

            if (this.CoordinateSystem is GeographicCoordinateSystem)
            {
                double lon;
                double lat;
                // Unlike ToMercator, this changes the current point in place. Z and
                // CoordinateSystem stay as they were, so the results are read as coordinates of
                // the existing geographic system.
                MercatorTransfer.mercator2lonlat(mercatorX, mercatorY, out lon, out lat);
                this.X = lon;
                this.Y = lat;
            }
            else
            {
                throw new CoordTransException("当前坐标点不是地理坐标系投影，无法反解墨卡托投影坐标系");
            }
        }

        /// <summary>
        /// 当前坐标点转换坐标系
        /// </summary>
        /// <param name="TargetCS">目标投影坐标系</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point TransCoordinateSystem(ICoordinateSystem TargetCS)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换坐标系出错：CoordinateSystem == null");

            // The source system does the work, receiving both the target and this point; the
            // result is whatever TransCoord returns.
            return this.CoordinateSystem.TransCoord(TargetCS, this);
        }

        /// <summary>
        /// 当前坐标点转换坐标系
        /// </summary>
        /// <param name="TargetCS">目标投影坐标系</param>
        /// <param name="CoordTransParam">坐标转换参数</param>
        /// <param name="TargetZoneWide">目标带宽</param>
        /// <param name="TargetMeridian">目标经线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point TransCoordinateSystem(ICoordinateSystem TargetCS, CoordTransParamBase CoordTransParam, double? TargetZoneWide = null, double? TargetMeridian = null)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换坐标系出错：CoordinateSystem == null");
            // A null parameter object skips this step, leaving the source system as it is before
            // TransCoord runs.
            if (CoordTransParam != null)
                this.CoordinateSystem.SetCoordTransParam(CoordTransParam);
            return this.CoordinateSystem.TransCoord(TargetCS, this);
        }

        /// <summary>
        /// 当前坐标点转换坐标系
        /// </summary>
        /// <param name="TargetCS">目标投影坐标系</param>
        /// <param name="SamePoints">转换参数求解共同点</param>
        /// <param name="CoordTransParamType">转换参数类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point TransCoordinateSystem(ICoordinateSystem TargetCS, Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换坐标系出错：CoordinateSystem == null");

            // Order matters: the source system gets the common points together with the parameter
            // type first, then the target system processes the same dictionary. A null dictionary
            // skips both steps.
            if (SamePoints != null)
            {
                this.CoordinateSystem.SetSamePoints(SamePoints, CoordTransParamType);
                TargetCS.DealSamePoints(SamePoints);
            }
            // Runs whether or not common points were supplied.
            return this.CoordinateSystem.TransCoord(TargetCS, this);
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 当前坐标点转换坐标系
        /// </summary>
        /// <param name="TargetCS">目标投影坐标系</param>
        /// <param name="TargetZoneWide">目标带宽</param>
        /// <param name="TargetMeridian">目标经线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point TransCoordinateSystem(CoordinateSystemName TargetCS, double? TargetZoneWide = null, double? TargetMeridian = null)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换坐标系出错：CoordinateSystem == null");

            // Zone width and central meridian pass through unchanged; null values leave the choice
            // to TransCoord.
            return this.CoordinateSystem.TransCoord(TargetCS, this, TargetZoneWide, TargetMeridian);
        }

        /// <summary>
        /// 当前坐标点转换坐标系
        /// </summary>
        /// <param name="TargetCS">目标投影坐标系</param>
        /// <param name="CoordTransParam">坐标转换参数</param>
        /// <param name="TargetZoneWide">目标带宽</param>
        /// <param name="TargetMeridian">目标经线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point TransCoordinateSystem(CoordinateSystemName TargetCS, CoordTransParamBase CoordTransParam, double? TargetZoneWide = null, double? TargetMeridian = null)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换坐标系出错：CoordinateSystem == null");
            // Same rule as the instance-target overload: null leaves the source system
            // unconfigured here.
            if (CoordTransParam != null)
                this.CoordinateSystem.SetCoordTransParam(CoordTransParam);
            return this.CoordinateSystem.TransCoord(TargetCS, this, TargetZoneWide, TargetMeridian);
        }

        /// <summary>
        /// 当前坐标点转换坐标系
        /// </summary>
        /// <param name="TargetCS">目标投影坐标系</param>
        /// <param name="SamePoints">转换参数求解共同点</param>
        /// <param name="CoordTransParamType">转换参数类型</param>
        /// <param name="TargetZoneWide">目标带宽</param>
        /// <param name="TargetMeridian">目标经线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point TransCoordinateSystem(CoordinateSystemName TargetCS, Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType, double? TargetZoneWide = null, double? TargetMeridian = null)
        {
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前坐标点转换坐标系出错：CoordinateSystem == null");

            if (SamePoints != null)
            {
                this.CoordinateSystem.SetSamePoints(SamePoints, CoordTransParamType);
                // The target is named, not supplied, so a temporary instance is built from the
                // name with a zone width of 3 and no meridian, only to process the common points.
                // The actual conversion below still uses the name together with the caller's zone
                // width and meridian.
                ICoordinateSystem target = CoordinateSystemFactory.CreateCoordinateSystem(TargetCS, new double?(3), null, true);
                target.DealSamePoints(SamePoints);
            }
            return this.CoordinateSystem.TransCoord(TargetCS, this, TargetZoneWide, TargetMeridian);
        }

        /// <summary>
        /// 投影坐标系带宽经差变换（高斯投影专属）
        /// </summary>
        /// <param name="TargetZoneWide">目标带宽</param>
        /// <param name="TargetMeridian">目标经线</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point ProjectionChangingZone(double TargetZoneWide, double? TargetMeridian = null)
        {
            // The null check comes first so a missing system gets its own message instead of
            // failing the type test.
            if (this.CoordinateSystem == null)
                throw new CoordTransException("当前投影坐标系带宽经差变换出错：CoordinateSystem == null");
            else if (!(this.CoordinateSystem is ProjectedCoordinateSystem))
                throw new CoordTransException("当前投影坐标系带宽经差变换出错：不是投影坐标系");
            // The type check above guarantees this cast does not produce null.
            ProjectedCoordinateSystem coordinateSystem = this.CoordinateSystem as ProjectedCoordinateSystem;
            // The zone change is done by the projected system itself, using this point as input.
            return coordinateSystem.ProjectionChangingZone(this, TargetZoneWide, TargetMeridian);
        }
        #endregion
    }
#pragma warning restore CA1724
}
