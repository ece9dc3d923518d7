/*
 * Abstract base for the coordinate systems. It holds the transformation state that subclasses and
 * callers share: an explicit parameter type, a parameter object, a same-point dictionary and the
 * transform built from the parameter. Callers set this state through SetCoordTransParam or
 * SetSamePoints, or subclass constructors assign the fields directly. Every conversion request,
 * whether it gives a point, raw X/Y/Z or a system name with zone settings, ends in the abstract
 * TransCoord(ICoordinateSystem, Point) that each subclass implements. CoordTransParamType reports
 * the explicit type when one is set and otherwise infers it from the parameter object's class.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ProjNet.CoordinateSystems;
using ProjNet.IO.CoordinateSystems;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 坐标系统
    /// </summary>
    abstract class CoordinateSystem : ICoordinateSystem
    {
        #region 字段

        /// <summary>
        /// 坐标转换参数类型
        /// </summary>
        protected CoordTransParamType _coordTransParamType;

        /// <summary>
        /// 坐标转换参数
        /// </summary>
        protected CoordTransParamBase _coordTransParam;

        /// <summary>
        /// 重合点
        /// </summary>
        protected Dictionary<Point, Point> _samePoints;

        /// <summary>
        /// 坐标转换方式
        /// </summary>
        protected ICoordTrans _coordTrans;

        #endregion

        #region 属性
        /// <summary>
        /// 获取坐标系统类型
        /// </summary>
        public abstract CoordinateSystemType CoordinateSystemType { get; }

        /// <summary>
        /// 获取坐标系统名
        /// WGS84
        /// WGS84Proj
        /// CGCS2000
        /// CGCS2000_GK_3D
        /// CGCS2000_GK_3D_120
        /// CGCS2000_GK_6D
        /// Xian80
        /// Mercator
        /// </summary>
        public abstract CoordinateSystemName CoordinateSystemName { get; }

        /// <summary>
        /// The attribute keeps the backing field out of the debugger's variable windows, so only
        /// Name appears there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        /// <summary>
        /// 获取坐标系统名
        /// </summary>
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)]get { return _name; } [MethodImpl(MethodImplOptions.NoInlining)]set { _name = value; } }

        /// <summary>
        /// 获取坐标系统的WKT
        /// </summary>
        public virtual IInfo Info
        {
            // Returns null unless a subclass overrides it; CGCS2000Proj, Mercator and Xian80
            // override it to parse a WKT string.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        /// <summary>
        /// 坐标转换参数类型
        /// </summary>
        public CoordTransParamType CoordTransParamType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An explicit type stored by SetSamePoints takes precedence; the type is inferred
                // from the parameter object only while the stored type is None.
                if (_coordTransParamType == CoordTransParamType.None)
                {
                    if (_coordTransParam != null)
                    {
                        // A FourParameter object maps to FourParameter and a SevenParameter object
                        // to SevenParameter. Any other parameter class, or no parameter at all,
                        // falls through to return the stored None.
                        if (_coordTransParam is FourParameter) return CoordTransParamType.FourParameter;
                        if (_coordTransParam is SevenParameter) return CoordTransParamType.SevenParameter;
                    }
                }
                return _coordTransParamType;
            }
        }

        /// <summary>
        /// 坐标转换参数
        /// </summary>
        public CoordTransParamBase CoordTransParam
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _coordTransParam; }
        }

        /// <summary>
        /// 重合点
        /// </summary>
        public Dictionary<Point, Point> SamePoints
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _samePoints; }
        }
        #endregion

        /// <summary>
        /// 设置坐标转换参数
        /// </summary>
        /// <param name="CoordTransParam">坐标转换参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCoordTransParam(CoordTransParamBase CoordTransParam)
        {
            // The parameter and the transform built from it are kept together here. Passing null
            // sets _coordTransParam to null, but the _coordTrans built earlier stays in place.
            _coordTransParam = CoordTransParam;
            if (_coordTransParam != null) _coordTrans = _coordTransParam.CreateCoordTrans();
        }

        /// <summary>
        /// 设置重合点
        /// </summary>
        /// <param name="SamePoints">重合点</param>
        /// <param name="CoordTransParamType">坐标转换参数类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetSamePoints(Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType)
        {
            // The type passed here is what CoordTransParamType returns, unless it is None; in that
            // case the type is inferred from _coordTransParam.
            _samePoints = SamePoints;
            _coordTransParamType = CoordTransParamType;
        }

        /// <summary>
        /// 处理重合点
        /// </summary>
        /// <param name="SamePoints">重合点</param>
        public abstract void DealSamePoints(Dictionary<Point, Point> SamePoints);

        #region 转换坐标系

        /// <summary>
        /// 将1个点转换成目标坐标系
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        /// <param name="Point">点</param>
        public abstract Point TransCoord(ICoordinateSystem TargetCS, Point Point);

        /// <summary>
        /// 将1个点转换成目标坐标系
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        /// <param name="x">X或纬度</param>
        /// <param name="y">Y或经度</param>
        /// <param name="z">Z或高度</param>       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point TransCoord(ICoordinateSystem TargetCS, double X, double Y, double Z)
        {
            // The three values are wrapped in a new Point and handed to the subclass's TransCoord.
            return TransCoord(TargetCS, new Point(X, Y, Z));
        }

        /// <summary>
        /// 将1个点转换成目标坐标系
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        /// <param name="Point">点</param>
        /// <param name="TargetZoneWide">目标高斯分带幅度：3/6</param>
        /// <param name="TargetMeridian">目标中央子午线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point TransCoord(CoordinateSystemName TargetCSType, Point Point, double? TargetZoneWide = null, double? TargetMeridian = null)
        {
            // The target is built from the name, with the optional zone width and meridian passed
            // through as given, null included.
            ICoordinateSystem TargetCS = CoordinateSystemFactory.CreateCoordinateSystem(TargetCSType, TargetZoneWide, TargetMeridian);
            return TransCoord(TargetCS, Point);
        }

        /// <summary>
        /// 将1个点转换成目标坐标系
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        /// <param name="x">X或纬度</param>
        /// <param name="y">Y或经度</param>
        /// <param name="z">Z或高度</param>
        /// <param name="TargetZoneWide">目标高斯分带幅度：3/6</param>
        /// <param name="TargetMeridian">目标中央子午线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point TransCoord(CoordinateSystemName TargetCS, double X, double Y, double Z, double? TargetZoneWide = null, double? TargetMeridian = null)
        {
            // Wraps the coordinates in a Point and calls the name-based overload, which creates
            // the target system.
            return TransCoord(TargetCS, new Point(X, Y, Z), TargetZoneWide, TargetMeridian);
        }

        #endregion

        #region 转换坐标(TargetCS)

        /// <summary>
        /// 转换坐标(Proj结果)
        /// </summary>
        /// <param name="Point">坐标(Proj结果)</param>
        public abstract void TransCoordFinished(Point Point);

        /// <summary>
        /// 判断坐标是否要转换
        /// 当目标椭球体参数与原椭球体参数相同时，就不用转换
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        public abstract bool EllipsoidEqual(ICoordinateSystem TargetCS);

        #endregion
    }
}
