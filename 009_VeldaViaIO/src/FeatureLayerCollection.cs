/*
 * Holds a named set of feature layers and data tables, reports on their features, and merges,
 * reprojects and exports them. Other collections can be appended with AddRange. TransCoord can
 * then swap in converted copies of every layer, and one of the Export methods builds a format
 * model and passes this whole collection to its Write. Every export subscribes Model_WriteProgress
 * to the model, so the model's progress reaches callers through ExportProgress. The private
 * Transform overloads form a chain: multi-geometries call the single-geometry versions, which call
 * the per-coordinate version, which calls coordTrans.TransCoord. Geometries whose conversion
 * yields null are dropped.
 */
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;

namespace VeldaVia.IO
{
    /// <summary>
    /// 存储一组要素 及对应的数据表信息
    /// </summary>
    public class FeatureLayerCollection
    {
        #region 属性 set/get
        /// <summary>
        /// Starts empty so that AddRange treats this collection as unnamed and takes the merged
        /// collection's name.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Both lists start empty rather than null, so AddRange appends into them and FeatureCount
        /// and HasFeature simply find nothing.
        /// </summary>
        public FeatureLayerCollection()
        {
            this.name = string.Empty;

            this.FeatureLayers = new List<FeatureLayer> { };
            this.DataTables = new List<DataTable> { };
        }

        /// <summary>
        /// A null or blank name is accepted here; AddRange later counts it as blank and replaces
        /// it.
        /// </summary>
        public FeatureLayerCollection(string name)
        {
            this.name = string.Empty;
            this.name = name;

            this.FeatureLayers = new List<FeatureLayer> { };
            this.DataTables = new List<DataTable> { };
        }

        /// <summary>
        /// 集合要素的集合名
        /// </summary>
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// 在导出时 导出到的路径
        /// </summary>
        /// <value>The Export File Path.</value>
        public string SavePath { get; set; }

        /// <summary>
        /// 存储的要素列表
        /// </summary>
        public int FeatureCount
        {
            // Adds up Features.Length over the non-null layers and gives 0 when the list itself is
            // null. For example, layers of 3 and 5 features plus one null layer give 8.
            get
            {
                if (this.FeatureLayers == null) return 0;
                else
                {
                    int count = 0;
                    foreach (var layer in this.FeatureLayers)
                    {
                        if (layer == null) continue;

                        count += layer.Features.Length;
                    }
                    return count;
                }
            }
        }

        /// <summary>
        /// 图层列表
        /// </summary>
        public List<FeatureLayer> FeatureLayers { get; set; }

        /// <summary>
        /// 存储的数据表列表
        /// </summary>
        public List<DataTable> DataTables { get; set; }
        #endregion

        /// <summary>
        /// 判断 FeatureLayers 是否含有有效要素
        /// </summary>
        public bool HasFeature
        {
            // Stops at the first non-null layer whose own HasFeature is true, so the remaining
            // layers are not visited.
            get
            {
                if (FeatureLayers == null) return false;
                else
                {
                    bool hasFeature = false;
                    foreach (var layer in FeatureLayers)
                    {
                        if (layer == null) continue;

                        if (layer.HasFeature) { hasFeature = true; break; }
                    }
                    return hasFeature;
                }
            }
        }

        /// <summary>
        /// 获取 第一个 坐标点
        /// </summary>
        public NetTopologySuite.Geometries.Coordinate FirstCoord
        {
            // Walks layers in list order and their features in order, and returns the first vertex
            // of the first non-empty Point, MultiPoint, LineString, MultiLineString, Polygon or
            // MultiPolygon geometry. For multi-geometries only the first member is examined; if it
            // gives nothing, the search moves on to the next feature.
            get
            {
                foreach (FeatureLayer layer in FeatureLayers)
                {
                    if (layer.Features == null) continue;

                    foreach (var feature in layer.Features)
                    {
                        if (feature == null) continue;

                        if (feature.Geometry != null && !feature.Geometry.IsEmpty)
                        {
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case NetTopologySuite.Geometries.OgcGeometryType.Point:
                                    return (feature.Geometry as NetTopologySuite.Geometries.Point).Coordinate;
                                // Only Geometries[0] is tried; if it is not a Point, the later
                                // members of the same MultiPoint are not checked.
                                case NetTopologySuite.Geometries.OgcGeometryType.MultiPoint:
                                    var multiPoints = feature.Geometry as NetTopologySuite.Geometries.MultiPoint;
                                    if (multiPoints.Geometries.Length > 0)
                                    {
                                        var point = multiPoints.Geometries[0] as NetTopologySuite.Geometries.Point;
                                        if (point != null) return point.Coordinate;
                                    }
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.LineString:
                                    var lineString = feature.Geometry as NetTopologySuite.Geometries.LineString;
                                    if (lineString.Coordinates.Length > 0) return lineString.Coordinates[0];
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.MultiLineString:
                                    var multiLineString = feature.Geometry as NetTopologySuite.Geometries.MultiLineString;
                                    if (multiLineString != null && multiLineString.Geometries != null && multiLineString.Geometries.Length > 0)
                                    {
                                        var subLineString = multiLineString.Geometries[0] as NetTopologySuite.Geometries.LineString;
                                        if (subLineString != null)
                                        {
                                            if (subLineString.Coordinates.Length > 0) return subLineString.Coordinates[0];
                                        }
                                    }
                                    break;
                                // Takes the first vertex of the outer shell; holes are never
                                // consulted.
                                case NetTopologySuite.Geometries.OgcGeometryType.Polygon:
                                    var polygon = feature.Geometry as NetTopologySuite.Geometries.Polygon;
                                    if (polygon != null && polygon.Shell != null)
                                    {
                                        if (polygon.Shell.Coordinates.Length > 0) return polygon.Shell.Coordinates[0];
                                    }
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.MultiPolygon:
                                    var multiPolygon = feature.Geometry as NetTopologySuite.Geometries.MultiPolygon;
                                    if (multiPolygon != null && multiPolygon.Geometries != null && multiPolygon.Geometries.Length > 0)
                                    {
                                        var subPolygon = multiPolygon.Geometries[0] as NetTopologySuite.Geometries.Polygon;
                                        if (subPolygon != null && subPolygon.Shell != null)
                                        {
                                            if (subPolygon.Shell.Coordinates.Length > 0) return subPolygon.Shell.Coordinates[0];
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                // Reached when no feature gives a coordinate, for example when every geometry is
                // null, empty or of another type such as a GeometryCollection.
                return null;
            }
        }

        /// <summary>
        /// 添加 集合中的所有要素
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(FeatureLayerCollection collection)
        {
            // A null argument is ignored. The name is taken over only while this collection's name
            // is blank. Layers and tables are appended by reference, so both collections then
            // share the same FeatureLayer and DataTable objects. Nothing checks for duplicates, so
            // merging the same collection twice adds its layers twice.
            if (collection != null)
            {
                //添加 名称
                if (string.IsNullOrWhiteSpace(name)) name = collection.Name;

                //添加 图层要素
                if (this.FeatureLayers != null)
                {
                    // If either side's list has been set to null through the property, nothing is
                    // appended for that list.
                    if (collection.FeatureLayers != null) this.FeatureLayers.AddRange(collection.FeatureLayers);
                }

                //添加 数据表
                if (this.DataTables != null)
                {
                    if (collection.DataTables != null) this.DataTables.AddRange(collection.DataTables);
                }
            }
        }

        /// <summary>
        /// 到处文件的 进度条
        /// </summary>
        /// <value>The Export Progress.</value>
        public event ProgressEventHandler ExportProgress;

        /// <summary>
        /// 执行导出 空间文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="extension"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public bool ExportFile(string filePath, string extension = null, Coord.CoordTrans coordTrans = null)
        {
            // FileInfo.Extension keeps the leading dot, so "roads.shp" gives ".shp". That matches
            // the dotted forms compared below.
            if (string.IsNullOrWhiteSpace(extension)) extension = new FileInfo(filePath).Extension;

            // The model is looked up by extension first. The two Excel cases then replace whatever
            // the lookup returned with the WKT-based Excel models, and they match regardless of
            // case, so ".XLSX" counts too.
            var model = Format.FileFormatModel.GetFormat(extension);

            if (extension.Equals(".xls", StringComparison.OrdinalIgnoreCase))
                model = new Format.Excel2003WKTFormatModel();
            else if (extension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                model = new Format.Excel2007WKTFormatModel();

            // Each call builds a new model and subscribes to it, so progress from this export is
            // forwarded through ExportProgress.
            model.WriteProgress += Model_WriteProgress;

            // The model receives the whole collection, layers and data tables, plus the optional
            // transform, and its boolean result is returned unchanged.
            return model.Write(filePath, this, coordTrans);
        } 

        /// <summary>
        /// 执行导出 数据库
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public bool ExportDatabase(DatabaseType dbType, string connStr, Coord.CoordTrans coordTrans = null)
        {
            // The enum member's name is used as the lookup key, through the same GetFormat used
            // for file extensions.
            var model = Format.FileFormatModel.GetFormat(dbType.ToString());

            model.WriteProgress += Model_WriteProgress;

            return model.Write(connStr, this, coordTrans);
        }

        /// <summary>  
        /// 执行导出 数据库
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public bool ExportPostDatabase(string connStr, string schemaName, Coord.CoordTrans coordTrans = null)
        {
            // The PostgreSQL model is built directly with the schema name rather than found
            // through GetFormat.
            var models = new Format.PostgreSqlFormatModel(schemaName);

            models.WriteProgress += Model_WriteProgress;

            return models.Write(connStr, this, coordTrans);
        }

        /// <summary>
        /// Passes on the original sender and arguments from whichever model raised progress; when
        /// nothing is subscribed, the event is dropped.
        /// </summary>
        private void Model_WriteProgress(object sender, ProgressEventArgs e)
        {
            if (ExportProgress != null) ExportProgress(sender, e);
        }

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public FeatureLayerCollection TransCoord(Coord.CoordTrans coordTrans)
        {
            // Without a transform or a layer list, the collection is returned untouched, so
            // callers can chain on the result either way.
            if (this == null || coordTrans == null || FeatureLayers == null) return this;

            // Each layer is rebuilt with the same name and fields. Features with a null or empty
            // geometry, an unlisted geometry type, or a conversion that returns null are left out,
            // so FeatureCount can shrink.
            var items = new List<FeatureLayer>();
            foreach (var layer in FeatureLayers)
            {
                FeatureLayer featurelayer = new FeatureLayer(layer.LayerName);
                // Fields are copied one at a time through AddField before any feature is added.
                if (layer.Fields != null) layer.Fields.ToList().ForEach(f => featurelayer.AddField(f));

                if (layer.Features != null)
                {
                    foreach (var feature in layer.Features)
                    {
                        if (feature == null) continue;

                        NetTopologySuite.Geometries.Geometry geometry = null;

                        if (feature.Geometry != null && !feature.Geometry.IsEmpty)
                        {
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case NetTopologySuite.Geometries.OgcGeometryType.Point:
                                    geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.Point, coordTrans);
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.MultiPoint:
                                    geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.MultiPoint, coordTrans);
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.LineString:
                                    geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.LineString, coordTrans);
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.MultiLineString:
                                    geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.MultiLineString, coordTrans);
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.Polygon:
                                    geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.Polygon, coordTrans);
                                    break;
                                case NetTopologySuite.Geometries.OgcGeometryType.MultiPolygon:
                                    geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.MultiPolygon, coordTrans);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // The rebuilt feature receives the original Attributes object itself, so
                        // attribute edits on either feature show on both.
                        if (geometry != null) featurelayer.AddFeature(new Feature(geometry, feature.Attributes));
                    }
                }

                items.Add(featurelayer);
            }

            // The list is swapped only after every layer is rebuilt. Other collections that took
            // these layers through AddRange keep the old, unconverted layer objects.
            FeatureLayers = items;

            return this;
        }

        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public void TransFeatureSet(DotSpatial.Data.FeatureSet featureSet,Coord.CoordTrans coordTrans)
        {
            // Converts a DotSpatial feature set in place rather than building copies. Each
            // converted feature keeps its previous geometry in ExtAtt. Features whose conversion
            // gives null are gathered and removed only after the loop, because removing from
            // Features while enumerating it would break the foreach.
            if (featureSet == null) return;
            var removeItems = new List<DotSpatial.Data.IFeature>();
            foreach (var feature in featureSet.Features)
            {
                if (feature == null) continue;

                NetTopologySuite.Geometries.Geometry geometry = null;

                if (feature.Geometry != null && !feature.Geometry.IsEmpty)
                {
                    switch (feature.Geometry.OgcGeometryType)
                    {
                        case NetTopologySuite.Geometries.OgcGeometryType.Point:
                            geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.Point, coordTrans);
                            break;
                        case NetTopologySuite.Geometries.OgcGeometryType.MultiPoint:
                            geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.MultiPoint, coordTrans);
                            break;
                        case NetTopologySuite.Geometries.OgcGeometryType.LineString:
                            geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.LineString, coordTrans);
                            break;
                        case NetTopologySuite.Geometries.OgcGeometryType.MultiLineString:
                            geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.MultiLineString, coordTrans);
                            break;
                        case NetTopologySuite.Geometries.OgcGeometryType.Polygon:
                            geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.Polygon, coordTrans);
                            break;
                        case NetTopologySuite.Geometries.OgcGeometryType.MultiPolygon:
                            geometry = Transform(feature.Geometry as NetTopologySuite.Geometries.MultiPolygon, coordTrans);
                            break;
                        default:
                            break;
                    }
                }

                if (geometry != null)
                {
                    //添加转换后的新图形
                    feature.ExtAtt = feature.Geometry;
                    feature.Geometry = geometry;
                }
                else removeItems.Add(feature);
            }
            // Removal happens here, once enumeration has finished.
            removeItems.ForEach(f => featureSet.Features.Remove(f));
        }

        /// <summary>
        /// If every member polygon fails, an empty MultiPolygon is still returned rather than null,
        /// so TransCoord keeps the feature with an empty geometry.
        /// </summary>
        private NetTopologySuite.Geometries.MultiPolygon Transform(NetTopologySuite.Geometries.MultiPolygon geometry, Coord.CoordTrans coordTrans)
        {
            var geometries = new List<NetTopologySuite.Geometries.Polygon>();

            foreach (NetTopologySuite.Geometries.Polygon polygon in geometry.Geometries)
            {
                var target = Transform(polygon, coordTrans);
                if (target != null) geometries.Add(target);
            }

            // The new multi geometry holds one converted member per original whose conversion
            // succeeded; members that failed are left out.
            return new NetTopologySuite.Geometries.MultiPolygon(geometries.ToArray());
        }

        /// <summary>
        /// Converts the shell and each hole, skipping empty coordinates. The shell must still form
        /// a ring afterwards, or the whole polygon becomes null; a hole that fails the same test is
        /// dropped and the polygon is kept.
        /// </summary>
        private NetTopologySuite.Geometries.Polygon Transform(NetTopologySuite.Geometries.Polygon geometry, Coord.CoordTrans coordTrans)
        {
            var coords = new List<NetTopologySuite.Geometries.Coordinate>();

            #region 外环处理
            foreach (var coord in geometry.Shell.Coordinates)
            {
                if (coord.IsEmpty()) continue;
                var targetCoord = Transform(coord, coordTrans);
                coords.Add(targetCoord);
            }

            var targetCoords = coords.ToArray();

            // NTS IsRing requires at least four points with the first equal to the last. For
            // example, a four-vertex shell with one empty coordinate leaves three points, so the
            // method returns null.
            if (!NetTopologySuite.Geometries.CoordinateArrays.IsRing(targetCoords)) return null;

            var Shell = new NetTopologySuite.Geometries.LinearRing(targetCoords);
            #endregion

            #region 内环

            // Holes are collected separately so that a failed hole does not invalidate the shell.
            var holes = new List<NetTopologySuite.Geometries.LinearRing>();

            foreach (var hole in geometry.Holes)
            {
                coords = new List<NetTopologySuite.Geometries.Coordinate>();

                foreach (var coord in hole.Coordinates)
                {
                    if (coord.IsEmpty()) continue;

                    var targetCoord = Transform(coord, coordTrans);
                    coords.Add(targetCoord);
                }

                targetCoords = coords.ToArray();

                // The ring test is applied to each hole's converted coordinates, with the same
                // four-point, closed rule as the shell.
                if (NetTopologySuite.Geometries.CoordinateArrays.IsRing(targetCoords)) holes.Add(new NetTopologySuite.Geometries.LinearRing(targetCoords));
            }

            #endregion

            // The polygon is created from the converted shell and whichever holes survived.
            return new NetTopologySuite.Geometries.Polygon(Shell, holes.ToArray());
        }

        /// <summary>
        /// Member lines that come back null are dropped. An all-failed input gives an empty
        /// MultiLineString rather than null.
        /// </summary>
        private NetTopologySuite.Geometries.MultiLineString Transform(NetTopologySuite.Geometries.MultiLineString geometry, Coord.CoordTrans coordTrans)
        {
            var geometries = new List<NetTopologySuite.Geometries.LineString>();

            foreach (NetTopologySuite.Geometries.LineString lineString in geometry.Geometries)
            {
                var target = Transform(lineString, coordTrans);
                if (target != null) geometries.Add(target);
            }

            return new NetTopologySuite.Geometries.MultiLineString(geometries.ToArray());
        }

        /// <summary>
        /// Empty coordinates are skipped, and at least two converted points must remain. For
        /// example, three vertices of which two are empty leave one, and null is returned.
        /// </summary>
        private NetTopologySuite.Geometries.LineString Transform(NetTopologySuite.Geometries.LineString geometry, Coord.CoordTrans coordTrans)
        {
            var coords = new List<NetTopologySuite.Geometries.Coordinate>();

            foreach (var coord in geometry.Coordinates)
            {
                if (coord.IsEmpty()) continue;

                var targetCoord = Transform(coord, coordTrans);

                coords.Add(targetCoord);
            }

            if (coords.Count > 1) return new NetTopologySuite.Geometries.LineString(coords.ToArray());
            else return null;
        }

        /// <summary>
        /// Point conversion has no null result, so every member is kept and the count matches the
        /// input.
        /// </summary>
        private NetTopologySuite.Geometries.MultiPoint Transform(NetTopologySuite.Geometries.MultiPoint geometry, Coord.CoordTrans coordTrans)
        {
            var geometries = new List<NetTopologySuite.Geometries.Point>();

            foreach (NetTopologySuite.Geometries.Point point in geometry.Geometries)
            {
                geometries.Add(Transform(point, coordTrans));
            }

            return new NetTopologySuite.Geometries.MultiPoint(geometries.ToArray());
        }

        /// <summary>
        /// Builds a new point from the converted coordinate and carries over the NO value when it
        /// is not blank.
        /// </summary>
        private NetTopologySuite.Geometries.Point Transform(NetTopologySuite.Geometries.Point geometry, Coord.CoordTrans coordTrans)
        {
            var coord = Transform(geometry.Coordinate,coordTrans);

            var point = new NetTopologySuite.Geometries.Point(coord);

            if (geometry is NetTopologySuite.Geometries.Point)
            {
                var no = (geometry as NetTopologySuite.Geometries.Point).NO;
                if (!string.IsNullOrWhiteSpace(no)) point.NO = no;
            }

            return point;
        }

        /// <summary>
        /// The X, Y and Z of the input are handed to TransCoord. For a plain 2D NTS Coordinate, Z
        /// reads as NaN, and that is the value TransCoord receives.
        /// </summary>
        private NetTopologySuite.Geometries.Coordinate Transform(NetTopologySuite.Geometries.Coordinate coord, Coord.CoordTrans coordTrans)
        {
            // The transform writes its results into these through out, and the zero start values
            // are replaced by that call.
            double x = 0, y = 0, z = 0;
            coordTrans.TransCoord(coord.X, coord.Y, coord.Z, out x, out y, out z);
            // The result is always a CoordinateZ, so every converted geometry carries a Z ordinate
            // even when its input did not.
            return new NetTopologySuite.Geometries.CoordinateZ(x, y, z);
        }
    }
}
