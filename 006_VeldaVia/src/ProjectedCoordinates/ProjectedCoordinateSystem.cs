/*
 * Converts points from a planar (projected) system to other coordinate systems. TransCoord first
 * checks for a geographic target on a matching ellipsoid, or on a WGS84/CGCS2000 pair in either
 * order, and inverse-projects directly. Otherwise it fits a four- or seven-parameter transform
 * from the same-point pairs once (InitializeCoordTrans). It then routes by target type:
 * Gauss-Kruger, UTM, another projected system (reprojecting when meridians differ) or geographic.
 * _createFromXY and _ptAndProjParam turn planar X/Y into longitude/latitude using this system's
 * ellipsoid and its central and target meridians. Static helpers find a system by ellipsoid and
 * name the common Chinese projections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VeldaVia.Coord;
using Geodesy;
using Cgcs2000Ellipsoids;
using Wgs84Ellipsoids;

namespace ProjectedCoordinates
{
    /// <summary>
    /// 平面坐标系
    /// </summary>
    /// <remarks>
    /// 实现平面坐标系之间的相互转换
    /// </remarks>
    internal class ProjectedCoordinateSystem : CoordinateSystemBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProjectedCoordinateSystem()
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="c">坐标转换参数</param>
        public ProjectedCoordinateSystem(CoordTransParamBase c)
        {
            SetCoordTransParam(c);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SamePoints">同名点</param>
        /// <param name="c">坐标转换参数类型</param>
        public ProjectedCoordinateSystem(Dictionary<Point, Point> SamePoints, CoordTransParamType c)
        {
            // Only the same-point pairs and the parameter type are stored here; the transform
            // itself is fitted on the first TransCoord call that gets past the geographic
            // shortcut.
            this.SamePoints = SamePoints;
            this.CoordTransParamType = c;
        }

        /// <summary>
        /// 大地坐标系
        /// </summary>
        private GeodeticCoordinateSystem geodeticSystem;

        /// <summary>
        /// 控制点
        /// </summary>
        private List<TiePoint> tiePoints;

        /// <summary>
        /// 中央子午线
        /// </summary>
        private double centralMeridian;

        /// <summary>
        /// 目标子午线
        /// </summary>
        private double? targetMeridian;

        /// <summary>
        /// 是否自定义
        /// </summary>
        private bool isCustomized;

        /// <summary>
        /// 获取大地坐标系
        /// </summary>
        public GeodeticCoordinateSystem GetGeodeticSystem() => geodeticSystem;

        /// <summary>
        /// 设置大地坐标系
        /// </summary>
        public void SetGeodeticSystem(GeodeticCoordinateSystem c) => geodeticSystem = c;

        /// <summary>
        /// 获取控制点
        /// </summary>
        public List<TiePoint> GetTiePoints() => tiePoints;

        /// <summary>
        /// 设置控制点
        /// </summary>
        public void SetTiePoints(List<TiePoint> value) => tiePoints = value;

        /// <summary>
        /// 获取中央子午线
        /// </summary>
        public double GetCentralMeridian() => centralMeridian;

        /// <summary>
        /// 设置中央子午线
        /// </summary>
        public void SetCentralMeridian(double c) => centralMeridian = c;

        /// <summary>
        /// 获取目标子午线
        /// </summary>
        public double? GetTargetMeridian() => targetMeridian;

        /// <summary>
        /// 设置目标子午线
        /// </summary>
        public void SetTargetMeridian(double? value) => targetMeridian = value;

        /// <summary>
        /// 获取是否自定义
        /// </summary>
        public bool GetIsCustomized() => isCustomized;

        /// <summary>
        /// 设置是否自定义
        /// </summary>
        public void SetIsCustomized(bool c) => isCustomized = c;

        /// <summary>
        /// 坐标系投影方式类型
        /// </summary>
        public override CoordinateSystemType CoordinateSystemType => CoordinateSystemType.Projected;

        /// <summary>
        /// 坐标系名称
        /// </summary>
        /// <remarks>
        /// 目前就支持平面转平面，因此不用定义坐标系名称
        /// </remarks>
        public override CoordinateSystemName CoordinateSystemName => CoordinateSystemName.None;

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="c">目标坐标系</param>
        /// <param name="f">原始坐标点</param>
        /// <returns>目标坐标系对应点</returns>
        public override Point TransCoord(ICoordinateSystem c, Point f)
        {
            Point findPoint;
            // Geographic targets skip the fitted transform when the ellipsoids match, or when one
            // side is WGS84 and the other CGCS2000; that pair is treated as interchangeable here.
            if (c is GeodeticCoordinateSystem)//同一椭球体下平面坐标转经纬度
            {
                GeodeticCoordinateSystem key = c as GeodeticCoordinateSystem;
                if (GetGeodeticSystem().GetEllipsoid().Matches(key.GetEllipsoid()) || (GetGeodeticSystem().GetEllipsoid() is Wgs84Ellipsoid && key.GetEllipsoid() is Cgcs2000Ellipsoid) ||
                    (GetGeodeticSystem().GetEllipsoid() is Cgcs2000Ellipsoid && key.GetEllipsoid() is Wgs84Ellipsoid))
                {
                    // This path returns the inverse projection at once: TransCoordFinished is not
                    // called and no coordinate system is set on the returned point.
                    return _ptAndProjParam(f);
                }
            }

            // Fitting happens only while ct is null, so later calls reuse the same fitted
            // parameters. It runs for every target that reaches this line, including Gauss-Kruger
            // sources whose _createFromXY does not use ct, so missing or too few same-point pairs
            // throw there as well.
            if (this.ct == null)
                InitializeCoordTrans(c);

            // A NaN height becomes 0, so the fitted transform and the Z copies below work with a
            // number.
            if (double.IsNaN(f.Z))
                f.Z = 0;

            if (c is GaussKrugerCoordinateSystem)//高斯克吕格投影坐标系
            {
                //1、转义fromXY
                findPoint = this._createFromXY(f);

                // When the target's geodetic system is BD09 or GCJ02, the WGS84 longitude/latitude
                // is shifted into that datum before the forward projection.
                if ((c as GaussKrugerCoordinateSystem).GetGeodeticSystem() is Bd09CoordinateSystem)
                {
                    findPoint = ChinaCoordinateConverter.Wgs84ToBd09(findPoint.X, findPoint.Y);
                }
                else if ((c as GaussKrugerCoordinateSystem).GetGeodeticSystem() is GcjCoordinateSystem)
                {
                    findPoint = ChinaCoordinateConverter.Wgs84ToGcj02(findPoint.X, findPoint.Y);
                }

                // Only longitude and latitude are passed; no meridian or ellipsoid of the target
                // goes into this forward projection.
                ProjectionMath.LonLatToGaussKruger(findPoint.X, findPoint.Y, out double xForJwd, out double yForJwd);

                findPoint = new Point(xForJwd, yForJwd);
                // The height carries over unchanged from the source, or 0 if it was NaN.
                findPoint.Z = f.Z;
            }
            else if (c is UtmCoordinateSystem)//UTM投影坐标系
            {
                findPoint = this._createFromXY(f);

                findPoint = ChinaCoordinateConverter.Wgs84ToBd09(findPoint.X, findPoint.Y);

                TransverseMercatorProjection projection = new TransverseMercatorProjection(findPoint.X, findPoint.Y, false);

                findPoint = new Point(projection.GetEasting(), projection.GetNorthing());
                // As in the Gauss-Kruger branch, only X and Y are projected, and Z is copied from
                // the source.
                findPoint.Z = f.Z;
            }
            else if (c is ProjectedCoordinateSystem)
            {
                ProjectedCoordinateSystem toCs = c as ProjectedCoordinateSystem;

                // Planar to planar uses the fitted four- or seven-parameter transform directly on
                // X, Y and Z.
                ct.TransCoord(f.X, f.Y, f.Z, out double toX, out double toY, out double toZ);

                findPoint = new Point(toX, toY,toZ);

                // This is a double? comparison: two nulls count as equal, but a null on one side
                // and a value on the other count as different. For example, central meridians 117
                // and 120 trigger reprojection.
                if ((GetCentralMeridian() != toCs.GetCentralMeridian()) || (GetTargetMeridian() != toCs.GetTargetMeridian()))//子午线不同需要重新投影
                {
                    // WithCentralMeridian inverse-projects with this system's meridians and
                    // reprojects with the target's. Its point carries a cloned system, which the
                    // SetCoordinateSystem call below replaces with c.
                    findPoint = this.WithCentralMeridian(findPoint, toCs.GetCentralMeridian(), toCs.GetTargetMeridian());
                }
            }
            else if (c is GeodeticCoordinateSystem)
            {
                // This is a geographic target that failed the ellipsoid check at the top. The
                // point goes through the fitted transform and inverse projection with no further
                // datum shift.
                findPoint = this._createFromXY(f);
            }
            else
                throw new NotImplementedException();

            // The target's post-conversion hook runs first, then the point is tagged with c as its
            // coordinate system.
            c.TransCoordFinished(findPoint);
            findPoint.SetCoordinateSystem(c);
            return findPoint;
        }

        private void InitializeCoordTrans(ICoordinateSystem c)
        {
            // The preconditions are checked in this order: a parameter type is chosen, same-point
            // pairs exist, and there are at least three of them. Each failure throws before
            // anything is allocated.
            if (CoordTransParamType == CoordTransParamType.None)
                throw new CoordTransException(MessageResources.GetString(2004));

            if (SamePoints == null)
                throw new NullReferenceException(MessageResources.GetString(2026));

            if (SamePoints.Count < 3)
                throw new CoordTransException(MessageResources.GetString(2044));

            // There is one row per pair: columns 0 to 2 hold source X, Y, Z and columns 3 to 5 the
            // target X, Y, Z. For example, 4 pairs give a 4×6 array, with rows in dictionary
            // enumeration order.
            double[,] tmpParams = new double[SamePoints.Count, 6];
            int i = 0;
            foreach (KeyValuePair<Point, Point> KV in SamePoints)
            {
                tmpParams[i, 0] = KV.Key.X;
                tmpParams[i, 1] = KV.Key.Y;
                tmpParams[i, 2] = KV.Key.Z;

                tmpParams[i, 3] = KV.Value.X;
                tmpParams[i, 4] = KV.Value.Y;
                tmpParams[i, 5] = KV.Value.Z;
                i++;
            }

            // The chosen parameter object builds ct through CreateCoordTrans, and
            // CalculateTransParam then fits it from the rows.
            if (CoordTransParamType == CoordTransParamType.FourParameter)
            {
                this.ctp = new FourParameter();
            }
            else if (CoordTransParamType == CoordTransParamType.SevenParameter)
            {
                ctp = new SevenParameter();
            }

            ct = ctp.CreateCoordTrans();
            ct.CalculateTransParam(tmpParams, SamePoints.Count);
        }

        private Point _createFromXY(Point f)
        {
            // This branches on the runtime type of this instance. A Gauss-Kruger subclass inverts
            // its own projection. Any other projected system needs ct already fitted, which
            // TransCoord ensures before calling here.
            if (this is GaussKrugerCoordinateSystem)
            {
                Point findPoint = new Point();
                double xForJwd2 = 0;
                double yForJwd2 = 0;

                ProjectionMath.GaussKrugerToLonLat(f.X, f.Y, out xForJwd2, out yForJwd2);

                // BD09 and GCJ02 results are shifted back to WGS84; any other geodetic system
                // keeps the raw inverse-projection output.
                if (GetGeodeticSystem() is Bd09CoordinateSystem)
                {
                    findPoint = ChinaCoordinateConverter.Bd09ToWgs84(xForJwd2, yForJwd2);
                }
                else if (GetGeodeticSystem() is GcjCoordinateSystem)
                {
                    findPoint = ChinaCoordinateConverter.Gcj02ToWgs84(xForJwd2, yForJwd2);
                }
                else
                    findPoint = new Point(xForJwd2, yForJwd2);

                // If the source height is NaN, the new point keeps its default Z; otherwise the
                // source height is copied.
                double fz = f.Z;
                if (!double.IsNaN(fz))
                    findPoint.Z = fz;

                return findPoint;
            }
            else
            {
                ct.TransCoord(f.X, f.Y, f.Z, out double x, out double y, out double z);
                return _ptAndProjParam(new Point(x, y, z));
            }
        }

        /// <summary>
        /// 平面坐标转换为经纬度坐标
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private Point _ptAndProjParam(Point c)
        {
            // Without a target meridian, the integer part of X must format to exactly 8
            // characters. For example, 39512345.6 gives 39512345 and passes, but 512345.6 throws.
            // A minus sign counts toward the length.
            if (GetTargetMeridian() == null)
            {
                int x = (int)c.X;
                if (x.ToString().Length != 8)
                    throw new CoordTransException(MessageResources.GetString(2068));
            }

            (GetGeodeticSystem().GetEllipsoid() as EllipsoidBase).ToGeographic(
                c.X, c.Y,
                out double newX, out double newY,
                GetCentralMeridian(), GetTargetMeridian());

            // Z passes through unchanged; only X and Y are inverse-projected with this system's
            // central and target meridians.
            return new Point(newX, newY,c.Z);

        }

        /// <inheritdoc/>
        public override void DealSamePoints(Dictionary<Point, Point> SamePoints)
        {
        }

        /// <inheritdoc/>
        public override void TransCoordFinished(Point c)
        {
        }

        /// <summary>
        /// 按新的中央子午线重新投影
        /// </summary>
        /// <param name="c">平面坐标点</param>
        /// <param name="centralMeridian">新的中央子午线</param>
        /// <param name="TargetMeridian">新的目标子午线</param>
        /// <returns>重新投影后的坐标点</returns>
        public virtual Point WithCentralMeridian(Point c,double centralMeridian, double? TargetMeridian = null)
        {
            (GetGeodeticSystem().GetEllipsoid() as EllipsoidBase).ToGeographic(
                c.X, c.Y,
                out double newX, out double newY,
                GetCentralMeridian(), GetTargetMeridian());

            (GetGeodeticSystem().GetEllipsoid() as EllipsoidBase).ToProjected(
                newX, newY,
                out double newX2, out double newY2,
                centralMeridian, TargetMeridian);

            // Z of the input is dropped; the result is built from the reprojected X and Y only.
            Point pnt = new Point(newX2, newY2);
            // The result gets a shallow copy of this system with the central and target meridians
            // replaced. It shares the geodetic system, tie points and fitted transform with the
            // original.
            ProjectedCoordinateSystem nCoord = (ProjectedCoordinateSystem)this.MemberwiseClone();

            // Only the clone's meridians change, so this system keeps its own and can go on
            // converting further points.
            nCoord.SetCentralMeridian(centralMeridian);
            nCoord.SetTargetMeridian(TargetMeridian);
            pnt.SetCoordinateSystem(nCoord);

            return pnt;
        }

        /// <summary>
        /// 判断投影坐标系是不是中国常用投影坐标系
        /// </summary>
        /// <param name="c">投影坐标系</param>
        /// <returns>是则返回true，否则返回false</returns>
        public static bool IsChinaProjection(CoordinateSystemName c)
        {
            // Only these four names return true; every other enum value returns false.
            switch (c)
            {
                case CoordinateSystemName.CGCS2000Proj:
                case CoordinateSystemName.Xian80Proj:
                case CoordinateSystemName.NewBeijing54Proj:
                case CoordinateSystemName.Beijing54Proj:
                    return true;
            }

            return false;
        }

        /// <inheritdoc/>
        public override bool EllipsoidEqual(ICoordinateSystem c)
        {
            // Projected targets are compared through their geodetic system's ellipsoid, and
            // geographic targets directly. Unlike the shortcut in TransCoord, WGS84 and CGCS2000
            // are not paired here; only Matches decides.
            if (c is ProjectedCoordinateSystem)
                return GetGeodeticSystem().GetEllipsoid().Matches((c as ProjectedCoordinateSystem).GetGeodeticSystem().GetEllipsoid());
            else if (c is GeodeticCoordinateSystem)
                return GetGeodeticSystem().GetEllipsoid().Matches((c as GeodeticCoordinateSystem).GetEllipsoid());
            else
                return false;
        }

        /// <summary>
        /// 依据椭球参数获取坐标系
        /// </summary>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
        /// <returns></returns>
        public static ICoordinateSystem CreateForLonLat(double longitude, double latitude)
        {
            // Both arguments go to the Ellipsoid constructor as given. A null result means no
            // projected system matched.
            return FindByEllipsoid(new Ellipsoid(longitude, latitude));
        }

        /// <summary>
        /// 依据椭球信息获取坐标系
        /// </summary>
        /// <param name="ellipsoid"></param>
        /// <returns></returns>
        private static ICoordinateSystem FindByEllipsoid(Ellipsoid ellipsoid)
        {
            //由于3度带、1.5度带的分带相同，暂时直接赋值为3度带
            var Types = Enum.GetValues(typeof(CoordinateSystemName));
            // Candidates are tried in enum declaration order, so when several share an ellipsoid
            // the earliest declared name is returned.
            foreach (CoordinateSystemName Type in Types)
            {
                ICoordinateSystem c = CoordinateSystemFactory.CreateCoordinateSystem(Type, 3, null, true);
                // UTM systems are excluded from the match before the projected check.
                if (c is UtmCoordinateSystem)
                    continue;
                else if (c is ProjectedCoordinateSystem)
                {
                    ProjectedCoordinateSystem cs = c as ProjectedCoordinateSystem;

                    // A candidate whose ellipsoid is null is passed over rather than having
                    // Matches called on it.
                    if (cs.GetGeodeticSystem().GetEllipsoid() != null && cs.GetGeodeticSystem().GetEllipsoid().Matches(ellipsoid))
                        return cs;
                }
            }

            return null;
        }
    }
}
