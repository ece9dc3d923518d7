/*
 * Writes all feature layers of a collection into a single GPX file: points and multipoints become
 * waypoints, while lines, multilines, polygons and multipolygons become tracks. Write resolves the
 * file path and counts features for progress before the coordinate transform. It then streams
 * every feature through one Gpx.GpxWriter on one file stream, reporting progress per feature. The
 * converter methods turn a feature's geometry into GPX objects and hand its attributes to the
 * AddAttributes overloads, which fill elevation, name, comment, description and time. A feature
 * that throws is logged and skipped, and the rest of the file is still written.
 */
using System;
using System.Collections.Generic;
using NetTopologySuite.IO;
using System.IO;
using NetTopologySuite.Features;
using Gpx;
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using Point = NetTopologySuite.Geometries.Point;

namespace VeldaVia.IO
{
    public class GpxWriter : MultiLayerWriter
    {
        /// <summary>
        /// Backing delegate for Progress; it is null until a handler is added and again after the
        /// last one is removed, hence the null check before each report.
        /// </summary>
        private event ProgressEventHandler ProgressHandler;

        /// <summary>
        /// 进度事件
        /// </summary>
        public override event ProgressEventHandler Progress
        {
            add
            {
                ProgressHandler = (ProgressEventHandler)Delegate.Combine(ProgressHandler, value);
            }
            remove
            {
                ProgressHandler = (ProgressEventHandler)Delegate.Remove(ProgressHandler, value);
            }
        }

        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            // For an existing directory the file is named after the collection: "out" with Name
            // "trip" gives "out/trip.gpx". Any other path is used as the file name itself.
            if (Directory.Exists(filePath))
            {
                filePath = Path.Combine(filePath, featureLayerCollection.Name + ".gpx");
            }
            featureLayerCollection.SavePath = filePath;

            float doneCount = 0;
            float totalCount = 0;

            // Features are counted before TransCoord runs, so the total comes from the collection
            // as passed in.
            totalCount = GetTotalCount(featureLayerCollection);

            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            // File.Create replaces any existing file. Both the stream and the GPX writer are
            // disposed when the loop ends or an exception escapes it.
            using (var s = File.Create(filePath))
            using (var writer = new Gpx.GpxWriter(s))
            {
                foreach (var feaLayer in featureLayerCollection.FeatureLayers)
                {
                    if (!feaLayer.GeometryType.HasValue)
                    {
                        _logs.AddLog("FeatureLayer[" + feaLayer.LayerName + "] 的 GeometryType 为空，无法处理！", LogLevel.Error);
                        continue;
                    }

                    string className = feaLayer.LayerName;
                    foreach (var feature in feaLayer.Features)
                    {
                        // The counter rises before the report, so with 4 features the events carry
                        // 0.25, 0.5, 0.75 and 1.
                        doneCount++;

                        if (ProgressHandler != null)
                            ProgressHandler(filePath, new ProgressEventArgs(doneCount / totalCount, 0, 0));

                        try
                        {
                            // Geometry types other than the six listed match no case and write
                            // nothing, without a log entry.
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case OgcGeometryType.Point:
                                    writer.WriteWayPoint(GeometryToWayPoint(feature));
                                    break;
                                case OgcGeometryType.MultiPoint:
                                    GeometryToWayPoints(feature).ForEach(wayPoint => writer.WriteWayPoint(wayPoint));
                                    break;
                                case OgcGeometryType.LineString:
                                    writer.WriteTrack(GeometryToTrack(feature));
                                    break;
                                case OgcGeometryType.MultiLineString:
                                    GeometryToTracks(feature).ForEach(route => writer.WriteTrack(route));
                                    break;
                                case OgcGeometryType.Polygon:
                                    writer.WriteTrack(GeometryToTrackForPolygon(feature));
                                    break;
                                case OgcGeometryType.MultiPolygon:
                                    GeometryToTracksForPolygon(feature).ForEach(route => writer.WriteTrack(route));
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure for a single feature, including a null Geometry, is
                            // logged with the layer name and feature ID, and the loop continues
                            // with the next feature.
                            string featureID = GetFeatureID(feature);

                            _logs.AddLog(feaLayer.LayerName, featureID, "要素输出失败！", ex, LogLevel.Error);
                        }
                    }

                    // All layers share one file, so each layer's SavePath records its layer name
                    // rather than a file path.
                    feaLayer.SavePath = feaLayer.LayerName;
                }
            }

            return featureLayerCollection;
        }

        #region gpx

        /// <summary>
        /// Returns null when the geometry is not a Point; Write only calls it for Point features,
        /// after the switch has matched the type.
        /// </summary>
        private GpxWayPoint GeometryToWayPoint(IFeature polyline)
        {
            var geom = polyline.Geometry as Point;
            if (geom == null)
            {
                return null;
            }
            var wayPoint = GeometryToWayPoint(geom);

            if (polyline.Attributes != null)
            {
                AddAttributes(wayPoint, polyline.Attributes);
            }

            return wayPoint;
        }

        private List<GpxWayPoint> GeometryToWayPoints(IFeature polyline)
        {
            var geom = polyline.Geometry as MultiPoint;
            if (geom == null)
            {
                return null;
            }
            var wayPoints = new List<GpxWayPoint>();
            // Each member point becomes its own waypoint, and every one of them receives the same
            // feature attributes.
            foreach (var line in geom)
            {
                if (line is Point)
                {
                    var pt = line as Point;
                    var wayPoint = GeometryToWayPoint(pt);

                    if (polyline.Attributes != null)
                    {
                        AddAttributes(wayPoint, polyline.Attributes);
                    }

                    wayPoints.Add(wayPoint);
                }
            }

            return wayPoints;
        }

        private GpxTrack GeometryToTrack(IFeature polyline)
        {
            var geom = polyline.Geometry as LineString;
            if (geom == null)
            {
                return null;
            }
            // The track is built from the coordinates first, then named and described from the
            // feature attributes.
            var track = GeometryToTrack(geom);

            if (polyline.Attributes != null)
                AddAttributes(track, polyline.Attributes);

            return track;
        }

        private List<GpxTrack> GeometryToTracks(IFeature polyline)
        {
            var geom = polyline.Geometry as MultiLineString;
            if (geom == null)
            {
                return null;
            }
            var tracks = new List<GpxTrack>();
            // Every part of the multiline becomes a separate track, each carrying the same name,
            // comment and description.
            foreach (var line in geom)
            {
                if (line is LineString)
                {
                    var lstr = line as LineString;
                    var track = GeometryToTrack(lstr);

                    if (polyline.Attributes != null)
                        AddAttributes(track, polyline.Attributes);

                    tracks.Add(track);
                }
            }

            return tracks;
        }

        private GpxTrack GeometryToTrackForPolygon(IFeature polyline)
        {
            var geom = polyline.Geometry as Polygon;
            if (geom == null)
            {
                return null;
            }
            var track = PolygonToTrack(geom);

            if (polyline.Attributes != null)
                AddAttributes(track, polyline.Attributes);

            return track;
        }

        private List<GpxTrack> GeometryToTracksForPolygon(IFeature polyline)
        {
            var geom = polyline.Geometry as MultiPolygon;
            if (geom == null)
            {
                return null;
            }
            var tracks = new List<GpxTrack>();
            // Each polygon part becomes its own track, built the same way as a single polygon and
            // given the same attributes.
            foreach (var line in geom)
            {
                if (line is Polygon)
                {
                    var poly = line as Polygon;
                    var track = PolygonToTrack(poly);

                    if (polyline.Attributes != null)
                        AddAttributes(track, polyline.Attributes);

                    tracks.Add(track);
                }
            }

            return tracks;
        }

        private GpxWayPoint GeometryToWayPoint(Point pt)
        {
            var wayPoint = new GpxWayPoint() { Longitude = pt.X, Latitude = pt.Y };
            // Point.Z is NaN when the geometry has no Z value, so elevation stays unset for 2D
            // points and can later be filled from attributes.
            if (!double.IsNaN(pt.Z))
            {
                wayPoint.Elevation = pt.Z;
            }

            return wayPoint;
        }

        private GpxTrack GeometryToTrack(LineString polyline)
        {

            // All coordinates go into one segment in order, with X as longitude and Y as latitude;
            // a coordinate without Z yields a track point without elevation.
            var ts = new GpxTrackSegment();
            foreach (var coord in polyline.Coordinates)
            {
                var pt = new GpxTrackPoint() { Longitude = coord.X, Latitude = coord.Y };
                if (!double.IsNaN(coord.Z))
                    pt.Elevation = coord.Z;
                ts.TrackPoints.Add(pt);
            }

            var route = new GpxTrack();
            route.Segments.Add(ts);

            return route;
        }

        private GpxTrack PolygonToTrack(Polygon polyline)
        {

            var ts = new GpxTrackSegment();
            // Polygon.Coordinates lists the exterior ring followed by any interior rings, so all
            // rings end up joined in one segment, each ring's closing point repeated as in the
            // source.
            foreach (var coord in polyline.Coordinates)
            {
                var pt = new GpxTrackPoint() { Longitude = coord.X, Latitude = coord.Y };
                if (!double.IsNaN(coord.Z))
                    pt.Elevation = coord.Z;
                ts.TrackPoints.Add(pt);
            }

            var route = new GpxTrack();
            route.Segments.Add(ts);

            return route;
        }

        private void AddAttributes(GpxWayPoint wayPoint, IAttributesTable attributes)
        {
            // Attribute elevation is used only when the geometry gave none. The configured
            // ElevationFieldName is tried first, then "ELEVATION". A value that double.TryParse
            // rejects, such as "n/a", leaves Elevation unset.
            if (!wayPoint.Elevation.HasValue)
            {
                string fieldName = Settings.Default.ElevationFieldName;
                if (!attributes.Exists(fieldName))
                    fieldName = "ELEVATION";

                if (attributes.Exists(fieldName))
                {
                    if (attributes[fieldName] != null)
                    {
                        string temp = attributes[fieldName].ToString();
                        double value;
                        if (double.TryParse(temp, out value))
                            wayPoint.Elevation = value;
                    }
                }
            }


            // The waypoint name comes from the configured TextStringFieldName, falling back to
            // "TEXTSTRING" when that field is missing.
            string idFieldName = Settings.Default.TextStringFieldName;
            if (!attributes.Exists(idFieldName))
                idFieldName = "TEXTSTRING";

            if (attributes.Exists(idFieldName))
            {
                if (attributes[idFieldName] != null)
                {
                    string temp = attributes[idFieldName].ToString();

                    wayPoint.Name = temp;
                }
            }

            if (attributes.Exists("LAYER") && attributes["LAYER"] != null)
            {
                string temp = attributes["LAYER"].ToString();
                wayPoint.Comment = temp;
            }

            // Lowercase keys are checked after uppercase ones, so a table holding both "LAYER" =
            // "A" and "layer" = "B" ends with comment "B"; description follows the same rule.
            if (attributes.Exists("layer") && attributes["layer"] != null)
            {
                string temp = attributes["layer"].ToString();
                wayPoint.Comment = temp;
            }

            if (attributes.Exists("DESCRIPTION") && attributes["DESCRIPTION"] != null)
            {
                string temp = attributes["DESCRIPTION"].ToString();
                wayPoint.Description = temp;
            }

            if (attributes.Exists("description") && attributes["description"] != null)
            {
                string temp = attributes["description"].ToString();
                wayPoint.Description = temp;
            }

            // Time is set only from a "Time" field whose text DateTime.TryParse accepts under the
            // current culture; otherwise it stays unset.
            if (attributes.Exists("Time") && attributes["Time"] != null)
            {
                string temp = attributes["Time"].ToString();
                DateTime time;
                if (DateTime.TryParse(temp, out time))
                    wayPoint.Time = time;
            }
        }

        /// <summary>
        /// Tracks follow the same name, comment and description rules as waypoints but take no
        /// elevation or time; label is set only when the name field holds a value.
        /// </summary>
        private void AddAttributes(GpxTrack track, IAttributesTable attributes)
        {
            string label = null;

            string idFieldName = Settings.Default.TextStringFieldName;
            if (!attributes.Exists(idFieldName))
                idFieldName = "TEXTSTRING";

            if (attributes.Exists(idFieldName))
            {
                if (attributes[idFieldName] != null)
                {
                    label = attributes[idFieldName].ToString();

                    track.Name = label;
                }
            }

            if (attributes.Exists("LAYER") && attributes["LAYER"] != null)
            {
                string temp = attributes["LAYER"].ToString();
                track.Comment = temp;
            }

            if (attributes.Exists("layer") && attributes["layer"] != null)
            {
                string temp = attributes["layer"].ToString();
                track.Comment = temp;
            }

            if (attributes.Exists("DESCRIPTION") && attributes["DESCRIPTION"] != null)
            {
                string temp = attributes["DESCRIPTION"].ToString();
                track.Description = temp;
            }

            if (attributes.Exists("description") && attributes["description"] != null)
            {
                string temp = attributes["description"].ToString();
                track.Description = temp;
            }

        }
        #endregion
    }
}
