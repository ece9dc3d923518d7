/*
 * Converts coordinates and NetTopologySuite geometries from a source coordinate system to a target
 * one; the constructors build both systems with CoordinateSystemFactory from a
 * CoordinateSystemName plus optional zone width, central meridian and zone-prefix flag. Every
 * conversion goes through the public TransCoord(double...) overload. Two projected systems on the
 * same ellipsoid get an optional zone switch, and two geographic systems with the same name pass
 * values through. Any other pair goes to the library Point's TransCoordinateSystem, using a
 * parameter object, a set of common point pairs, or neither. SetXYZ then applies the optional X/Y
 * swap and adds or strips the zone-number prefix, while the geometry methods break shapes into
 * coordinates and rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using System.Diagnostics;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 类名：坐标转换类，可实现通过不同的投影参数坐标相互转换。
    /// 版本：1.8.7
    /// </summary>
    public class CoordTrans
    {
        /// <summary>
        /// 名称：CoordTransParamType
        /// 坐标转换参数类型，正解或反解。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CoordTransParamType ar;
        /// <summary>
        /// 名称：CoordTransParamType
        /// 坐标转换参数类型，正解或反解。
        /// </summary>
        public CoordTransParamType CoordTransParamType
        {
            // Read only in the common-point branch of the private TransCoord, where it is passed
            // on with SamePoints; it has no effect when CoordTransParam is set or SamePoints is
            // null.
            get { return this.ar; }
            set { this.ar = value; }
        }

        /// <summary>
        /// 坐标参数
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        private CoordTransParamBase at;
        /// <summary>
        /// 坐标参数
        /// </summary>
        public CoordTransParamBase CoordTransParam
        {
            // When this is non-null it takes priority over SamePoints in the private TransCoord,
            // so if both are set the common points are never used.
            get { return this.at; }
            set { this.at = value; }
        }

        /// <summary>
        /// 公共点,用于坐标转换参数计算，
        /// 公共点类型：Key为原坐标点，Value为目标坐标点
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Point, Point> au;
        /// <summary>
        /// 公共点,用于坐标转换参数计算，
        /// 公共点类型：Key为原坐标点，Value为目标坐标点
        /// </summary>
        public Dictionary<Point, Point> SamePoints
        {
            // The setter stores the caller's dictionary instance itself, so later changes the
            // caller makes to it are seen by the next conversion; keys are source points and
            // values are target points.
            get { return this.au; }
            set { this.au = value; }
        }

        /// <summary>
        /// 存储源坐标系对象
        /// </summary>
        private ICoordinateSystem _fromCoordinateSystem = null;
        /// <summary>
        /// 源坐标系设置
        /// 由坐标系类型和信息初始化设备坐标系对象。
        /// 说明：根据该属性的坐标系类型参数的不同，相应调整该属性的坐标系参数信息
        /// </summary>
        public ICoordinateSystem FromCoordinateSystem
        {
            get { return _fromCoordinateSystem; }
            set
            {
                // The field is assigned before the flag is recomputed because
                // IsCanProjectionChangingZone reads both systems through the properties.
                _fromCoordinateSystem = value;
                // The zone-switch flag is recomputed only here and in the ToCoordinateSystem
                // setter, so assigning either property is the way to bring it in step with the
                // current pair.
                this.IsCanProjectionChangingZone();
            }
        }

        /// <summary>
        /// 存储目标坐标系对象
        /// </summary>
        private ICoordinateSystem _toCoordinateSystem = null;
        /// <summary>
        /// 目标坐标系设置
        /// 由坐标系类型和信息初始化设备坐标系对象。
        /// 说明：根据该属性的坐标系类型参数的不同，相应调整该属性的坐标系参数信息
        /// </summary>
        public ICoordinateSystem ToCoordinateSystem
        {
            get { return _toCoordinateSystem; }
            set
            {
                _toCoordinateSystem = value;
                // Same recomputation as the FromCoordinateSystem setter; in the constructors this
                // second call is the one that settles the flag, because when From is assigned
                // first To is still null and the flag comes out false.
                IsCanProjectionChangingZone();
            }
        }

        /// <summary>
        /// 是否目标坐标系统包含投影带号，默认包含投影带号,如：33706945.025
        /// true表示Y坐标包含了投影带号，false表示Y坐标去掉了投影带号；
        /// (只对目标坐标系有效，源坐标系的是否包含投影带号，直接在类构造函数中设置)
        /// </summary>
        private bool _isToContianProjNO = true;
        /// <summary>
        /// 是否目标坐标系统包含投影带号，默认包含投影带号,如：33706945.025
        /// true表示Y坐标包含了投影带号，false表示Y坐标去掉了投影带号；
        /// (只对目标坐标系有效，源坐标系的是否包含投影带号，直接在类构造函数中设置)
        /// </summary>
        private bool IsToContianProjNO
        {
            // Read only by DealProjNO, and only when the target is a projected, non-Mercator
            // system: true adds a missing zone prefix to the value that carries it, false strips
            // one.
            get { return this._isToContianProjNO; }
            set { this._isToContianProjNO = value; }
        }

        /// <summary>
        /// 是否交换XY,true表示交换，false表示不交换,直接在类构造函数中设置。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool av = false;
        /// <summary>
        /// 是否交换XY,true表示交换，false表示不交换,直接在类构造函数中设置。
        /// </summary>
        private bool IsSwitchXY
        {
            // Read by SetXYZ, which swaps output X and Y, and by DealProjNO, which therefore looks
            // for the zone number in y2 instead of x2 when this is true.
            get { return this.av; }
            set { this.av = value; }
        }

        /// <summary>
        /// 是否可在同一椭球下切换投影带
        /// </summary>
        private bool _isCanProjectionChangingZone;

        /// <summary>
        /// 坐标转换构造函数参数
        /// </summary>
        /// <param name="FromCoordinate">源坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="ToCoordinate">目标坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        public CoordTrans(CoordinateSystemName FromCoordinate, CoordinateSystemName ToCoordinate)
        {
            // Each constructor resets this to true; it ends up false only when the constructor
            // taking both meridians and all three flags is called directly with false.
            this._isToContianProjNO = true;
            // Runs before either coordinate system is created, so if it throws the instance is
            // never built.
            ValideAssembly.ValideCallingAssembly();
            // From is set before To; see the ToCoordinateSystem setter for why the zone-switch
            // flag is only final after the next line.
            this.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(FromCoordinate);
            this.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(ToCoordinate);
        }

        /// <summary>
        /// 坐标转换构造函数参数
        /// </summary>
        /// <param name="FromCoordinate">源坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="FromZoneWide">源坐标系投影度带</param>
        /// <param name="ToCoordinate">目标坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="ToZoneWide">目标坐标系投影度带</param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide, CoordinateSystemName ToCoordinate, double? ToZoneWide)
        {
            this._isToContianProjNO = true;
            ValideAssembly.ValideCallingAssembly();
            this.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(FromCoordinate, FromZoneWide);
            this.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(ToCoordinate, ToZoneWide);
        }

        /// <summary>
        /// 坐标转换构造函数参数
        /// </summary>
        /// <param name="FromCoordinate"></param>
        /// <param name="FromZoneWide"></param>
        /// <param name="FromMeridian"></param>
        /// <param name="ToCoordinate"></param>
        /// <param name="IsFromContianProjNO"></param>
        /// <param name="IsSwitchXY"></param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide, double? FromMeridian, CoordinateSystemName ToCoordinate, bool IsFromContianProjNO = true, bool IsSwitchXY = false)
        {
            this._isToContianProjNO = true;
            ValideAssembly.ValideCallingAssembly();
            // Only the source system gets a meridian and prefix flag here; the target is built
            // from its name alone and IsToContianProjNO stays true.
            this.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(FromCoordinate, FromZoneWide, FromMeridian, IsFromContianProjNO);
            this.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(ToCoordinate);
            // Assigned after both systems exist; it does not take part in the zone-switch flag.
            this.IsSwitchXY = IsSwitchXY;
        }

        /// <summary>
        /// 坐标转换构造函数参数
        /// </summary>
        /// <param name="FromCoordinate">源坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="FromZoneWide">源坐标系投影度带</param>
        /// <param name="FromMeridian">源坐标系中央子午线，输入为空值时默认：度带的中央子午线</param>
        /// <param name="ToCoordinate">目标坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="ToZoneWide">目标坐标系投影度带</param>
        /// <param name="ToMeridian">目标坐标系中央子午线，输入为空值时默认：度带的中央子午线</param>
        /// <param name="IsFromContianProjNO">是否源坐标系统包含投影带号信息，默认包含投影带号,如：33706945.025</param>
        /// <param name="IsToContianProjNO">是否目标坐标系统包含投影带号信息，默认包含投影带号,如：33706945.025</param>
        /// <param name="IsSwitchXY">指定坐标转换输入与输出是否X与Y交换，默认不交换</param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide, double? FromMeridian, CoordinateSystemName ToCoordinate, double? ToZoneWide, double? ToMeridian,
            bool IsFromContianProjNO = true, bool IsToContianProjNO = true, bool IsSwitchXY = false)
        {
            this._isToContianProjNO = true;
            ValideAssembly.ValideCallingAssembly();
            this.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(FromCoordinate, FromZoneWide, FromMeridian, IsFromContianProjNO);
            this.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(ToCoordinate, ToZoneWide, ToMeridian, IsToContianProjNO);
            // The same flag is both passed to the factory for the target system and stored here
            // for DealProjNO, so the two agree.
            this.IsToContianProjNO = IsToContianProjNO;
            this.IsSwitchXY = IsSwitchXY;
        }

        /// <summary>
        /// 坐标转换构造函数参数，适用：7参数转换，关键在于第3个参数CoordTransParamBase
        /// </summary>
        /// <param name="FromCoordinate"></param>
        /// <param name="ToCoordinate"></param>
        /// <param name="CoordTransParam"></param>
        public CoordTrans(CoordinateSystemName FromCoordinate, CoordinateSystemName ToCoordinate, CoordTransParamBase CoordTransParam)
            : this(FromCoordinate, ToCoordinate)
        {
            // Assigned after the chained constructor has built both systems; from then on the
            // private TransCoord uses this parameter object instead of any common points.
            this.CoordTransParam = CoordTransParam;
        }

        /// <summary>
        /// 坐标转换构造函数参数，适用：7参数转换，关键在于第5个参数CoordTransParamBase
        /// </summary>
        /// <param name="FromCoordinate">源坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="FromZoneWide">源坐标系投影度带</param>
        /// <param name="ToCoordinate">目标坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="ToZoneWide">目标坐标系投影度带</param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide, CoordinateSystemName ToCoordinate, double? ToZoneWide, CoordTransParamBase CoordTransParam)
            : this(FromCoordinate, FromZoneWide, ToCoordinate, ToZoneWide)
        {
            // As in the two-system overload, the parameter object is set once both systems exist
            // and overrides SamePoints.
            this.CoordTransParam = CoordTransParam;
        }

        /// <summary>
        /// 坐标转换构造函数参数，适用：7参数转换，关键在于第7个参数CoordTransParamBase
        /// </summary>
        /// <param name="FromCoordinate">源坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        /// <param name="FromZoneWide">源坐标系投影度带</param>
        /// <param name="FromMeridian">源坐标系中央子午线，输入为空值时默认：度带的中央子午线</param>
        /// <param name="ToCoordinate">目标坐标系类型，只注重是地理坐标系还是投影坐标系（高斯或高斯3度带），参考CoordinateSystemName</param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide, double? FromMeridian,
            CoordinateSystemName ToCoordinate, double? ToZoneWide, double? ToMeridian, CoordTransParamBase CoordTransParam)
            : this(FromCoordinate, FromZoneWide, FromMeridian, ToCoordinate, ToZoneWide, ToMeridian
            , true, true, false)
        {
            // The chained call fixes both prefix flags to true and the swap to false, so this
            // overload never strips zone prefixes or swaps axes.
            this.CoordTransParam = CoordTransParam;
        }

        /// <summary>
        /// 采用公共点的坐标转换构造函数参数
        /// 适用：7参数转换，关键在于第3个参数公共点
        /// </summary>
        /// <param name="FromCoordinate">源坐标系类型</param>
        /// <param name="ToCoordinate">目标坐标系类型</param>
        /// <param name="SamePoints">公共点</param>
        public CoordTrans(CoordinateSystemName FromCoordinate,
            CoordinateSystemName ToCoordinate, Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType)
            : this(FromCoordinate, ToCoordinate)
        {
            // Both values are consulted only while CoordTransParam is null, which holds after this
            // constructor unless that property is set later.
            this.SamePoints = SamePoints;
            this.CoordTransParamType = CoordTransParamType;
        }

        /// <summary>
        /// 采用公共点的坐标转换构造函数参数
        /// 适用：7参数转换，关键在于第5个参数公共点
        /// </summary>
        /// <param name="FromCoordinate"></param>
        /// <param name="FromZoneWide"></param>
        /// <param name="ToCoordinate"></param>
        /// <param name="ToZoneWide"></param>
        /// <param name="SamePoints"></param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide,
            CoordinateSystemName ToCoordinate, double? ToZoneWide, Dictionary<Point, Point> SamePoints
            , CoordTransParamType CoordTransParamType)
            : this(FromCoordinate, FromZoneWide, ToCoordinate, ToZoneWide)
        {
            this.SamePoints = SamePoints;
            this.CoordTransParamType = CoordTransParamType;
        }

        /// <summary>
        /// 采用公共点的坐标转换构造函数参数
        /// 适用：7参数转换，关键在于第7个参数公共点
        /// </summary>
        /// <param name="FromCoordinate"></param>
        /// <param name="FromZoneWide"></param>
        /// <param name="FromMeridian"></param>
        /// <param name="ToCoordinate"></param>
        /// <param name="ToZoneWide"></param>
        /// <param name="ToMeridian"></param>
        /// <param name="SamePoints"></param>
        public CoordTrans(CoordinateSystemName FromCoordinate, double? FromZoneWide, double? FromMeridian,
            CoordinateSystemName ToCoordinate, double? ToZoneWide, double? ToMeridian, Dictionary<Point, Point> SamePoints
            , CoordTransParamType CoordTransParamType)
            : this(FromCoordinate, FromZoneWide, FromMeridian,
             ToCoordinate, ToZoneWide, ToMeridian, true, true, false)
        {
            // Chained with true, true, false like the parameter-object overload, so prefixes are
            // kept and axes are not swapped.
            this.SamePoints = SamePoints;
            this.CoordTransParamType = CoordTransParamType;
        }

        /// <summary>
        /// 通过设定的坐标转换信息转换坐标
        /// </summary>
        /// <param name="x1">扩展参数</param>
        /// <param name="y1">扩展参数</param>
        /// <param name="z1">扩展参数</param>
        /// <param name="x2">扩展参数</param>
        /// <param name="y2">扩展参数</param>
        /// <param name="z2">扩展参数</param>
        public void TransCoord(double x1, double y1, double z1, out double x2, out double y2, out double z2)
        {
            // Only the target is checked; a null source fails both shortcut tests below and
            // reaches the general path.
            if (this.ToCoordinateSystem == null)
                throw new CoordTransException("请输入目标坐标系统。");

            Point p1 = null;
            // Inputs are wrapped in the library's own Point, not the NetTopologySuite one, because
            // the zone switch and TransCoordinateSystem work on that type.
            p1 = new Point(x1, y1, z1);
            // Shortcut one: both projected on the same ellipsoid, so this path never calls
            // TransCoordinateSystem and at most switches zone or meridian.
            if (this.FromCoordinateSystem is ProjectedCoordinateSystem
              && this.ToCoordinateSystem is ProjectedCoordinateSystem
              && this.FromCoordinateSystem.EllipsoidEqual(this.ToCoordinateSystem))
            {
                // The flag is true only when both systems also have a non-zero zone width and a
                // meridian, which ProjectionChangingZone relies on.
                if (_isCanProjectionChangingZone)
                {
                    p1 = this.ProjectionChangingZone(p1);
                    // A null from the zone switch is turned into an exception rather than passed
                    // on as a result.
                    if (p1 == null)
                        throw new CoordTransException("源坐标系转换错误。");
                }

                // Called on this path whether or not a zone switch happened, before the values are
                // read back out of p1.
                this.ToCoordinateSystem.TransCoordFinished(p1);
                SetXYZ(p1, out x2, out y2, out z2);
            }
            else if (this.FromCoordinateSystem is GeographicCoordinateSystem
              && this.ToCoordinateSystem is GeographicCoordinateSystem
              && this.FromCoordinateSystem.CoordinateSystemName == this.ToCoordinateSystem.CoordinateSystemName)
            {
                // Shortcut two: geographic to geographic with the same system name leaves the
                // numbers untouched apart from SetXYZ's swap; DealProjNO changes nothing because
                // the target is not projected.
                SetXYZ(p1, out x2, out y2, out z2);
            }
            else
            {
                // Every other pair, including projected systems on different ellipsoids and mixed
                // geographic and projected pairs, goes through the full transformation.
                this.TransCoord(p1, out x2, out y2, out z2);
            }
        }

        /// <summary>
        /// 通过设定的坐标转换信息转换坐标
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        /// <param name="z2"></param>
        private void TransCoord(Point p1, out double x2, out double y2, out double z2)
        {
            // The point is stamped with the source system here, so FromCoordinateSystem is always
            // taken as the input's system whatever the caller's point carried.
            p1.CoordinateSystem = this.FromCoordinateSystem;
            Point p2;
            // Selection order: the parameter object first, then the common points with
            // CoordTransParamType, then a transformation with neither.
            if (CoordTransParam != null)
                p2 = p1.TransCoordinateSystem(this.ToCoordinateSystem, CoordTransParam);
            else if (SamePoints != null)
            {
                Dictionary<Point, Point> dic = new Dictionary<Point, Point>();
                dic = SamePoints;
                // The type stored in CoordTransParamType travels with the common points; it is
                // read nowhere else in this class.
                p2 = p1.TransCoordinateSystem(this.ToCoordinateSystem, dic,
                    this.CoordTransParamType);
            }
            else
                p2 = p1.TransCoordinateSystem(this.ToCoordinateSystem);
            // A null result from any of the three calls becomes a CoordTransException.
            if (p2 == null)
                throw new CoordTransException("坐标转换错误。");

            this.SetXYZ(p2, out x2, out y2, out z2);
        }

        /// <summary>
        /// 转换空间对象，现只支持点、线、面对象
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public Geometry TransGeometry(Geometry geometry)
        {
            Geometry transGeometry = null;
            // A null or empty geometry yields null without touching the coordinate systems.
            if (geometry != null && !geometry.IsEmpty)
            {
                // Only the six point, line and polygon kinds are handled; any other kind, such as
                // a GeometryCollection, falls out of the switch and null is returned.
                switch (geometry.OgcGeometryType)
                {
                    case OgcGeometryType.Point:
                        transGeometry = this.TransPoint(geometry as NetTopologySuite.Geometries.Point);
                        break;
                    case OgcGeometryType.MultiPoint:
                        transGeometry = this.TransMultiPoint(geometry as MultiPoint);
                        break;
                    case OgcGeometryType.LineString:
                        transGeometry = this.TransLineString(geometry as LineString);
                        break;
                    case OgcGeometryType.MultiLineString:
                        transGeometry = this.TransMultiLineString(geometry as MultiLineString);
                        break;
                    case OgcGeometryType.Polygon:
                        transGeometry = this.TransPolygon(geometry as Polygon);
                        break;
                    case OgcGeometryType.MultiPolygon:
                        transGeometry = this.TransMultiPolygon(geometry as MultiPolygon);
                        break;
                }
            }
            return transGeometry;
        }

        /// <summary>
        /// 转换多面对象
        /// </summary>
        /// <param name="multiPolygon">多面对象</param>
        /// <returns>转换后的多面对象</returns>
        private MultiPolygon TransMultiPolygon(MultiPolygon multiPolygon)
        {
            List<Polygon> polygons = new List<Polygon>();
            // Each member polygon goes through TransPolygon in order, so the result keeps member
            // order.
            foreach (Polygon polygon in multiPolygon.Geometries)
            {
                polygons.Add(this.TransPolygon(polygon));
            }
            return new NetTopologySuite.Geometries.MultiPolygon(polygons.ToArray());
        }

        /// <summary>
        /// 转换面对象
        /// </summary>
        /// <param name="polygon">面对象</param>
        /// <returns>转换后的面对象</returns>
        private Polygon TransPolygon(Polygon polygon)
        {
            List<Coordinate> coordinates = new List<Coordinate>();
            // Each shell coordinate is converted on its own through the full TransCoord path;
            // empty coordinates are skipped and the results are CoordinateZ values.
            foreach (Coordinate coordinate in polygon.Shell.Coordinates)
            {
                if (coordinate.IsEmpty())
                {
                    continue;
                }
                Coordinate point = this.TransCoordinate(coordinate);
                coordinates.Add(point);
            }
            var array = coordinates.ToArray();
            // CoordinateArrays.IsRing requires at least four coordinates whose first and last are
            // equal; a shell that fails it, for example one left with three coordinates after
            // empty ones are skipped, makes the whole result null.
            if (!NetTopologySuite.Geometries.CoordinateArrays.IsRing(array))
                return null;
            var shell = new NetTopologySuite.Geometries.LinearRing(array);

            var holes = new List<LinearRing>();
            // Holes are converted like the shell, but a hole that fails the ring test is dropped
            // while the polygon is still returned.
            foreach (LinearRing line in polygon.Holes)
            {
                coordinates = new List<Coordinate>();
                foreach (Coordinate coordinate in line.Coordinates)
                {
                    if (coordinate.IsEmpty()) { continue; }
                    Coordinate point = this.TransCoordinate(coordinate);
                    coordinates.Add(point);
                }
                array = coordinates.ToArray();
                if (NetTopologySuite.Geometries.CoordinateArrays.IsRing(array))
                    holes.Add(new NetTopologySuite.Geometries.LinearRing(array));
            }
            // The output polygon holds the converted shell and only those holes that passed the
            // ring test.
            return new NetTopologySuite.Geometries.Polygon(shell, holes.ToArray());
        }

        /// <summary>
        /// 转换多线对象
        /// </summary>
        /// <param name="multiLineString">多线对象</param>
        /// <returns>转换后的多线对象</returns>
        private MultiLineString TransMultiLineString(MultiLineString multiLineString)
        {
            List<LineString> lineStrings = new List<LineString>();
            // Each member line goes through TransLineString in order.
            foreach (LineString lineString in multiLineString.Geometries)
            {
                lineStrings.Add(this.TransLineString(lineString));
            }
            return new NetTopologySuite.Geometries.MultiLineString(lineStrings.ToArray());
        }

        /// <summary>
        /// 转换线对象
        /// </summary>
        /// <param name="lineString">线对象</param>
        /// <returns>转换后的线对象</returns>
        private LineString TransLineString(LineString lineString)
        {
            List<Coordinate> coordinates = new List<Coordinate>();
            // Empty coordinates are skipped, so the output may have fewer points than the input.
            foreach (var coordinate in lineString.Coordinates)
            {
                if (coordinate.IsEmpty()) { continue; }
                var point = this.TransCoordinate(coordinate);
                coordinates.Add(point);
            }
            // At least two converted coordinates are needed to build a line; with one or none, for
            // example when the other points were all empty, null is returned.
            if (coordinates.Count > 1)
                return new NetTopologySuite.Geometries.LineString(coordinates.ToArray());
            else
                return null;
        }

        /// <summary>
        /// 转换多点对象
        /// </summary>
        /// <param name="multiPoint">多点对象</param>
        /// <returns>转换后的多点对象</returns>
        private MultiPoint TransMultiPoint(MultiPoint multiPoint)
        {
            List<NetTopologySuite.Geometries.Point> points = new List<NetTopologySuite.Geometries.Point>();
            // Each member point is converted separately through TransPoint, keeping member order.
            foreach (NetTopologySuite.Geometries.Point point in multiPoint.Geometries)
            {
                points.Add(this.TransPoint(point));
            }
            return new NetTopologySuite.Geometries.MultiPoint(points.ToArray());
        }

        /// <summary>
        /// 转换点对象
        /// </summary>
        /// <param name="point">点对象</param>
        /// <returns>转换后的点对象</returns>
        private NetTopologySuite.Geometries.Point TransPoint(NetTopologySuite.Geometries.Point point)
        {
            // The point's single coordinate goes through the same path as every vertex of a line
            // or polygon.
            Coordinate coordinate = this.TransCoordinate(point.Coordinate);
            NetTopologySuite.Geometries.Point p = new NetTopologySuite.Geometries.Point(coordinate);
            if (point is NetTopologySuite.Geometries.Point)
            {
                // NO is copied to the new point only when it holds non-whitespace text, so a blank
                // value is not carried over.
                string no = (point as NetTopologySuite.Geometries.Point).NO;
                if (!string.IsNullOrWhiteSpace(no))
                    p.NO = no;
            }
            return p;
        }

        /// <summary>
        /// 转换坐标
        /// </summary>
        /// <param name="p">坐标</param>
        private Coordinate TransCoordinate(Coordinate p)
        {
            double x2, y2, z2;
            // Each vertex makes its own call to TransCoord, so the branch choice, swap and prefix
            // handling apply per coordinate; Z is passed as the input carries it.
            this.TransCoord(p.X, p.Y, p.Z, out x2, out y2, out z2);
            // Always a CoordinateZ, so converted geometries carry a Z ordinate whatever the
            // input's dimension.
            return new CoordinateZ(x2, y2, z2);
        }

        /// <summary>
        /// 测试专用（SM）
        /// </summary>
        public void Test()
        {
            // Picks fixed sample inputs by the kind of source system, a projected-style pair or a
            // longitude/latitude pair, and runs them through the full TransCoord path; the outputs
            // are discarded, so only an exception shows a failure.
            double x2, y2, z2;
            if (this.FromCoordinateSystem is ProjectedCoordinateSystem)
            {
                this.TransCoord(37500724.0, 3342580.0,
                    0.0,
                    out x2, out y2, out z2);
            }
            else
            {
                this.TransCoord(100.0, 50.0,
                    0.0, out x2, out y2, out z2);
            }
        }

        /// <summary>
        /// 设置XYZ值
        /// </summary>
        /// <param name="p">Des</param>
        /// <param name="x2">Des</param>
        /// <param name="y2">Des</param>
        /// <param name="z2">Des</param>
        private void SetXYZ(Point p, out double x2, out double y2, out double z2)
        {
            // Swapping happens before DealProjNO, so with IsSwitchXY true the source X value lands
            // in y2 and the zone number is looked for there.
            if (IsSwitchXY)
                x2 = p.Y;
            else
                x2 = p.X;
            if (IsSwitchXY)
                y2 = p.X;
            else
                y2 = p.Y;

            DealProjNO(ref x2, ref y2);

            // Z is copied without change on every path.
            z2 = p.Z;
        }

        /// <summary>
        /// 处理投影带号
        /// </summary>
        private void DealProjNO(ref double x2, ref double y2)
        {
            //处理投影带号：大于10时，去掉投影带号。如X=39533387.025
            if (this.ToCoordinateSystem is ProjectedCoordinateSystem
                && !(this.ToCoordinateSystem is Mercator))
            {
                // The cast cannot yield null here because the enclosing test already required a
                // ProjectedCoordinateSystem; Mercator targets are excluded and keep their values
                // as computed.
                ProjectedCoordinateSystem ToCS = this.ToCoordinateSystem as ProjectedCoordinateSystem;
                // Stripping branch, worked example: x2 = 39533387.025 gives (int)(39533387.025 /
                // 1000000) = 39, at least 10, so x2 becomes 39533387.025 % 1000000 = 533387.025; a
                // value such as 3500000.0 gives 3 and is left alone.
                if (!IsToContianProjNO)
                {
                    if (IsSwitchXY)
                    {
                        if ((int)(y2 / 1000000) >= 10)
                            y2 = y2 % 1000000;
                    }
                    else
                    {
                        if ((int)(x2 / 1000000) >= 10)
                            x2 = x2 % 1000000;
                    }
                }
                else
                {
                    // The adding branch runs only when the target has a meridian, since GetProjNO
                    // needs it together with the zone width; without one nothing is changed.
                    if (ToCS.Meridian.HasValue)
                    {
                        if (IsSwitchXY)
                        {//21383548.996 或 0
                            // The cast truncates toward zero, so any value whose magnitude is
                            // below 1000000 gives 0 and is treated as lacking a prefix; a value
                            // that already has one, like 21383548.996 giving 21, is left as is.
                            int ProjNO = (int)(y2 / 1000000);
                            if (ProjNO == 0)
                            {
                                // Worked example: with y2 = 383548.996 and GetProjNO returning 21,
                                // y2 becomes 383548.996 + 21 * 1000000 = 21383548.996.
                                int ProjNO2 = Ellipsoid.GaussProject.GetProjNO(ToCS.ZoneWide, ToCS.Meridian.Value);
                                y2 = y2 + ProjNO2 * 1000000;
                            }
                        }
                        else
                        {
                            // Same rule as the swapped branch, applied to x2 when no swap is set.
                            int ProjNO = (int)(x2 / 1000000);
                            if (ProjNO == 0)
                            {
                                int ProjNO2 = Ellipsoid.GaussProject.GetProjNO(ToCS.ZoneWide, ToCS.Meridian.Value);
                                x2 = x2 + ProjNO2 * 1000000;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转换点对象，返回目标坐标系下的点
        /// </summary>
        /// <param name="p">源坐标点</param>
        /// <returns>目标坐标点</returns>
        public Point TransCoord(Point p)
        {
            double x2, y2, z2;
            // Only X, Y and Z of the input are read; its CoordinateSystem plays no part because
            // the private path stamps FromCoordinateSystem.
            TransCoord(p.X, p.Y, p.Z, out x2, out y2, out z2);
            // A new Point carrying the target system is returned, and the caller's point is only
            // read by this overload.
            Point p2 = new Point(x2, y2, z2);
            p2.CoordinateSystem = ToCoordinateSystem;
            return p2;
        }

        /// <summary>
        /// 判断源坐标对象的中央子午线与目标坐标系的中央子午线是否不一致，相等则无处理，
        /// 不等则处理原点坐标对象，三度带到三度带的处理：实际上就是切换投影带的转换,只限同一椭球！
        /// </summary>
        private void IsCanProjectionChangingZone()
        {
            // Checks run in order and the first failing one sets false: both systems present, same
            // ellipsoid, both projected, then a non-zero zone width and a meridian on each side.
            if (this.FromCoordinateSystem == null || this.ToCoordinateSystem == null)
                this._isCanProjectionChangingZone = false;
            else if (!this.FromCoordinateSystem.EllipsoidEqual(this.ToCoordinateSystem))
            {//椭球不同
                this._isCanProjectionChangingZone = false;
            }
            else if (!(this.FromCoordinateSystem is ProjectedCoordinateSystem))
                this._isCanProjectionChangingZone = false;
            else if (!(this.ToCoordinateSystem is ProjectedCoordinateSystem))
                this._isCanProjectionChangingZone = false;
            else
            {
                ProjectedCoordinateSystem fromPC = this.FromCoordinateSystem as ProjectedCoordinateSystem;
                ProjectedCoordinateSystem toPC = this.ToCoordinateSystem as ProjectedCoordinateSystem;

                // A zero zone width or a missing meridian on either side rules the switch out,
                // since ProjectionChangingZone compares and passes these values.
                if (fromPC.ZoneWide == 0)
                    this._isCanProjectionChangingZone = false;
                else if (!fromPC.Meridian.HasValue)
                    this._isCanProjectionChangingZone = false;
                else if (toPC.ZoneWide == 0)
                    this._isCanProjectionChangingZone = false;
                else if (!toPC.Meridian.HasValue)
                    this._isCanProjectionChangingZone = false;
                else
                    this._isCanProjectionChangingZone = true;
            }
        }

        /// <summary>
        /// 切换投影带,适用同一椭球
        /// 三度带到三度带的处理：实际上就是切换投影带的转换
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point ProjectionChangingZone(Point p)
        {
            // Both casts assume projected systems with a meridian; TransCoord calls this only when
            // _isCanProjectionChangingZone is true, which guarantees that.
            ProjectedCoordinateSystem fromPC = this.FromCoordinateSystem as ProjectedCoordinateSystem;
            ProjectedCoordinateSystem toPC = this.ToCoordinateSystem as ProjectedCoordinateSystem;
            // The point is reprojected only when the zone width or the meridian differs; otherwise
            // the same instance is returned unchanged.
            if (fromPC.ZoneWide != toPC.ZoneWide
                || fromPC.Meridian.Value != toPC.Meridian.Value)
            {
                // The caller's point is stamped with the source system before its own
                // ProjectionChangingZone is called, so the input instance is modified on this
                // path.
                p.CoordinateSystem = this.FromCoordinateSystem;
                return p.ProjectionChangingZone(toPC.ZoneWide, toPC.Meridian);
            }
            else
                return p;
        }

        /// <summary>
        /// 判断两坐标系统的椭球是否相等
        /// </summary>
        /// <param name="SourceCSType">Des</param>
        /// <param name="TargetCSType">Des</param>
        /// <returns>Des1</returns>
        public static bool EllipsoidEqual(CoordinateSystemName SourceCSType, CoordinateSystemName TargetCSType)
        {
            // A None name on either side counts as equal and returns before any system is created.
            if (SourceCSType == CoordinateSystemName.None
              || TargetCSType == CoordinateSystemName.None)
                return true;

            // Both systems are created from their names alone, only for the ellipsoid comparison.
            ICoordinateSystem sourceCS = CoordinateSystemFactory.CreateCoordinateSystem(SourceCSType);
            ICoordinateSystem targetCS = CoordinateSystemFactory.CreateCoordinateSystem(TargetCSType);

            return sourceCS.EllipsoidEqual(targetCS);
        }

        /// <summary>
        /// 判断输入的坐标系统是否是地理坐标系统
        /// </summary>
        /// <param name="CS"></param>
        /// <returns></returns>
        public static bool IsGeographicCoordinateSystem(CoordinateSystemName CS)
        {
            // Delegates unchanged to the geographic system class's own check.
            return GeographicCoordinateSystem.IsGeographicCoordinateSystem(CS);
        }

        /// <summary>
        /// 判断输入的坐标系统是否是投影坐标系统
        /// </summary>
        /// <param name="CS"></param>
        /// <returns></returns>
        public static bool IsProjectedCoordinateSystem(CoordinateSystemName CS)
        {
            return ProjectedCoordinateSystem.IsProjectedCoordinateSystem(CS);
        }

        /// <summary>
        /// 判断输入的Geometry坐标对象是否有效的地理坐标（坐标值采用度而不是度分秒），
        /// true为有效
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsGeographicCoordinate(Coordinate c)
        {
            // Only X and Y are read; Z is ignored.
            return IsGeographicCoordinate(c.X, c.Y);
        }

        /// <summary>
        /// 判断输入的坐标是否有效的地理坐标（坐标值采用度而不是度分秒），
        /// true为有效
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <returns></returns>
        public static bool IsGeographicCoordinate(double lon, double lat)
        {
            // Accepts both axis orders with inclusive bounds: (120, 30) passes the first test, and
            // (30, 120) fails it because 120 exceeds 90 but passes the second, which allows the
            // swapped order.
            return lon >= -180 && lon <= 180 && lat >= -90 && lat <= 90
                || lon >= -90 && lon <= 90 && lat >= -180 && lat <= 180;
        }

        /// <summary>
        /// 判断输入的坐标是否在我国范围内的有效地理坐标（坐标值采用度而不是度分秒），
        /// true为有效，经度north longitude(北经):73度28分04秒～135度2分55多秒
        /// 纬度latitude(北纬):3度52分～53度33分
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <returns></returns>
        public static bool IsChinaGeographicCoordinate(double lon, double lat)
        {
            // A plain bounding box in decimal degrees with inclusive limits, in longitude,
            // latitude order only; unlike IsGeographicCoordinate the swapped order is not
            // accepted.
            return lon >= 73.66 && lon <= 135.05
                && lat >= 3.86 && lat <= 53.55;
        }

        /// <summary>
        /// 判断坐标是否为有效投影坐标
        /// X与Y的整数部分一个为8位数，另一个为7位数
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool IsProjectedCoordinate(double x, double y)
        {
            // The cast drops the fractional part and the digit count comes from the string form,
            // so for a negative value the minus sign counts as a character.
            int xTemp = (int)x;
            int yTemp = (int)y;
            // Worked example: x = 39533387.025 has an 8-digit integer part and y = 3342580.0 a
            // 7-digit one, so the pair passes; either value may be the 8-digit one.
            if ((xTemp.ToString().Length == 8 && yTemp.ToString().Length == 7)
                || (xTemp.ToString().Length == 7 && yTemp.ToString().Length == 8)
                )
                return true;

            return false;
        }

        /// <summary>
        /// 判断坐标是否为我国范围内的有效投影坐标
        /// X 为24带到45带
        /// 我国6度分带的带宽从73.476076到135.168222
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool IsChinaProjectedCoordinate(double x, double y)
        {
            try
            {
                //X坐标点必须是8位数或7位数
                //Y坐标点必须是7位数或8位数
                int xTemp = (int)x;
                int yTemp = (int)y;
                // Same digit test as IsProjectedCoordinate.
                if ((xTemp.ToString().Length == 8 && yTemp.ToString().Length == 7)
                    || (xTemp.ToString().Length == 7 && yTemp.ToString().Length == 8)
                    )
                {
                    //通过X去坐标点，判断投影带号是否在24带到45带之间
                    int zoneWideNumber = int.Parse(xTemp.ToString().Substring(0, 2));
                    // The zone number is the first two characters of x's integer part, whichever
                    // of x and y is the 8-digit one; e.g. x = 39533387 gives 39, inside 24 to 45,
                    // so true.
                    if (zoneWideNumber > 23 && zoneWideNumber < 46)
                        return true;
                }
            }
            catch
            {
            }
            // Any pair failing the digit or zone test, and any exception raised inside the try,
            // ends here as false.
            return false;
        }

        /// <summary>
        /// 根据坐标系统的名称，返回坐标系统的描述信息
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetCoordinateSystemTypeText(string value)
        {
            // Enum.Parse is case-sensitive and throws for a name not defined in
            // CoordinateSystemName; only a null system from the factory is turned into an empty
            // string.
            CoordinateSystemName CoordinateSystemType = (CoordinateSystemName)Enum.Parse(typeof(CoordinateSystemName), value);
            ICoordinateSystem CS = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemType);
            if (CS == null)
                return "";
            return CS.Name;
        }

        /// <summary>
        /// 判断输入的椭球参数是否匹配地理坐标系统椭球参数中的任一参数，
        /// 输入：SemiMajorAxis 椭球长半轴、InverseFlattening 椭球扁率
        /// </summary>
        /// <param name="SemiMajorAxis"></param>
        /// <param name="InverseFlattening"></param>
        /// <returns></returns>
        public static CoordinateSystemName GetGeographicCoordinateSystemType(double SemiMajorAxis, double InverseFlattening)
        {
            // None signals that no geographic system matched the given semi-major axis and inverse
            // flattening.
            ICoordinateSystem cs = GeographicCoordinateSystem.GetCoordinateSystem(SemiMajorAxis, InverseFlattening);
            if (cs == null)
                return CoordinateSystemName.None;
            return cs.CoordinateSystemName;
        }

        /// <summary>
        /// 判断输入的椭球参数是否匹配投影坐标系统椭球参数中的任一参数，
        /// 输入：SemiMajorAxis 椭球长半轴、InverseFlattening 椭球扁率
        /// </summary>
        /// <param name="SemiMajorAxis"></param>
        /// <param name="InverseFlattening"></param>
        /// <returns></returns>
        public static CoordinateSystemName GetProjectedCoordinateSystemType(double SemiMajorAxis, double InverseFlattening)
        {
            // Same lookup against the projected systems, with None for no match.
            ICoordinateSystem cs = ProjectedCoordinateSystem.GetCoordinateSystem(SemiMajorAxis, InverseFlattening);
            if (cs == null)
                return CoordinateSystemName.None;
            return cs.CoordinateSystemName;
        }

        /// <summary>
        /// 根据输入的CoordinateSystemName名称返回墨卡托投影坐标系统对象
        /// </summary>
        /// <param name="coordinateSystemType"></param>
        /// <returns></returns>
        public static ICoordinateSystem CreateMercatorCoordinateSystem(CoordinateSystemName coordinateSystemType)
        {
            // A static pass-through to the factory, usable without an instance.
            return CoordinateSystemFactory.CreateMercatorCoordinateSystem(coordinateSystemType);
        }

        /// <summary>
        /// 源坐标是否投影坐标,目标坐标是否地理坐标
        /// </summary>
        public bool IsProjToGeo
        {
            // Both systems must be set; the check uses each system's CoordinateSystemType value
            // rather than its runtime class.
            get { return this.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected &&
                this.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic; }
        }

        /// <summary>
        /// 源坐标是否地理坐标,目标坐标是否投影坐标
        /// </summary>
        public bool IsGeoToProj
        {
            // Mirror of IsProjToGeo with the two kinds exchanged.
            get { return this.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic &&
                this.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected; }
        }
    }
}
