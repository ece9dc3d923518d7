/*
 * Exports a layer collection to a single GPX file: point features become waypoints, while line and
 * polygon features become tracks. Write prepares the path, counts features and transforms
 * coordinates before opening the file, then walks every layer and feature, raising Progress and
 * dispatching on geometry type to the feature-level converters. Those converters build the GPX
 * object from the geometry through the IPoint, ILineString or IPolygon overloads, then copy
 * attributes onto it through WriteWayPointAttributes or WriteRouteAttributes. A failing feature is
 * logged and skipped so that one bad feature does not abort the file.
 */
using System;
using System.Collections.Generic;
using Gpx;
using GeoAPI.Geometries;
using System.IO;
using NetTopologySuite.Features;

namespace VeldaVia.IO
{
    /// <summary>
    /// GPX文件导出
    /// </summary>
    public class GpxWriter : MultiLayerWriter
    {
        /// <summary>
        /// 进度变化事件 
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 将要素集合写入到GPX文件中。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        /// <param name="coordTrans">坐标系转换工具类。</param>
        /// <param name="featureLayerCollection">要素集合。</param>
        /// <returns>返回图层集。FeatureLayerCollection</returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            // The base call runs first, and the path handling below depends on its result. When
            // the path names an existing directory, the file is named after the collection, so
            // collection "Roads" gives "<dir>\Roads.gpx".
            base.Write(filePath, featureLayerCollection, coordTrans);
            if (Directory.Exists(filePath))
                filePath = Path.Combine(filePath, featureLayerCollection.Name + ".gpx");

            featureLayerCollection.SavePath = filePath;
            float curCount = 0;
            float totalCount = 0;
            // The total is counted before coordinate transformation and is the denominator for
            // Progress, so progress is a fraction in feature units rather than bytes.
            totalCount = this.GetTotalCount(featureLayerCollection);
            // Coordinates are transformed once for the whole collection before writing. The
            // transformed collection is what gets written and returned.
            featureLayerCollection = this.TransCoord(featureLayerCollection, coordTrans);
            using (FileStream fileStream = File.Create(filePath))
            {
                using (var writer = new Gpx.GpxWriter(fileStream))
                {
                    foreach (var vecLayer in featureLayerCollection.FeatureLayers)
                    {
                        if (vecLayer.GeometryType == null)
                        {
                            // Layers with no geometry type are logged and skipped whole. Their
                            // SavePath is left unset.
                            this._logs.AddLog("图层" + vecLayer.LayerName + "由于未知类型，无法导出为GPX", LogLevel.ERROR);
                            continue;
                        }

                        var layerName = vecLayer.LayerName;
                        foreach (var feature in vecLayer.Features)
                        {
                            // The counter is incremented before the feature is written, so each
                            // event reports that feature as done. With a total of 4, the events
                            // are 0.25, 0.5, 0.75 and 1.0.
                            curCount++;
                            if (Progress != null)
                                Progress(filePath, new ProgressEventArgs(curCount / totalCount, 0, 0, null));
                            // Any exception from one feature, including a null Geometry, is caught
                            // below so the loop continues with the next feature.
                            try
                            {
                                // Geometry types not listed here, such as GeometryCollection, fall
                                // through without output but still advance the progress counter.
                                switch (feature.Geometry.OgcGeometryType)
                                {
                                    case GeoAPI.Geometries.OgcGeometryType.Point:
                                        writer.WriteWayPoint(this.ConvertPoint(feature));
                                        break;
                                    case GeoAPI.Geometries.OgcGeometryType.MultiPoint:
                                        // Each part of a multipoint becomes a separate waypoint.
                                        this.ConvertMultiPoint(feature).ForEach(r => writer.WriteWayPoint(r));
                                        break;
                                    case GeoAPI.Geometries.OgcGeometryType.LineString:
                                        writer.WriteTrack(this.ConvertLineString(feature));
                                        break;
                                    case GeoAPI.Geometries.OgcGeometryType.MultiLineString:
                                        // Each line in a multiline becomes its own track, and
                                        // every track carries the same attributes.
                                        this.ConvertMultiLineString(feature).ForEach(r => writer.WriteTrack(r));
                                        break;
                                    case GeoAPI.Geometries.OgcGeometryType.Polygon:
                                        // Polygons are written as tracks because GPX has no area
                                        // type.
                                        writer.WriteTrack(this.ConvertPolygon(feature));
                                        break;
                                    case GeoAPI.Geometries.OgcGeometryType.MultiPolygon:
                                        this.ConvertMultiPolygon(feature).ForEach(r => writer.WriteTrack(r));
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The feature ID goes into the log so the failed feature can be
                                // found in the source layer.
                                var fid = GetFeatureID(feature);
                                this._logs.AddLog(vecLayer.LayerName, fid, "要素导出GPX格式时失败", ex, LogLevel.ERROR);
                            }
                        }
                        // Every layer shares one file, so a layer's SavePath records its layer
                        // name rather than a file path.
                        vecLayer.SavePath = vecLayer.LayerName;
                    }
                }
            }
            // The collection returned is the coordinate-transformed one, with SavePath set on it.
            return featureLayerCollection;
        }

        /// <summary>
        /// 散点类数据转换成点实体
        /// </summary>
        /// <param name="feature">要素。</param>
        /// <returns>返回点实体。GpxWayPoint</returns>
        private GpxWayPoint ConvertPoint(IFeature feature)
        {
            // The cast returns null for non-point geometry. Write only calls this for Point, so
            // the cast matches there.
            var point = feature.Geometry as GeoAPI.Geometries.IPoint;
            if (point == null)
                return null;

            var wayPoint = this.ConvertPoint(point);
            // Attributes are applied after the geometry is converted, so WriteWayPointAttributes
            // can tell whether the geometry already supplied an elevation.
            if (feature.Attributes != null)
                this.WriteWayPointAttributes(wayPoint, feature.Attributes);

            return wayPoint;
        }

        /// <summary>
        /// 散点类数据转换成点集合
        /// </summary>
        /// <param name="feature">要素</param>
        /// <returns>点实体对象集合。List<GpxWayPoint></returns>
        private List<GpxWayPoint> ConvertMultiPoint(IFeature feature)
        {
            var multiPoint = feature.Geometry as GeoAPI.Geometries.IMultiPoint;
            if (multiPoint == null)
                return null;

            var wayPoints = new List<GpxWayPoint>();
            // Only IPoint members are converted, and each waypoint gets the feature's full
            // attribute set.
            foreach (var subGeom in multiPoint)
            {
                if (subGeom is IPoint)
                {
                    var point = subGeom as IPoint;
                    var wayPoint = this.ConvertPoint(point);
                    if (feature.Attributes != null)
                        this.WriteWayPointAttributes(wayPoint, feature.Attributes);
                    wayPoints.Add(wayPoint);
                }
            }
            return wayPoints;
        }

        /// <summary>
        /// 线类数据转换成线实体
        /// </summary>
        /// <param name="feature">要素</param>
        /// <returns>线实体</returns>
        private Gpx.GpxTrack ConvertLineString(IFeature feature)
        {
            var line = feature.Geometry as GeoAPI.Geometries.ILineString;
            if (line == null)
                return null;

            // The ILineString overload builds the track from coordinates only, and attributes are
            // layered on afterwards.
            var route = this.ConvertLineString(line);
            if (feature.Attributes != null)
                this.WriteRouteAttributes(route, feature.Attributes);

            return route;
        }

        /// <summary>
        /// 线类数据转换线集合
        /// </summary>
        /// <param name="feature">要素</param>
        /// <returns></returns>
        private List<Gpx.GpxTrack> ConvertMultiLineString(IFeature feature)
        {
            var multiLine = feature.Geometry as GeoAPI.Geometries.IMultiLineString;
            if (multiLine == null)
                return null;

            var routeList = new List<Gpx.GpxTrack>();
            foreach (var subGeom in multiLine)
            {
                if (subGeom is ILineString)
                {
                    var line = subGeom as ILineString;
                    // Each part becomes a separate one-segment track rather than one track with
                    // many segments.
                    var route = this.ConvertLineString(line);
                    if (feature.Attributes != null)
                        this.WriteRouteAttributes(route, feature.Attributes);
                    routeList.Add(route);
                }
            }
            return routeList;
        }

        /// <summary>
        /// 面类数据转换面实体
        /// </summary>
        /// <param name="feature">要素</param>
        /// <returns></returns>
        private GpxTrack ConvertPolygon(IFeature feature)
        {
            var ploygon = feature.Geometry as GeoAPI.Geometries.IPolygon;
            if (ploygon == null)
                return null;

            // The IPolygon overload flattens the polygon's coordinates into a single segment.
            var route = this.ConvertPolygon(ploygon);
            if (feature.Attributes != null)
                this.WriteRouteAttributes(route, feature.Attributes);

            return route;
        }

        /// <summary>
        /// 面类数据转换面集合
        /// </summary>
        /// <param name="feature">要素</param>
        /// <returns></returns>
        private List<GpxTrack> ConvertMultiPolygon(IFeature feature)
        {
            var multiPloygon = feature.Geometry as GeoAPI.Geometries.IMultiPolygon;
            if (multiPloygon == null)
                return null;

            var routeList = new List<GpxTrack>();
            // Each polygon in the multipolygon becomes its own track, and every track carries the
            // feature's attributes.
            foreach (var subGeom in multiPloygon)
            {
                if (subGeom is IPolygon)
                {
                    var ploygon = subGeom as IPolygon;
                    var route = this.ConvertPolygon(ploygon);
                    if (feature.Attributes != null)
                        this.WriteRouteAttributes(route, feature.Attributes);
                    routeList.Add(route);
                }
            }
            return routeList;
        }

        /// <summary>
        /// 将点转换为点实体
        /// </summary>
        /// <param name="point">点</param>
        /// <returns>点实体</returns>
        private GpxWayPoint ConvertPoint(IPoint point)
        {
            // GPX stores longitude and latitude, so X maps to longitude and Y to latitude. The
            // coordinates must already be geographic, which the transformation in Write arranges.
            var wayPoint = new GpxWayPoint()
            {
                Longitude = point.X,
                Latitude = point.Y
            };

            // Z is NaN for 2D geometry, so elevation is only set when a real Z exists. Otherwise
            // it stays empty and an attribute may supply it later.
            if (!double.IsNaN(point.Z))
                wayPoint.Elevation = point.Z;
            return wayPoint;
        }

        /// <summary>
        /// 将线转换为路径实体
        /// </summary>
        /// <param name="line">线</param>
        /// <returns>路径实体</returns>
        private GpxTrack ConvertLineString(ILineString line)
        {
            // One segment holds every vertex in order. A line with 3 coordinates gives a track of
            // 1 segment with 3 track points.
            var segment = new GpxTrackSegment();
            foreach (var coordinate in line.Coordinates)
            {
                var trackPoint = new GpxTrackPoint()
                {
                    Longitude = coordinate.X,
                    Latitude = coordinate.Y
                };

                // The same NaN rule as for waypoints applies, so 2D lines produce track points
                // without elevation.
                if (!double.IsNaN(coordinate.Z))
                    trackPoint.Elevation = coordinate.Z;
                segment.TrackPoints.Add(trackPoint);
            }
            GpxTrack track = new GpxTrack();
            track.Segments.Add(segment);
            return track;
        }

        /// <summary>
        /// 将面转换为路径实体
        /// </summary>
        /// <param name="polygon">面</param>
        /// <returns>路径实体</returns>
        private GpxTrack ConvertPolygon(IPolygon polygon)
        {
            var segment = new GpxTrackSegment();
            // Polygon.Coordinates lists the shell followed by any holes. A 5-coordinate shell with
            // one 5-coordinate hole therefore yields 10 track points in one segment.
            foreach (var coordinate in polygon.Coordinates)
            {
                var trackPoint = new GpxTrackPoint()
                {
                    Longitude = coordinate.X,
                    Latitude = coordinate.Y
                };

                if (!double.IsNaN(coordinate.Z))
                    trackPoint.Elevation = coordinate.Z;
                segment.TrackPoints.Add(trackPoint);
            }
            GpxTrack track = new GpxTrack();
            track.Segments.Add(segment);
            return track;
        }

        /// <summary>
        /// 写点实体的属性
        /// </summary>
        /// <param name="wayPoint">点实体</param>
        /// <param name="attributes">属性表</param>
        private void WriteWayPointAttributes(GpxWayPoint wayPoint, IAttributesTable attributes)
        {
            // The geometry's Z takes precedence, and the attribute is consulted only when Z was
            // NaN.
            if (!wayPoint.Elevation.HasValue)
            {
                // The configured field name is tried first, falling back to "Elevation" when the
                // table lacks it.
                var elevationKey = Settings.Default.ElevationFieldName;
                if (!attributes.Exists(elevationKey))
                    elevationKey = "Elevation";

                if (attributes.Exists(elevationKey) && attributes[elevationKey] != null)
                {
                    string str = attributes[elevationKey].ToString();
                    double d;
                    // Values that do not parse as a double, such as "n/a", are ignored and leave
                    // elevation empty.
                    if (double.TryParse(str, out d))
                        wayPoint.Elevation = d;
                }
            }

            // The name comes from the configured text field, or "Name" if that field is absent.
            // Null values leave the name unset.
            var textStringKey = Settings.Default.TextStringFieldName;
            if (!attributes.Exists(textStringKey))
                textStringKey = "Name";

            if (attributes.Exists(textStringKey) && attributes[textStringKey] != null)
            {
                wayPoint.Name = attributes[textStringKey].ToString();
            }

            if (attributes.Exists("Comment") && attributes["Comment"] != null)
            {
                var comment = attributes["Comment"].ToString();
                wayPoint.Comment = comment;
            }

            // This check runs after "Comment", so when both spellings exist the lowercase field's
            // value is the one kept.
            if (attributes.Exists("comment") && attributes["comment"] != null)
            {
                var comment = attributes["comment"].ToString();
                wayPoint.Comment = comment;
            }

            if (attributes.Exists("Description") && attributes["Description"] != null)
            {
                var description = attributes["Description"].ToString();
                wayPoint.Description = description;
            }

            // The same override order applies here: "description" replaces any value taken from
            // "Description".
            if (attributes.Exists("description") && attributes["description"] != null)
            {
                var description = attributes["description"].ToString();
                wayPoint.Description = description;
            }

            if (attributes.Exists("Time") && attributes["Time"] != null)
            {
                var str = attributes["Time"].ToString();
                DateTime dt;
                // Parsing uses the current culture, and text that does not parse leaves Time unset
                // rather than throwing.
                if (DateTime.TryParse(str, out dt))
                    wayPoint.Time = dt;
            }
        }

        /// <summary>
        /// 写线实体的属性
        /// </summary>
        /// <param name="route">线实体</param>
        /// <param name="attributes">属性表</param>
        private void WriteRouteAttributes(GpxTrack route, IAttributesTable attributes)
        {
            // Tracks take only a name, a comment and a description, so there is no elevation or
            // time handling here.
            string name = null;
            // The configured field is tried first with a fallback to "Name", the same rule as for
            // waypoints.
            var textStringKey = Settings.Default.TextStringFieldName;
            if (!attributes.Exists(textStringKey))
                textStringKey = "Name";

            if (attributes.Exists(textStringKey) && attributes[textStringKey] != null)
            {
                name = attributes[textStringKey].ToString();
                route.Name = name;
            }

            if (attributes.Exists("Comment") && attributes["Comment"] != null)
            {
                var comment = attributes["Comment"].ToString();
                route.Comment = comment;
            }

            // When both spellings exist, the lowercase "comment" value overwrites the one just
            // set.
            if (attributes.Exists("comment") && attributes["comment"] != null)
            {
                var comment = attributes["comment"].ToString();
                route.Comment = comment;
            }

            if (attributes.Exists("Description") && attributes["Description"] != null)
            {
                var description = attributes["Description"].ToString();
                route.Description = description;
            }

            // When both spellings exist, the lowercase "description" value wins, as in the
            // waypoint method.
            if (attributes.Exists("description") && attributes["description"] != null)
            {
                var description = attributes["description"].ToString();
                route.Description = description;
            }
        }
    }
}
