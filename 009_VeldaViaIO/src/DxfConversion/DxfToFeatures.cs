/*
 * Converts a DXF model read through WW.Cad into NetTopologySuite features, collected into feature
 * layers per DXF layer and geometry type. BuildFeatureLayers takes each layer's entities through
 * entitiesToGeoJson. That step expands block inserts recursively and places their contents in the
 * drawing, and sends other entities through EntityToGeoJson. EntityToGeometries picks a converter
 * by entity type, and extendToGeoJson builds the attributes from XData, text, elevation and layer
 * name. Circles, arcs, ellipses, splines and bulged segments are sampled into vertices and thinned
 * by Douglas–Peucker. Per-entity failures are caught and written to one shared log collection, and
 * options are read from Settings.Default whenever a conversion runs.
 */
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Collections.Generic;
using WW.Math;

using NetTopologySuite.Geometries;
using Point = NetTopologySuite.Geometries.Point;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Simplify;

using VeldaVia.IO;
using VeldaVia.Coord;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace DxfConversion
{
    /// <summary>
    /// Its only state is the log collection. Options are read from Settings.Default at each call,
    /// so a settings change between calls affects the output of later calls.
    /// </summary>
    internal class DxfToFeatures
    {
        /// <summary>
        /// Every step appends failures and per-layer counts here, and nothing clears it, so one
        /// instance keeps adding logs across BuildFeatureLayers calls.
        /// </summary>
        LogCollection _logCollection;

        public DxfToFeatures()
        {
            _logCollection = new LogCollection();
        }

        /// <summary>
        /// Returns the live collection rather than a snapshot, so entries added by later
        /// conversions appear in it as well.
        /// </summary>
        public LogCollection GetLogs()
        {
            return this._logCollection;
        }

        /// <summary>
        /// Each model layer that yields features gives one feature layer per geometry type found.
        /// Example: a layer Roads holding lines and hatches gives Roads_LineString and
        /// Roads_Polygon, while a layer holding only lines keeps the name Roads. A layer whose
        /// entities give no features is skipped and gets no done entry in the log.
        /// </summary>
        public FeatureLayerCollection BuildFeatureLayers(DxfModel model)
        {
            FeatureLayerCollection collection = new FeatureLayerCollection();

            // for each layer
            foreach (var layer in model.Layers)
            {
                // The lazy query is run once for the count in the log entry and again inside
                // entitiesToGeoJson.
                IEnumerable<DxfEntity> entities = model.Entities.Where(p => p.Layer == layer);
                _logCollection.Add(new Log(layer.Name, null, "layer:" + layer.Name + " ,entity count:" + entities.Count().ToString(), LogLevel.Info));

                List<Feature> features = entitiesToGeoJson(entities); // features

                // group to geometry type
                var groupList = features.GroupBy(g => g.Geometry.OgcGeometryType);
                // Point and MultiPolygon are distinct geometry types, so they fall into separate
                // groups; groupNum decides below whether output names get a type suffix.
                int groupNum = groupList.Count();
                if (groupNum == 0)
                {
                    continue;
                }

                foreach (var group in groupList)
                {
                    if (group == null || group.Count() == 0)
                        continue;

                    string layerName = string.Empty;
                    // The suffix is added only when a layer splits, so a layer with a single
                    // geometry type keeps exactly its DXF name.
                    if (groupNum == 1)
                        layerName = layer.Name;
                    else
                        layerName = layer.Name + "_" + group.FirstOrDefault().Geometry.OgcGeometryType.ToString();

                    // The shared log collection is passed on, so messages from building the layer
                    // land beside the conversion messages.
                    FeatureLayer fl = Common.CreateFeatureLayer(layerName, group, _logCollection);
                    collection.FeatureLayers.Add(fl);
                }
                _logCollection.AddLog(layer.Name, null, "layer:" + layer.Name + " done. feature count:" + features.Count.ToString(), LogLevel.Info);
            }

            return collection;
        }

        /// <summary>
        /// Converts entities to features in their given order, dropping attribute definitions. When
        /// ReadInsertAsPoint is off, a block insert is expanded into its block's features. When it
        /// is on, the insert takes the general path and becomes one point. Because InsertToGeoJson
        /// calls back into this method, nested inserts are placed in their parent block's space
        /// before the outer insert moves them.
        /// </summary>
        private List<Feature> entitiesToGeoJson(IEnumerable<DxfEntity> entities)
        {
            List<Feature> features = new List<Feature>();
            foreach (var entity in entities)
            {
                if (entity is DxfAttributeDefinition)
                    continue;
                if (entity is DxfInsert && !Settings.Default.ReadInsertAsPoint)
                {
                    DxfInsert s = entity as DxfInsert;
                    // Stays null when the insert has no block, so such an insert adds no features
                    // and writes no log entry.
                    List<Feature> blockFeatures = null;
                    try
                    {
                        // An error here drops the whole insert, after an error entry is logged,
                        // and moves on to the next entity.
                        blockFeatures = InsertToGeoJson(s);
                    }
                    catch (Exception ex)
                    {
                        _logCollection.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Create geo failed.", ex, LogLevel.Error);
                        continue;
                    }

                    // Starts as an empty table, so block features are still kept with their own
                    // attributes if reading the insert's attributes fails.
                    IAttributesTable extAtt = new AttributesTable();
                    try
                    {
                        extAtt = extendToGeoJson(entity);
                    }
                    catch (Exception ex)
                    {
                        _logCollection.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Create attribute failed.", ex, LogLevel.Error);
                    }

                    // add attibutes to existing one
                    if (blockFeatures != null)
                    {
                        // An insert attribute replaces a block feature attribute of the same name.
                        // When extendToGeoJson succeeds its table includes layer, so block
                        // features then carry the insert's layer name rather than their own.
                        foreach (var feature in blockFeatures)
                        {
                            foreach (var name in extAtt.GetNames())
                            {
                                if (feature.Attributes.Exists(name))
                                    feature.Attributes[name] = extAtt[name];
                                else
                                    feature.Attributes.AddAttribute(name, extAtt[name]);
                            }
                        }
                        features.AddRange(blockFeatures);
                    }
                }
                else
                {
                    // Every other entity, inserts included when ReadInsertAsPoint is on, goes
                    // through here. Null means the failure or unsupported type was already logged.
                    List<Feature> geoFeatures = EntityToGeoJson(entity);
                    if (geoFeatures != null)
                        features.AddRange(geoFeatures);
                }
            }
            return features;
        }

        /// <summary>
        /// Pairs one entity's geometry with its attributes. A geometry error or an unsupported type
        /// is logged and gives null. An attribute error is logged, but the feature is still made
        /// with an empty attributes table.
        /// </summary>
        private List<Feature> EntityToGeoJson(DxfEntity entity)
        {
            List<Geometry> geometries = null;
            try
            {
                geometries = EntityToGeometries(entity);
            }
            catch (Exception ex)
            {
                _logCollection.AddLog(entity.Layer.Name, entity.Handle.ToString(), "entityType:" + entity.EntityType + " create geo failed.", ex, LogLevel.Error);
                return null;
            }

            // An empty list also comes from a converter that returned null, such as a hatch with
            // no external loop or a solid with fewer than three corners, so these are reported as
            // unsupported too.
            if (geometries == null || geometries.Count == 0)
            {
                // unsupport entity
                _logCollection.AddLog(entity.Layer.Name, entity.Handle.ToString(), "entityType:" + entity.EntityType + " is unsupported.", LogLevel.Warning);
                return null;
            }

            IAttributesTable attributes = new AttributesTable();
            try
            {
                attributes = extendToGeoJson(entity);
            }
            catch (Exception ex)
            {
                _logCollection.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Create attribute failed.", ex, LogLevel.Error);
            }

            List<Feature> features = new List<Feature>();
            // All features built here share one attributes instance; EntityToGeometries returns at
            // most one geometry, so this is a single feature.
            geometries.ForEach(geo => features.Add(new Feature(geo, attributes)));
            return features;
        }

        /// <summary>
        /// Used for associative hatch boundaries. It catches nothing, so an exception from a
        /// converter passes up through the hatch conversion to the handler in EntityToGeoJson.
        /// </summary>
        private List<Geometry> EntitiesToGeometries(ActiveList<DxfEntity> entities)
        {
            List<Geometry> geometries = new List<Geometry>();
            foreach (var entity in entities)
                geometries.AddRange(EntityToGeometries(entity));
            return geometries;
        }

        private List<Geometry> EntityToGeometries(DxfEntity entity)
        {
            List<Geometry> geometries = new List<Geometry>();
            Geometry geometry = null;
            // Type tests run in order and the first match wins. Types not listed give an empty
            // list. Inserts also give an empty list when ReadInsertAsPoint is off, as does any
            // converter that returns null. Circles use CirclePrecision as their sample count;
            // ellipses use the default one-degree step.
            if (entity is DxfPoint)
                geometry = PointToGeoJson(entity as DxfPoint);
            else if (entity is DxfLine)
                geometry = LineToGeoJson(entity as DxfLine);
            else if (entity is DxfXLine)
                geometry = XLineToGeoJson(entity as DxfXLine);
            else if (entity is DxfRay)
                geometry = RayToGeoJson(entity as DxfRay);
            else if (entity is DxfMLine)
                geometry = MLineToGeoJson(entity as DxfMLine);
            else if (entity is DxfLeader)
                geometry = LeaderToGeoJson(entity as DxfLeader);
            else if (entity is DxfArc)
                geometry = ArcToGeoJson(entity as DxfArc);
            else if (entity is DxfCircle)
                geometry = CircleToGeoJson(entity as DxfCircle, Settings.Default.CirclePrecision);
            else if (entity is DxfEllipse)
                geometry = EllipseToGeoJson(entity as DxfEllipse);
            else if (entity is DxfPolyline2D)
                geometry = PolyLine2DToGeoJson(entity as DxfPolyline2D);
            else if (entity is DxfPolyline2DSpline)
                geometry = PolyLine2DSplineToGeoJson(entity as DxfPolyline2DSpline);
            else if (entity is DxfPolyline3D)
                geometry = PolyLine3DToGeoJson(entity as DxfPolyline3D);
            else if (entity is DxfPolyline3DSpline)
                geometry = PolyLine3DSplineToGeoJson(entity as DxfPolyline3DSpline);
            else if (entity is DxfLwPolyline)
                geometry = LwPolylineToGeometry(entity as DxfLwPolyline);
            else if (entity is DxfSolid)
                geometry = SolidToGeoJson(entity as DxfSolid);
            else if (entity is Dxf3DFace)
                geometry = Face3DToGeoJson(entity as Dxf3DFace);
            else if (entity is DxfPolyfaceMesh)
                geometry = PolyfaceMeshToGeoJson(entity as DxfPolyfaceMesh);
            else if (entity is DxfPolygonMesh)
                geometry = PolygonMeshToGeoJson(entity as DxfPolygonMesh);
            else if (entity is DxfText)
                geometry = TextToGeoJson(entity as DxfText);
            else if (entity is DxfMText)
                geometry = MTextToGeoJson(entity as DxfMText);
            else if (entity is DxfSpline)
                geometry = SplineToGeoJson(entity as DxfSpline);
            else if (entity is DxfHatch)
                geometry = HatchToGeoJson(entity as DxfHatch);
            else if (entity is DxfInsert && Settings.Default.ReadInsertAsPoint)
                geometry = InsertAsPointToGeoJson(entity as DxfInsert);

            if (geometry != null)
            {
                geometries.Add(geometry);
            }
            return geometries;
        }

        /// <summary>
        /// Builds attributes in a fixed order: XData values first, then the text field if XData did
        /// not supply it, then the polyline elevation, then layer. Callers catch exceptions thrown
        /// here and fall back to an empty table.
        /// </summary>
        private IAttributesTable extendToGeoJson(DxfEntity entity)
        {
            IAttributesTable attrTable = new AttributesTable();
            // 获取GIS扩展属性
            foreach (var appItem in entity.ExtendedDataCollection)
            {
                // Each XData application contributes only its first value, stored under the
                // application's name. Values of types ObjectValue does not handle, and entries
                // with no application, are skipped.
                if (appItem.Values.Count > 0)
                {
                    object value = null;
                    if (appItem.Values.Count > 0)
                    {
                        value = ObjectValue(appItem.Values[0]);
                        if (value == null)
                            continue;
                        if (appItem.AppId == null)
                            continue;
                        attrTable.AddAttribute(appItem.AppId.Name, value);
                    }
                }
            }
            // XData can fill the text field itself, and then the entity's own text is not read.
            // Example: with TextStringFieldName set to Text and an XData application named Text,
            // the XData value is kept.
            string textPropertyName = Settings.Default.TextStringFieldName;
            if (!attrTable.Exists(textPropertyName))
            {
                if (entity is DxfText)
                    attrTable.AddAttribute(textPropertyName, (entity as DxfText).Text);
                else if (entity is DxfMText)
                    attrTable.AddAttribute(textPropertyName, (entity as DxfMText).Text);
                else if (entity is DxfAttribute)
                    attrTable.AddAttribute(textPropertyName, (entity as DxfAttribute).Text);
            }
            // The check is on the original entity, so only DxfLwPolyline gets the elevation field.
            // A DxfPolyline2D is converted through a temporary DxfLwPolyline but gets none.
            if (entity is DxfLwPolyline)
            {
                string elevationName = "THICKNESS";
                // A blank or whitespace setting falls back to the key THICKNESS.
                if (!string.IsNullOrWhiteSpace(Settings.Default.ElevationFieldName))
                    elevationName = Settings.Default.ElevationFieldName;
                attrTable.AddAttribute(elevationName, (entity as DxfLwPolyline).Elevation);
            }
            // Each table built here ends with the entity's layer name under the fixed key layer.
            attrTable.AddAttribute("layer", entity.Layer.Name);
            return attrTable;
        }

        /// <summary>
        /// Unwraps the five XData value kinds listed here into their plain values. Any other kind
        /// gives null, and its application is left out of the attributes.
        /// </summary>
        private object ObjectValue(object value)
        {
            if (value is DxfExtendedData.String)
                return (value as DxfExtendedData.String).Value;
            else if (value is DxfExtendedData.Distance)
                return (value as DxfExtendedData.Distance).Value;
            else if (value is DxfExtendedData.Double)
                return (value as DxfExtendedData.Double).Value;
            else if (value is DxfExtendedData.Int16)
                return (value as DxfExtendedData.Int16).Value;
            else if (value is DxfExtendedData.Int32)
                return (value as DxfExtendedData.Int32).Value;
            return null;
        }

        /// <summary>
        /// Keeps the entity's Z along with X and Y.
        /// </summary>
        private Point PointToGeoJson(DxfPoint entity)
        {
            return new Point(entity.Position.X, entity.Position.Y, entity.Position.Z);
        }

        /// <summary>
        /// A two-point line with Z kept. Hatch line edges and exploded polyline lines are also
        /// converted through here.
        /// </summary>
        private LineString LineToGeoJson(DxfLine entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(entity.Start.X, entity.Start.Y, entity.Start.Z));
            coords.Add(new CoordinateZ(entity.End.X, entity.End.Y, entity.End.Z));
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// The infinite line becomes one segment from its start point to start plus Direction, so
        /// its length is that of the Direction vector. Example: start (0,0,0) and direction (1,0,0)
        /// give a segment ending at (1,0,0).
        /// </summary>
        private LineString XLineToGeoJson(DxfXLine entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(entity.StartPoint.X, entity.StartPoint.Y, entity.StartPoint.Z));
            Point3D end = entity.StartPoint + entity.Direction;
            coords.Add(new CoordinateZ(end.X, end.Y, end.Z));
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// The ray is cut the same way as an XLine: one segment as long as the Direction vector.
        /// </summary>
        private LineString RayToGeoJson(DxfRay entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(entity.StartPoint.X, entity.StartPoint.Y, entity.StartPoint.Z));
            Point3D end = entity.StartPoint + entity.Direction;
            coords.Add(new CoordinateZ(end.X, end.Y, end.Z));
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Uses one position per segment. A closed MLine with three or more positions becomes a
        /// polygon, with the first point repeated to close the ring. Any other case becomes a line
        /// string, even when the MLine is closed.
        /// </summary>
        private Geometry MLineToGeoJson(DxfMLine entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var segment in entity.Segments)
            {
                coords.Add(new CoordinateZ(segment.Position.X, segment.Position.Y, segment.Position.Z));
            }
            if (coords.Count > 2 && entity.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// The leader's vertices in order, with Z kept.
        /// </summary>
        private LineString LeaderToGeoJson(DxfLeader entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var vtx in entity.Vertices)
            {
                coords.Add(new CoordinateZ(vtx.X, vtx.Y, vtx.Z));
            }
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Samples counter-clockwise from the top of the circle (angle π/2): precision evenly
        /// spaced points, then the first point repeated to close the ring. Example: precision 36
        /// gives a 10° step and 37 coordinates. Z is set to 0 whatever the centre's Z is.
        /// </summary>
        private Polygon CircleToGeoJson(DxfCircle entity, int precision = 360)
        {
            if (precision < 36)
                precision = 36;
            List<Coordinate> coords = new List<Coordinate>();
            double step = 2 * Math.PI / precision;
            for (int i = 0; i < precision; i++)
            {
                double y = entity.Radius * Math.Sin(Math.PI / 2 + step * i);
                double x = entity.Radius * Math.Cos(Math.PI / 2 + step * i);
                coords.Add(new CoordinateZ(x + entity.Center.X, y + entity.Center.Y, 0));
            }
            coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
            // The simplified ring is used only if it still has 36 or more points; otherwise the
            // full sampling is kept. The same rule recurs for arcs, ellipses and splines.
            Coordinate[] simpleCoords = SimplifyCoords(coords);
            if (simpleCoords == null || simpleCoords.Length < 36)
                simpleCoords = coords.ToArray();
            if (simpleCoords.Length > 3)
                return new Polygon(new LinearRing(simpleCoords));
            else
                return null;
        }

        /// <summary>
        /// Samples through DxfEllipse.GetPoint at whole-degree parameters, truncated from radians.
        /// The step is 1°, or arcRange/precision when precision is given. Example: parameters 0.5
        /// and 2 rad give start 28 and end 114, so 86 points at 28° to 113°. The end parameter
        /// itself is not sampled.
        /// </summary>
        private Geometry EllipseToGeoJson(DxfEllipse entity, int? precision = null)
        {
            List<Coordinate> coords = new List<Coordinate>();

            int start = (int)(entity.StartParameter * 180 / Math.PI);
            int end = (int)(entity.EndParameter * 180 / Math.PI);
            // An arc whose start is above its end runs through zero, so the end is taken a turn on.
            if (start > end)
                end += 360;

            // After the wrap above, end is never below start, so ArcRange returns end minus start.
            // Only a sweep of exactly 360 after truncation counts as a full ellipse and becomes a
            // closed polygon.
            double arcRange = ArcRange(start, end);
            double step = 1;
            if (precision != null)
                step = arcRange / (int)precision;
            for (double i = start; i < end; i += step)
            {
                Point3D pt = entity.GetPoint(i * Math.PI / 180);
                coords.Add(new CoordinateZ(pt.X, pt.Y, pt.Z));
            }
            // With two or more samples, the result is a polygon for a full turn or a line string
            // for a partial sweep, under the 36-point simplification rule.
            if (coords.Count > 1)
            {
                if (arcRange == 360)
                    coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                Coordinate[] simpleCoords = SimplifyCoords(coords);
                if (simpleCoords == null || simpleCoords.Length < 36)
                    simpleCoords = coords.ToArray();
                if (arcRange == 360)
                {
                    if (simpleCoords.Length > 3)
                        return new Polygon(new LinearRing(simpleCoords));
                    else
                        return null;
                }
                else
                {
                    if (simpleCoords.Length > 1)
                        return new LineString(simpleCoords);
                    else
                        return null;
                }
            }
            else
            {
                // Fallback when the loop gave fewer than two samples: a two-point 2D line between
                // the exact start and end parameters. Example: 0.09 and 0.10 rad both truncate to
                // 5°, so the loop runs zero times.
                Point3D pt = entity.GetPoint(entity.StartParameter);
                coords.Add(new Coordinate(pt.X, pt.Y));

                pt = entity.GetPoint(entity.EndParameter);
                coords.Add(new Coordinate(pt.X, pt.Y));

                return new LineString(coords.ToArray());
            }
        }

        /// <summary>
        /// Returns b minus a, with a full turn added when the result is negative. Example: a 350
        /// and b 10 give 20.
        /// </summary>
        private static double ArcRange(double a, double b)
        {
            double value = b - a;
            if (value < 0)
                value = value + 360;

            return value;
        }

        /// <summary>
        /// Alternative ellipse sampler that always aims for a polygon. The rotation angle is zero,
        /// so the closed case traces an axis-aligned shape about the centre in whole-degree steps
        /// of 360/precision. The open case takes precision + 1 points from CalcArcPoint between the
        /// start and end angles in degrees. Either way the first point is repeated to close the
        /// ring, and the 36-point simplification rule applies.
        /// </summary>
        private Polygon EllipseToGeoJson2(DxfEllipse entity, int precision = 360)
        {
            if (precision < 36)
                precision = 36;
            List<Coordinate> coords = new List<Coordinate>();

            double radian = 0;
            double strAngle = radian * Math.PI / 180;    //start angle
            double rotation = Math.Sin(strAngle);    //rotation
            double rotationReverse = Math.Cos(strAngle);  //reverse rotation

            Vector3D majorAxisEndPoint = entity.MajorAxisEndPoint;    //major axis end point
            Vector3D minorAxisEndPoint = new Vector3D((-entity.MajorAxisEndPoint.Y) * entity.MinorToMajorRatio, entity.MajorAxisEndPoint.X * entity.MinorToMajorRatio, 0);    //minor axis end point

            double majorAxis = Math.Sqrt((entity.Center.X - majorAxisEndPoint.X) * (entity.Center.X - majorAxisEndPoint.X) + (entity.Center.Y - majorAxisEndPoint.Y) * (entity.Center.Y - majorAxisEndPoint.Y)) * 2 * Math.PI / 180;
            double minorAxis = majorAxis * entity.MinorToMajorRatio;
            double arcStrAngle = entity.StartParameter * 180 / Math.PI;
            double arcEndAngle = entity.EndParameter * 180 / Math.PI;
            // Counts as closed when the start and end angles in degrees add up to exactly 360.
            bool IsClosed = arcStrAngle + arcEndAngle == 360;
            if (IsClosed)
            {
                Point ptCenter = new Point(entity.Center.X, entity.Center.Y);
                for (int ang = 0; ang < 360; ang = ang + (360 / precision))
                {
                    double intAng = ang * Math.PI / 180;
                    double y = Math.Sin(intAng);
                    double x = Math.Cos(intAng);

                    double xtemp = 0.5 * (majorAxis * x * rotationReverse - minorAxis * y * rotation);
                    double ytemp = 0.5 * (majorAxis * x * rotation + minorAxis * y * rotationReverse);

                    coords.Add(new Coordinate(ptCenter.X + xtemp, ptCenter.Y + ytemp));
                }
            }
            else
            {
                for (int i = 0; i <= precision; i++)
                {
                    double step = arcStrAngle + i * (arcEndAngle - arcStrAngle) / precision;
                    coords.Add(CalcArcPoint(entity, step));
                }
            }
            coords.Add(new Coordinate(coords[0].X, coords[0].Y));
            Coordinate[] simpleCoords = SimplifyCoords(coords);
            if (simpleCoords == null || simpleCoords.Length < 36)
                simpleCoords = coords.ToArray();
            if (simpleCoords.Length > 3)
                return new Polygon(new LinearRing(simpleCoords));
            else
                return null;
        }

        /// <summary>
        /// Finds the point at angle arc, in degrees, from the polar form of an ellipse about its
        /// centre, r = b / √(1 − e²cos²θ). Here a = |MajorAxisEndPoint.X| and b = a ×
        /// MinorToMajorRatio. The values pass through float, and the result has no Z.
        /// </summary>
        private Coordinate CalcArcPoint(DxfEllipse entity, double arc)
        {
            Point centerPoint = new Point((float)entity.Center.X, (float)entity.Center.Y);

            float angRad = (float)(arc * Math.PI / 180.0);
            double x = Math.Abs(entity.MajorAxisEndPoint.X);
            float rs = (float)x;
            float rl = (float)(x * entity.MinorToMajorRatio);

            float myE = (float)Math.Sqrt(1 - (rl * rl) / (rs * rs));
            float r = rl / ((float)Math.Sqrt(1 - myE * myE * (Math.Pow(Math.Cos(angRad), 2))));
            return new Coordinate(centerPoint.X + r * (float)Math.Cos(angRad), centerPoint.Y + r * (float)Math.Sin(angRad));
        }

        /// <summary>
        /// Samples counter-clockwise from StartAngle to EndAngle, in radians, with precision + 1
        /// points in 2D. A precision below 2 is derived from the sweep in whole degrees, with a
        /// minimum of 10. Example: start 350° and end 10° have an absolute difference of 340, which
        /// becomes 20 after the wrap step. The step is then (2π − 340°)/20 = 1°, giving 21 points
        /// that pass through zero.
        /// </summary>
        private LineString ArcToGeoJson(DxfArc entity, int precision = 0)
        {
            double start = entity.StartAngle;
            double end = entity.EndAngle;
            if (precision < 2)
            {
                precision = (int)Math.Abs(end * 180 / Math.PI - start * 180 / Math.PI);
                if (precision < 10)
                    precision = 10;
                // For a wrapping arc the real sweep is one turn minus the difference, so the count
                // is taken from that.
                if (start > end)
                    precision = 360 - precision;
            }
            List<Coordinate> coords = new List<Coordinate>();
            double step;
            if (start <= end)
                step = (end - start) / precision;
            else
                step = (2 * Math.PI + (end - start)) / precision;
            for (int i = 0; i <= precision; i++)
            {
                double y = entity.Radius * Math.Sin(start + step * i);
                double x = entity.Radius * Math.Cos(start + step * i);
                coords.Add(new Coordinate(x + entity.Center.X, y + entity.Center.Y));
            }
            Coordinate[] simpleCoords = SimplifyCoords(coords);
            if (simpleCoords == null || simpleCoords.Length < 36)
                simpleCoords = coords.ToArray();
            if (simpleCoords.Length > 1)
                return new LineString(simpleCoords);
            else
                return null;
        }

        /// <summary>
        /// Samples an arc in the direction set by the bulge sign. Angles below zero get one turn
        /// added, and these changes are written back into the arc passed in. For a negative bulge
        /// the angles are swapped before sampling and the points reversed afterwards. The output
        /// therefore runs clockwise from the original start angle to the original end angle. A
        /// positive bulge runs counter-clockwise.
        /// </summary>
        private LineString ArcToGeoJson2(DxfArc entity2, double bulgeValue)
        {
            if (entity2.StartAngle < 0)
                entity2.StartAngle = 2 * Math.PI + entity2.StartAngle;
            if (entity2.EndAngle < 0)
                entity2.EndAngle = 2 * Math.PI + entity2.EndAngle;
            if (bulgeValue < 0)
            {
                var t = entity2.StartAngle;
                entity2.StartAngle = entity2.EndAngle;
                entity2.EndAngle = t;
            }

            DxfArc entity = entity2;
            LineString resLineStr = ArcToGeoJson(entity, 0);
            Coordinate[] coords = resLineStr.Coordinates;
            if (bulgeValue < 0)
                coords = Enumerable.Reverse(coords).ToArray();
            return new LineString(coords);
        }

        /// <summary>
        /// Copies each vertex's X, Y and bulge into a new DxfLwPolyline and converts that, so
        /// vertex Z is not carried and bulged segments become sampled arcs.
        /// </summary>
        private Geometry PolyLine2DToGeoJson(DxfPolyline2D entity)
        {
            DxfLwPolyline lwline = new DxfLwPolyline();
            lwline.Closed = entity.Closed;
            foreach (var vertex in entity.Vertices)
            {
                lwline.Vertices.Add(new DxfLwPolyline.Vertex(new Point2D(vertex.X, vertex.Y), vertex.Bulge));
            }
            return LwPolylineToGeometry(lwline);
        }

        /// <summary>
        /// Same as PolyLine2DToGeoJson, but over the approximation points instead of the vertices.
        /// </summary>
        private Geometry PolyLine2DSplineToGeoJson(DxfPolyline2DSpline entity)
        {
            DxfLwPolyline lwline = new DxfLwPolyline();
            lwline.Closed = entity.Closed;
            foreach (var vertex in entity.ApproximationPoints)
            {
                lwline.Vertices.Add(new DxfLwPolyline.Vertex(new Point2D(vertex.X, vertex.Y), vertex.Bulge));
            }
            return LwPolylineToGeometry(lwline);
        }

        /// <summary>
        /// Straight segments through the vertices, with Z. A closed polyline with three or more
        /// vertices becomes a polygon whose ring repeats the first vertex. Any other case, closed
        /// or not, becomes a line string.
        /// </summary>
        private Geometry PolyLine3DToGeoJson(DxfPolyline3D entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var vertex in entity.Vertices)
            {
                coords.Add(new CoordinateZ(vertex.X, vertex.Y, vertex.Z));
            }
            if (coords.Count > 2 && entity.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Same as PolyLine3DToGeoJson, but over the approximation points.
        /// </summary>
        private Geometry PolyLine3DSplineToGeoJson(DxfPolyline3DSpline entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var vertex in entity.ApproximationPoints)
            {
                coords.Add(new CoordinateZ(vertex.X, vertex.Y, vertex.Z));
            }
            if (coords.Count > 2 && entity.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Explodes the polyline into lines and arcs and joins their points into one path. The arc
        /// at index i takes its bulge from control vertex i, so the exploded pieces must come one
        /// per vertex in vertex order. The bulge sign decides which way ArcToGeoJson2 samples the
        /// arc. Also reached for DxfPolyline2D and DxfPolyline2DSpline.
        /// </summary>
        public Geometry LwPolylineToGeometry(DxfLwPolyline entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            IList<DxfEntity> positions = entity.ExplodeIntoLinesAndArcs();
            DxfLwPolyline.VertexCollection c = entity.InteractionControlPoints as DxfLwPolyline.VertexCollection;
            for (int i = 0; i < positions.Count; i++)
            {
                DxfEntity pos = positions[i];
                if (pos is DxfLine)
                {
                    LineString l = LineToGeoJson(pos as DxfLine);
                    foreach (Coordinate c1 in l.Coordinates)
                    {
                        // Shared endpoints between consecutive segments are skipped here; a point
                        // that the path revisits later is kept.
                        if (coords.Count == 0 || !coords[coords.Count - 1].Equals(c1))
                            coords.Add(c1);
                    }
                }
                else if (pos is DxfArc)
                {
                    // Arc points are 2D while line points carry Z, so a path mixing both has
                    // coordinates of both kinds.
                    LineString a = ArcToGeoJson2(pos as DxfArc, c[i].Bulge);

                    foreach (Coordinate c2 in a.Coordinates)
                    {
                        if (coords.Count == 0 || !coords[coords.Count - 1].Equals(c2))
                            coords.Add(c2);
                    }
                }
            }
            // The last segment of a closed polyline already ends at the first point, so a ring of
            // more than two distinct points has more than three coordinates.
            if (coords.Count > 3 && entity.Closed)
            {
                // Closing coordinate for the polygon ring, when the segments did not close it.
                if (!coords[0].Equals(coords[coords.Count - 1]))
                    coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// The fit points, or the control points of a spline without fit points, are passed to
        /// NurbsCurve. The curve degree is 3, or the vertex count when there are fewer than three vertices.
        /// </summary>
        private Geometry SplineToGeoJson(DxfSpline entity)
        {
            List<NurbsVertex> vertexes = new List<NurbsVertex>();
            // Only X and Y of each point are passed on.
            if (entity.FitPoints != null)
            {
                foreach (Point3D pt in entity.FitPoints)
                {
                    vertexes.Add(new NurbsVertex(pt.X, pt.Y, -1));
                }
            }
            if (vertexes.Count == 0 && entity.ControlPoints != null)
            {
                foreach (Point3D pt in entity.ControlPoints)
                {
                    vertexes.Add(new NurbsVertex(pt.X, pt.Y, -1));
                }
            }

            int k = 3;
            if (vertexes.Count < 3)
                k = vertexes.Count;
            NurbsCurve curve = new NurbsCurve(vertexes, k);
            // The sample count comes from the length of the straight path through the fit or
            // control points, not from the curve itself.
            double len = 0;
            if (entity.FitPoints != null && entity.FitPoints.Count > 0)
                len = CalculateCoordinateLength(entity.FitPoints);
            else if (entity.ControlPoints != null && entity.ControlPoints.Count > 0)
                len = CalculateCoordinateLength(entity.ControlPoints);
            List<Coordinate> coords = curve.PolygonalVertexes(GetVertexCountOf(len));
            Coordinate[] simpleCoords = SimplifyCoords(coords);
            if (simpleCoords == null || simpleCoords.Length < 36)
                simpleCoords = coords.ToArray();
            // A closed spline with more than two simplified points becomes a polygon, built from
            // the full sampled list with its first point repeated. Otherwise the simplified points
            // form a line string when more than one remains.
            if (simpleCoords.Length > 2 && entity.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            else if (simpleCoords.Length > 1)
                return new LineString(simpleCoords);
            else
                return null;
        }

        /// <summary>
        /// Places the block's features in the drawing, then adds features for the insert's own
        /// attribute entities. Those are converted as they stand and are not moved by the insert
        /// transform. Returns null when the insert has no block.
        /// </summary>
        private List<Feature> InsertToGeoJson(DxfInsert entity)
        {
            if (entity.Block == null)
                return null;
            List<Feature> collection = new List<Feature>();
            // Nested inserts inside the block are already placed in this block's space by the
            // recursion, before this insert's transform runs.
            List<Feature> blockFeatures = entitiesToGeoJson(entity.Block.Entities);

            foreach (var feature in blockFeatures)
            {
                if (feature == null || feature.Geometry == null)
                    continue;
                // The coordinates of the block features are changed in place. The order matters:
                // scale about the block's base point first, then shift that point to the insertion
                // point, then rotate about the insertion point.
                foreach (var vertex in feature.Geometry.Coordinates)
                {
                    // Example: base point (0,0), insertion (10,5), scale (2,2) and Rotation π/2.
                    // Vertex (1,1) scales and shifts to (12,7), then RotateCoord turns it a
                    // quarter turn counter-clockwise about (10,5), giving (8,7). Z is left
                    // unchanged, and ScaleFactor.Z is not applied.
                    vertex.X = entity.InsertionPoint.X + (vertex.X - entity.Block.BasePoint.X) * entity.ScaleFactor.X;
                    vertex.Y = entity.InsertionPoint.Y + (vertex.Y - entity.Block.BasePoint.Y) * entity.ScaleFactor.Y;

                    Coordinate c = RotateCoord(entity.InsertionPoint, vertex, -entity.Rotation); // radians
                    vertex.X = c.X;
                    vertex.Y = c.Y;
                }
            }
            collection.AddRange(blockFeatures);

            if (entity.Attributes != null)
            {
                // Copied into an ActiveList so they pass through entitiesToGeoJson like any other
                // entities; as DxfAttribute they also fill the text field in extendToGeoJson.
                ActiveList<DxfEntity> attributes = new ActiveList<DxfEntity>();
                foreach (var att in entity.Attributes)
                    attributes.Add(att);
                if (attributes.Count > 0)
                {
                    List<Feature> features = entitiesToGeoJson(attributes);
                    collection.AddRange(features);
                }
            }
            return collection;
        }

        /// <summary>
        /// Used when ReadInsertAsPoint is on: one point at the insertion point, with the block
        /// contents not read.
        /// </summary>
        private Point InsertAsPointToGeoJson(DxfInsert entity)
        {
            return new Point(entity.InsertionPoint.X, entity.InsertionPoint.Y, entity.InsertionPoint.Z);
        }

        /// <summary>
        /// Builds a polygon from hatch boundaries. External loops are made clockwise and become
        /// shells. Outermost loops are made counter-clockwise and become holes of the shell that
        /// contains them.
        /// </summary>
        private Geometry HatchToGeoJson(DxfHatch entity)
        {
            // Paths that are neither external nor outermost are ignored, as are paths that give
            // fewer than four coordinates.
            List<LinearRing> outerRings = new List<LinearRing>();
            List<LinearRing> innerRings = new List<LinearRing>();
            foreach (var bp in entity.BoundaryPaths)
            {
                Coordinate[] cArray = GetCoordinateArray(bp, entity.Associative);
                if (cArray != null && cArray.Length > 3)
                {
                    if (bp.IsExternal)
                    {
                        LinearRing ring = new LinearRing(cArray);
                        if (ring.IsCCW)
                            ring = ring.Reverse() as LinearRing;
                        outerRings.Add(ring);
                    }
                    else if (bp.IsOutermost)
                    {
                        LinearRing ring = new LinearRing(cArray);
                        if (!ring.IsCCW)
                            innerRings.Add(ring.Reverse() as LinearRing);
                        else
                            innerRings.Add(ring);
                    }
                }
            }
            // A single shell takes every hole without any containment test. With no external loop
            // the result is null, which EntityToGeoJson reports as unsupported.
            if (outerRings.Count == 1)
            {
                LinearRing outerRing = outerRings[0];
                return new Polygon(outerRing, innerRings.ToArray());
            }
            else if (outerRings.Count > 1)
            {
                List<Polygon> polygons = new List<Polygon>();
                // Each shell takes the holes that lie inside it.
                foreach (var outerRing in outerRings)
                {
                    Polygon shell = new Polygon(outerRing);
                    polygons.Add(new Polygon(outerRing, innerRings.Where(shell.Contains).ToArray()));
                }
                // An island that no shell took stays a polygon of its own.
                foreach (var innerRing in innerRings.Where(r => !polygons.Any(p => p.Holes.Contains(r))))
                {
                    polygons.Add(new Polygon(innerRing));
                }

                MultiPolygon polygon = new MultiPolygon(polygons.ToArray());
                return polygon;
            }
            else
                return null;
        }

        /// <summary>
        /// Chooses where a boundary path's points come from: the boundary objects for an
        /// associative hatch, otherwise the polyline data or the edge list. An open path of three
        /// or more points is closed by repeating its first point, then thinned. Unlike the other
        /// callers of SimplifyCoords, this one returns the simplified result even when it is short.
        /// </summary>
        private Coordinate[] GetCoordinateArray(DxfHatch.BoundaryPath path, bool associative)
        {
            List<Coordinate> vertexes = null;
            if (associative)
                vertexes = GetCoordinatesFromEdges(path);
            else if (path.IsPolyline)
                vertexes = GetCoordinatesFromPolyline(path.PolylineData);
            else
                vertexes = GetCoordinatesFromEdges(path.Edges);
            if (vertexes.Count >= 3 && !vertexes[0].Equals(vertexes[vertexes.Count - 1]))
                vertexes.Add(new CoordinateZ(vertexes[0].X, vertexes[0].Y, vertexes[0].Z));

            return SimplifyCoords(vertexes);
        }

        /// <summary>
        /// Joins the geometries of an associative boundary's objects into one path. After the
        /// first, each piece is appended in whichever direction starts nearer the current end.
        /// Example: with the path ending at (0,0), a piece running (5,0) to (0.1,0) is reversed,
        /// since its end is 0.1 away and its start 5 away. Junction points shared by two pieces
        /// appear twice.
        /// </summary>
        private List<Coordinate> GetCoordinatesFromEdges(DxfHatch.BoundaryPath path)
        {
            List<Coordinate> vertexes = new List<Coordinate>();
            List<Geometry> geos = EntitiesToGeometries(path.BoundaryObjects);
            if (geos != null)
            {
                foreach (Geometry item in geos)
                {
                    if (item != null)
                    {
                        if (vertexes.Count > 0 && item.Coordinates.Length > 1)
                        {
                            Coordinate pt1 = vertexes[vertexes.Count - 1];
                            Coordinate pt2 = item.Coordinates[0];
                            Coordinate pt3 = item.Coordinates[item.Coordinates.Length - 1];
                            double len1 = pt1.Distance(pt2);
                            double len2 = pt1.Distance(pt3);
                            if (len1 > len2)
                                vertexes.AddRange(Enumerable.Reverse(item.Coordinates));
                            else
                                vertexes.AddRange(item.Coordinates);
                        }
                        else
                        {
                            vertexes.AddRange(item.Coordinates);
                        }
                    }
                }
            }
            return vertexes;
        }

        /// <summary>
        /// Turns a hatch polyline boundary into points. A vertex without a bulge adds one point. A
        /// vertex with a bulge is replaced by the arc points running from it to the next vertex,
        /// reversed when the arc's end lies nearer the current end of the path.
        /// </summary>
        private List<Coordinate> GetCoordinatesFromPolyline(DxfHatch.BoundaryPath.Polyline path)
        {
            List<Coordinate> vertexes = new List<Coordinate>();
            if (path != null)
            {
                foreach (var vertex in path.Vertices)
                {
                    vertexes.Add(new Coordinate(vertex.X, vertex.Y));
                }
                if (vertexes.Count > 0)
                    vertexes.Add(new Coordinate(vertexes[0].X, vertexes[0].Y));
                bool? isCCW = null;
                if (vertexes.Count > 3)
                    isCCW = Orientation.IsCCW(vertexes.ToArray());

                vertexes = new List<Coordinate>();
                foreach (var vertex in path.Vertices)
                {
                    if (vertex == null)
                        continue;
                    if (vertex.Bulge != 0)
                    {
                        DxfVertex2D dxfV1 = new DxfVertex2D(vertex.X, vertex.Y);
                        // IndexOf returns the vertex's first position in the list. For the last
                        // vertex the next index wraps to 0, so its bulge describes the closing
                        // segment.
                        int li = path.Vertices.IndexOf(vertex);
                        int nextIndex = 0;
                        if (li < path.Vertices.Count - 1)
                            nextIndex = li + 1;
                        DxfVertex2D dxfV2 = new DxfVertex2D(path.Vertices[nextIndex].X, path.Vertices[nextIndex].Y);

                        // Common.BulgeToArc builds the arc, and ArcToGeoJson2 samples it in the
                        // direction of the bulge sign.
                        DxfArc arc = Common.BulgeToArc(dxfV1, dxfV2, vertex.Bulge);
                        LineString lineStr = ArcToGeoJson2(arc, vertex.Bulge);
                        if (lineStr != null)
                        {
                            if (vertexes.Count > 0 && lineStr.Coordinates.Length > 1)
                            {
                                Coordinate pt1 = vertexes[vertexes.Count - 1];
                                Coordinate pt2 = lineStr.Coordinates[0];
                                Coordinate pt3 = lineStr.Coordinates[lineStr.Coordinates.Length - 1];
                                double len1 = pt1.Distance(pt2);
                                double len2 = pt1.Distance(pt3);
                                if (len1 > len2)
                                    lineStr = new LineString(Enumerable.Reverse(lineStr.Coordinates).ToArray());

                            }
                            vertexes.AddRange(lineStr.Coordinates);
                        }
                    }
                    else
                    {
                        vertexes.Add(new Coordinate(vertex.X, vertex.Y));
                    }
                }
            }
            return vertexes;
        }

        /// <summary>
        /// Builds a path from a non-associative hatch's edge list. Arc edges are sampled and
        /// reversed when their end lies nearer the current end of the path. Ellipse, line and
        /// spline edges are appended in their own direction. Null edges are skipped, and a null or
        /// empty list gives an empty path.
        /// </summary>
        private List<Coordinate> GetCoordinatesFromEdges(List<DxfHatch.BoundaryPath.Edge> edges)
        {
            List<Coordinate> vertexes = new List<Coordinate>();
            if (edges != null)
            {
                foreach (var edge in edges)
                {
                    if (edge == null)
                        continue;
                    if (edge is DxfHatch.BoundaryPath.LineEdge)
                    {
                        var l = edge as DxfHatch.BoundaryPath.LineEdge;
                        vertexes.Add(new Coordinate(l.Start.X, l.Start.Y));
                        vertexes.Add(new Coordinate(l.End.X, l.End.Y));
                    }
                }
                if (vertexes.Count > 0)
                    vertexes.Add(new Coordinate(vertexes[0].X, vertexes[0].Y));
                bool isCCW = false;
                if (vertexes.Count > 3)
                    isCCW = Orientation.IsCCW(vertexes.ToArray());
                else
                {
                    foreach (var edge in edges)
                    {
                        if (edge == null)
                            continue;
                        if (edge is DxfHatch.BoundaryPath.ArcEdge)
                        {
                            isCCW = (edge as DxfHatch.BoundaryPath.ArcEdge).CounterClockWise;
                            break;
                        }
                    }
                }

                vertexes = new List<Coordinate>();
                foreach (var edge in edges)
                {
                    if (edge == null)
                        continue;

                    Geometry geo = null;
                    if (edge is DxfHatch.BoundaryPath.ArcEdge)
                    {
                        var arcEdge = edge as DxfHatch.BoundaryPath.ArcEdge;
                        DxfArc dxfArc = null;
                        // Clockwise arc edges have their angles mirrored (2π minus each) and
                        // swapped. Example: start π/6 and end π/2 become a DxfArc running from
                        // 3π/2 to 11π/6, that is 270° to 330°.
                        if (!arcEdge.CounterClockWise)
                        {
                            double endAngle = 2 * Math.PI - arcEdge.EndAngle;
                            double startAngle = 2 * Math.PI - arcEdge.StartAngle;

                            dxfArc = new DxfArc(new Point3D(arcEdge.Center.X, arcEdge.Center.Y, 0), arcEdge.Radius, endAngle, startAngle);
                        }
                        else
                            dxfArc = new DxfArc(new Point3D(arcEdge.Center.X, arcEdge.Center.Y, 0), arcEdge.Radius, arcEdge.StartAngle, arcEdge.EndAngle);
                        geo = ArcToGeoJson(dxfArc, 0);
                        if (geo != null)
                        {
                            if (vertexes.Count > 0 && geo.Coordinates.Length > 1)
                            {
                                Coordinate pt1 = vertexes[vertexes.Count - 1];
                                Coordinate pt2 = geo.Coordinates[0];
                                Coordinate pt3 = geo.Coordinates[geo.Coordinates.Length - 1];
                                double len1 = pt1.Distance(pt2);
                                double len2 = pt1.Distance(pt3);
                                if (len1 > len2)
                                    geo = new LineString(Enumerable.Reverse(geo.Coordinates).ToArray());
                            }
                        }
                    }
                    else if (edge is DxfHatch.BoundaryPath.EllipseEdge)
                    {
                        var ellipseEdge = edge as DxfHatch.BoundaryPath.EllipseEdge;
                        // The edge's angles are the ellipse's sweep. Clockwise edges are mirrored
                        // and swapped as arc edges are, and the points reversed back to the edge's
                        // direction.
                        DxfEllipse dxfEllipse = new DxfEllipse(new Point3D(ellipseEdge.Center.X, ellipseEdge.Center.Y, 0), new Vector3D(ellipseEdge.MajorAxisEndPoint.X, ellipseEdge.MajorAxisEndPoint.Y, 0), ellipseEdge.MinorToMajorRatio);
                        dxfEllipse.StartParameter = ellipseEdge.CounterClockWise ? ellipseEdge.StartAngle : 2 * Math.PI - ellipseEdge.EndAngle;
                        dxfEllipse.EndParameter = ellipseEdge.CounterClockWise ? ellipseEdge.EndAngle : 2 * Math.PI - ellipseEdge.StartAngle;
                        geo = EllipseToGeoJson(dxfEllipse);
                        if (geo != null && !ellipseEdge.CounterClockWise)
                            geo = geo.Reverse();
                    }
                    else if (edge is DxfHatch.BoundaryPath.LineEdge)
                    {
                        var lineEdge = edge as DxfHatch.BoundaryPath.LineEdge;
                        geo = LineToGeoJson(new DxfLine(lineEdge.Start, lineEdge.End));
                    }
                    else if (edge is DxfHatch.BoundaryPath.SplineEdge)
                    {
                        var splineEdge = edge as DxfHatch.BoundaryPath.SplineEdge;
                        // The edge's degree, points, knots, weights and flags are copied into a
                        // DxfSpline, but SplineToGeoJson samples only its fit or control points.
                        DxfSpline spline = GetSpline(splineEdge);
                        geo = SplineToGeoJson(spline);
                    }
                    if (geo != null)
                    {
                        vertexes.AddRange(geo.Coordinates);
                    }
                }
            }
            return vertexes;
        }

        /// <summary>
        /// Copies a 2D hatch spline edge into a DxfSpline at Z 0. Fit points and end tangents are
        /// copied only when the edge has fit data.
        /// </summary>
        private static DxfSpline GetSpline(DxfHatch.BoundaryPath.SplineEdge entity)
        {
            DxfSpline spline = new DxfSpline();
            spline.Degree = entity.Degree;
            foreach (Point2D pt2d in entity.ControlPoints)
            {
                spline.ControlPoints.Add(new Point3D(pt2d.X, pt2d.Y, 0));
            }
            if (entity.FitPointData != null)
            {
                foreach (Point2D pt2d in entity.FitPointData.FitPoints)
                {
                    spline.FitPoints.Add(new Point3D(pt2d.X, pt2d.Y, 0));
                }
                spline.StartTangent = new Vector3D(entity.FitPointData.StartTangent.X, entity.FitPointData.StartTangent.Y, 0);
                spline.EndTangent = new Vector3D(entity.FitPointData.EndTangent.X, entity.FitPointData.EndTangent.Y, 0);
            }
            foreach (double knot in entity.Knots)
            {
                spline.Knots.Add(knot);
            }
            foreach (double weight in entity.Weights)
            {
                spline.Weights.Add(weight);
            }
            spline.IsPeriodic = entity.Periodic;
            spline.Rational = entity.Rational;
            return spline;
        }

        /// <summary>
        /// Solids and faces become one closed ring from their corner points (a solid's last two
        /// swapped). A ring is closed only when its first and last points differ.
        /// </summary>
        private Polygon SolidToGeoJson(DxfSolid entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var vertex in entity.Points)
            {
                coords.Add(new CoordinateZ(vertex.X, vertex.Y, vertex.Z));
            }
            // A solid's third and fourth corners are stored crosswise, so the ring runs 1, 2, 4, 3.
            if (coords.Count == 4)
                coords.Reverse(2, 2);
            if (coords.Count < 3)
                return null;
            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// Unlike SolidToGeoJson, the face's points are used in their stored order.
        /// </summary>
        private Polygon Face3DToGeoJson(Dxf3DFace entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var vertex in entity.Points)
            {
                coords.Add(new CoordinateZ(vertex.X, vertex.Y, vertex.Z));
            }
            if (coords.Count < 3)
                return null;
            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// All mesh vertices, in stored order, form one ring. Face definitions are not read, so the
        /// outline follows vertex order rather than any face edge.
        /// </summary>
        private Polygon PolyfaceMeshToGeoJson(DxfPolyfaceMesh entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var vtx in entity.Vertices)
            {
                coords.Add(new CoordinateZ(vtx.X, vtx.Y, vtx.Z));
            }
            if (coords.Count < 3)
                return null;
            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// The vertex grid is read row by row into one ring. Example: a 2 × 3 grid gives [0,0],
        /// [0,1], [0,2], [1,0], [1,1], [1,2], then [0,0] again to close it.
        /// </summary>
        private Polygon PolygonMeshToGeoJson(DxfPolygonMesh entity)
        {
            List<Coordinate> coords = new List<Coordinate>();
            DxfVertex3D[,] vertices = entity.Vertices;
            int num = vertices.GetUpperBound(0);
            int num2 = vertices.GetUpperBound(1);
            for (int i = vertices.GetLowerBound(0); i <= num; i++)
            {
                for (int j = vertices.GetLowerBound(1); j <= num2; j++)
                {
                    DxfVertex3D vertex = vertices[i, j];
                    coords.Add(new CoordinateZ(vertex.X, vertex.Y, vertex.Z));
                }
            }

            if (coords.Count < 3)
                return null;
            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// Placed at AlignmentPoint1, with Z; the text itself goes into the attributes through
        /// extendToGeoJson.
        /// </summary>
        private Point TextToGeoJson(DxfText entity)
        {
            return new Point(entity.AlignmentPoint1.X, entity.AlignmentPoint1.Y, entity.AlignmentPoint1.Z);
        }

        /// <summary>
        /// Placed at the MText insertion point, with Z.
        /// </summary>
        private Point MTextToGeoJson(DxfMText entity)
        {
            return new Point(entity.InsertionPoint.X, entity.InsertionPoint.Y, entity.InsertionPoint.Z);
        }

        /// <summary>
        /// Douglas–Peucker thinning, with a tolerance that depends only on whether the first and
        /// last points look geographic. Null gives null, and fewer than two points are returned as
        /// they are. Douglas–Peucker keeps both end points, so a closed ring stays closed.
        /// </summary>
        private Coordinate[] SimplifyCoords(List<Coordinate> points)
        {
            if (points == null)
                return null;
            if (points.Count < 2)
                return points.ToArray();

            double tolerance = coordinateDistance(points[0], points[points.Count - 1]);
            Coordinate[] coords = DouglasPeuckerLineSimplifier.Simplify(points.ToArray(), tolerance);
            return coords;
        }

        /// <summary>
        /// Picks a spline's sample count from the length of its point path and the SplinePrecision
        /// setting. A length of at most ten times the setting switches the segment length to 1.
        /// Example with SplinePrecision 0.5: length 3 goes to segment 1, which gives 100 points.
        /// Length 12 keeps segment 0.5, which gives 24 points. Length 0, as for a spline with no
        /// points, gives 100.
        /// </summary>
        private int GetVertexCountOf(double plinetotalLength)
        {
            double defaultPrecision = Settings.Default.SplinePrecision;
            if (plinetotalLength <= defaultPrecision * 10)
                defaultPrecision = 1;

            return GetVertexCountOf(plinetotalLength, defaultPrecision);
        }

        /// <summary>
        /// Length divided by segment length, rounded by Convert.ToInt32 with halves going to the
        /// even number. A length of at most ten segments gives 100 instead.
        /// </summary>
        private int GetVertexCountOf(double a, double seglen)
        {
            if (a <= seglen * 10) return 100; //避免特例，必须返回小于double的最大精度
            return Convert.ToInt32(a / seglen);
        }

        /// <summary>
        /// Length of the straight path through the points, in the order given.
        /// </summary>
        private double CalculateCoordinateLength(List<Point3D> points)
        {
            var coordinates = new List<Coordinate>();
            points.ForEach(p => coordinates.Add(new CoordinateZ(p.X, p.Y, p.Z)));
            return new LineString(coordinates.ToArray()).Length;
        }

        /// <summary>
        /// Returns a fixed tolerance, not a distance: 0.0004 when X and Y of both points pass
        /// CoordTrans.IsGeographicCoordinate, otherwise 0.04.
        /// </summary>
        private double coordinateDistance(Coordinate c1, Coordinate c2)
        {
            if (CoordTrans.IsGeographicCoordinate(new Coordinate(c1.X, c1.Y)) && CoordTrans.IsGeographicCoordinate(new Coordinate(c2.X, c2.Y)))
                return 0.0004;
            else
                return 0.04;
        }


        /// <summary>
        /// Rotates clockwise by angle, in radians, about the pivot in X and Y, and returns a 2D
        /// coordinate. InsertToGeoJson passes −Rotation, which turns points counter-clockwise.
        /// Example: pivot (0,0), point (1,0) and angle −π/2 give (0,1).
        /// </summary>
        Coordinate RotateCoord(Point3D Pivot, Coordinate coord, double angle)
        {
            double ang = angle;
            double t1 = (coord.X - Pivot.X) * Math.Cos(ang) + (coord.Y - Pivot.Y) * Math.Sin(ang) + Pivot.X;
            double t2 = -(coord.X - Pivot.X) * Math.Sin(ang) + (coord.Y - Pivot.Y) * Math.Cos(ang) + Pivot.Y;
            return new Coordinate(t1, t2);
        }
    }

}
