/*
 * Converts the entities of a DXF model, read through the WW.Cad library, into NetTopologySuite
 * features grouped into feature layers. ReadDxfModel walks the layers and passes each layer's
 * entities to ReadEntities. ReadEntities expands block inserts through ReadInsert and sends every
 * other entity to ReadEntity, which picks a geometry reader by entity type in ReadGeometries and
 * pairs each geometry with attributes from ReadAttributes. Curved shapes such as circles, arcs,
 * ellipses, splines and bulged polyline segments are sampled into points and thinned by Simplify.
 * Hatches are rebuilt as polygons from their boundary paths. An exception from reading an entity
 * or block is written to the shared log collection and the read goes on.
 */
using System;
using WW.Cad.Model;
using WW.Cad.Drawing;
using WW.Cad.Base;
using WW.Cad.Drawing.GDI;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Collections.Generic;
using WW.Drawing;
using WW.Math;
using WW.Math.Geometry;
using NetTopologySuite.Geometries;
using Point = NetTopologySuite.Geometries.Point;
using NetTopologySuite.Features;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.CoordinateSystems;
using VeldaVia.Coord;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Simplify;

namespace VeldaVia.IO
{
    /// <summary>
    /// Its only state is the log collection, so one instance can read several models in turn, with
    /// all their log entries going into the same collection.
    /// </summary>
    class CadReaderHelper
    {
        /// <summary>
        /// Receives the info, warning and error entries from every reader in this class. It is
        /// created once in the constructor and nothing here clears it, so entries from successive
        /// ReadDxfModel calls pile up.
        /// </summary>
        private LogCollection _logs;

        public CadReaderHelper()
        {
            _logs = new LogCollection();
        }

        /// <summary>
        /// Returns the same collection instance the readers write to, not a copy.
        /// </summary>
        public LogCollection Logs
        {
            get { return _logs; }
        }

        /// <summary>
        /// Builds one feature layer per layer and geometry type. A layer whose entities give no
        /// features adds nothing to the result. Exceptions from Common.CreateFeatureLayer are not
        /// caught here.
        /// </summary>
        public FeatureLayerCollection ReadDxfModel(DxfModel model)
        {
            FeatureLayerCollection ret = new FeatureLayerCollection();
            foreach (DxfLayer layer in model.Layers)
            {
                // Entities are matched to the layer by comparing layer references. The query is
                // deferred, so it is run once by Count() in the log message and again when
                // ReadEntities enumerates it.
                var entities = model.Entities.Where(m => m.Layer == layer);

                _logs.Add(new Log(layer.Name, null, "Begin read layer: " + layer.Name + ", entity count: " + entities.Count(), LogLevel.Info));
                var features = ReadEntities(entities);
                // Features are split by OGC geometry type, because each feature layer holds a
                // single geometry type.
                var tmpList = features.GroupBy(m => m.Geometry.OgcGeometryType);
                int geometryCount = tmpList.Count();
                // An empty grouping means no entity on this layer gave a geometry, so the layer is
                // skipped and has no end log entry.
                if (geometryCount == 0) 
                    continue;
                
                foreach (var list in tmpList)
                {
                    if (list == null || list.Count() == 0) 
                        continue;
                    string layerName = string.Empty;
                    // A layer with one geometry type keeps its name, and the type is appended only
                    // when types are mixed. For example, a layer "Roads" holding only LineStrings
                    // gives "Roads", while one holding LineStrings and Polygons gives
                    // "Roads_LineString" and "Roads_Polygon".
                    if (geometryCount == 1)
                        layerName = layer.Name;
                    else
                        layerName = layer.Name + "_" + list.FirstOrDefault().Geometry.OgcGeometryType.ToString();

                    var fl = Common.CreateFeatureLayer(layerName, list, _logs);
                    ret.FeatureLayers.Add(fl);
                }

                // The end message gives the number of features produced. It can differ from the
                // entity count in the begin message, because one insert can yield many features
                // and an entity that fails yields none.
                _logs.AddLog(layer.Name, null, "End read layer: " + layer.Name + ", entity count: " + features.Count, LogLevel.Info);
            }

            return ret;
        }

        /// <summary>
        /// Turns a sequence of entities into features. It is also called recursively by ReadInsert
        /// for block contents, so nested inserts are expanded depth first. A failing entity is
        /// logged and skipped, so the result may be shorter than the input.
        /// </summary>
        private List<Feature> ReadEntities(IEnumerable<DxfEntity> entities)
        {
            List<Feature> ret = new List<Feature>();

            foreach (DxfEntity entity in entities)
            {
                // Attribute definitions belong to block templates. They are skipped so a
                // template's text is not output as a feature. The insert's own attribute values
                // are read in ReadInsert.
                if (entity is DxfAttributeDefinition)
                    continue;
                // When ReadInsertAsPoint is set, inserts take the else branch instead, and
                // ReadGeometries turns each into a single point at its insertion point.
                if (entity is DxfInsert && !Settings.Default.ReadInsertAsPoint)
                {
                    DxfInsert insert = entity as DxfInsert;
                    List<Feature> blockFeatures  = null;
                    
                    try
                    {
                        blockFeatures = ReadInsert(insert);
                    }
                    catch(Exception ex)
                    {
                        // An exception anywhere in the block's expansion drops the whole insert,
                        // so none of its features are returned.
                        _logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Handle block fault!", ex, LogLevel.Error);
                        continue;
                    }

                    // The table starts out empty, so if reading the extended data fails, the
                    // block's features are still kept, just without the insert's attributes.
                    IAttributesTable atts = new AttributesTable();
                    try
                    {
                        atts = ReadAttributes(entity);
                    }
                    catch (Exception ex)
                    {
                        _logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Read block's extended data fault!", ex, LogLevel.Error);
                    }
                    
                    if (blockFeatures != null)
                    {
                        foreach (var f in blockFeatures)
                        {
                            // Attributes of the insert override same-named attributes on each
                            // block feature. Since ReadAttributes always adds "layer", every
                            // feature of the block ends up tagged with the insert's layer name and
                            // not its own.
                            foreach (var name in atts.GetNames())
                            {
                                if(f.Attributes.Exists(name))
                                    f.Attributes[name] = atts[name];
                                else
                                    f.Attributes.AddAttribute(name, atts[name]);
                            }
                        }
                        ret.AddRange(blockFeatures);
                    }

                }
                else
                {
                    List<Feature> features = ReadEntity(entity);
                    if (features != null)
                        ret.AddRange(features);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns null, never an empty list, both when the geometry read throws and when no
        /// geometry comes back. The caller treats these two cases the same way.
        /// </summary>
        private List<Feature> ReadEntity(DxfEntity entity)
        {
            List<Geometry> geos = null;
            try
            {
                geos = ReadGeometries(entity);
            }
            catch(Exception ex)
            {
                _logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Read entity " + entity.EntityType + " fault!", ex, LogLevel.Error);
                return null;
            }

            // An empty list is what ReadGeometries returns for entity types it has no reader for,
            // and also for readers that return null, such as a circle too small to form a ring.
            if (geos == null || geos.Count == 0)
            {
                _logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Read none geometry from entity " + entity.EntityType + ", maybe it is unsupported entity!", LogLevel.Warning);
                return null;
            }
            
            // An exception while reading attributes is logged, but the geometries are still
            // output, with an empty table.
            IAttributesTable attTbl = new AttributesTable();
            try
            {
                attTbl = ReadAttributes(entity);
            }
            catch(Exception ex)
            {
                _logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "Read entity " + entity.EntityType + ", the attribute table fault!", ex, LogLevel.Error);
            }

            var features = new List<Feature>();
            // The one table is passed to every feature built from this entity, for example to each
            // polygon of a hatch read as a multipolygon.
            geos.ForEach(geo => features.Add(new Feature(geo, attTbl)));

            return features;
        }

        /// <summary>
        /// Flattens the geometries of several entities. It is used for a hatch's associative
        /// boundary objects. Exceptions are not caught here, so they reach ReadEntity through
        /// ReadHatch and are logged against the hatch.
        /// </summary>
        private List<Geometry> ReadGeometries(ActiveList<DxfEntity> entities)
        {
            List<Geometry> ret = new List<Geometry>();

            foreach (DxfEntity entity in entities)
                ret.AddRange(ReadGeometries(entity));

            return ret;
        }

        /// <summary>
        /// Chooses one reader by testing types in order, and the first match wins. An insert
        /// reaches this method only when ReadInsertAsPoint is set. Any other type not listed gives
        /// an empty list.
        /// </summary>
        private List<Geometry> ReadGeometries(DxfEntity entity)
        {
            var ret = new List<Geometry>();
            Geometry geo = null;
            List<Geometry> geos = null;
            if (entity is DxfPoint) 
                geo = ReadPoint(entity as DxfPoint);
            else if (entity is DxfLine) 
                geo = ReadLine(entity as DxfLine);
            else if (entity is DxfXLine)
                geo = ReadXLine(entity as DxfXLine);
            else if (entity is DxfRay)
                geo = ReadRay(entity as DxfRay);
            else if (entity is DxfMLine)
                geo = ReadMLine(entity as DxfMLine);
            else if (entity is DxfLeader)
                geo = ReadLeader(entity as DxfLeader);
            else if (entity is DxfArc) 
                geo = ReadArc(entity as DxfArc);
            else if (entity is DxfCircle)
                geo = ReadCircle(entity as DxfCircle, Settings.Default.CirclePrecision);
            else if (entity is DxfEllipse) 
                geo = ReadEllipse(entity as DxfEllipse);
            else if (entity is DxfPolyline2D) 
                geo = ReadPolyline2D(entity as DxfPolyline2D);
            else if (entity is DxfPolyline2DSpline) 
                geo = ReadPolyline2DSpline(entity as DxfPolyline2DSpline);
            else if (entity is DxfPolyline3D) 
                geo = ReadPolyline3D(entity as DxfPolyline3D);
            else if (entity is DxfPolyline3DSpline) 
                geo = ReadPolyline3DSpline(entity as DxfPolyline3DSpline);
            else if (entity is DxfLwPolyline) 
                geo = ReadLwPolyline(entity as DxfLwPolyline);
            else if (entity is DxfSolid) 
                geo = ReadSolid(entity as DxfSolid);
            else if (entity is Dxf3DFace) 
                geo = Read3DFace(entity as Dxf3DFace);
            else if (entity is DxfPolyfaceMesh) 
                geo = ReadPolyfaceMesh(entity as DxfPolyfaceMesh);
            else if (entity is DxfPolygonMesh) 
                geo = ReadPolygonMesh(entity as DxfPolygonMesh);
            else if (entity is DxfText) 
                geo = ReadText(entity as DxfText);
            else if (entity is DxfMText) 
                geo = ReadMText(entity as DxfMText);
            else if (entity is DxfSpline) 
                geo = ReadSpline(entity as DxfSpline);
            else if (entity is DxfHatch) 
                geo = ReadHatch(entity as DxfHatch);
            else if (entity is DxfInsert && Settings.Default.ReadInsertAsPoint)
                geo = ReadInsertAsPoint(entity as DxfInsert);

            if (geo != null)
                ret.Add(geo);
            else if (geos != null)
            {
                for (int i = 0; i < geos.Count; i++)
                {
                    geo = geos[i];
                    if (geo != null)
                        ret.Add(geo);
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds the attribute table for one entity from four sources, in this order: extended
        /// data, text content, the polyline elevation, and the layer name.
        /// </summary>
        private IAttributesTable ReadAttributes(DxfEntity entity)
        {
            IAttributesTable ret = new AttributesTable();

            // Each extended data application becomes one attribute named after its AppId, and only
            // its first value is used. For example, an application with the values "A", 3 and 4.5
            // becomes a single attribute whose value is "A".
            foreach (WW.Cad.Model.DxfExtendedData extendedDataApplication in entity.ExtendedDataCollection)
            {
                if (extendedDataApplication.Values.Count > 0)
                {
                    object value = null;
                    if (extendedDataApplication.Values.Count > 0)
                    {
                        // Values of types that ParseExtendedData does not handle come back as null
                        // and give no attribute.
                        value = ParseExtendedData(extendedDataApplication.Values[0]);
                        if (value != null && extendedDataApplication.AppId != null)
                            ret.AddAttribute(extendedDataApplication.AppId.Name, value);
                    }
                }
            }

            // The text content fills the configured text field only if extended data has not
            // already supplied an attribute with that name.
            string name = Settings.Default.TextStringFieldName;
            if (!ret.Exists(name))
            {
                if (entity is DxfText)
                    ret.AddAttribute(name, ((DxfText)entity).Text);
                else if (entity is DxfMText)
                    ret.AddAttribute(name, ((DxfMText)entity).Text);
                else if (entity is DxfAttribute)
                    ret.AddAttribute(name, ((DxfAttribute)entity).Text);
            }

            // The polyline's elevation is stored as an attribute because ReadLwPolyline builds its
            // coordinates from the exploded segments and not from this value. The field is named
            // "h" unless a non-blank name is set in the settings.
            if (entity is DxfLwPolyline)
            {
                string elevationName = "h";
                if (!string.IsNullOrWhiteSpace(Settings.Default.ElevationFieldName))
                    elevationName = Settings.Default.ElevationFieldName;
                ret.AddAttribute(elevationName, ((DxfLwPolyline)entity).Elevation);
            }

            // The layer name is added after all other sources, under the fixed key "layer".
            ret.AddAttribute("layer", entity.Layer.Name);
            
            return ret;
        }

        /// <summary>
        /// Unwraps the string, distance, double, 16-bit and 32-bit integer values of extended data
        /// into plain objects. Every other kind returns null, which makes ReadAttributes leave it
        /// out.
        /// </summary>
        private object ParseExtendedData(object obj)
        {
            if (obj is DxfExtendedData.String)
                return (obj as DxfExtendedData.String).Value;
            else if (obj is DxfExtendedData.Distance)
                return (obj as DxfExtendedData.Distance).Value;
            else if (obj is DxfExtendedData.Double)
                return (obj as DxfExtendedData.Double).Value;
            else if (obj is DxfExtendedData.Int16)
                return (obj as DxfExtendedData.Int16).Value;
            else if (obj is DxfExtendedData.Int32)
                return (obj as DxfExtendedData.Int32).Value;
            else
                return null;
        }

        /// <summary>
        /// Keeps the point's Z value. Several other readers return 2D coordinates instead.
        /// </summary>
        private Point ReadPoint(DxfPoint point)
        {
            return new Point(point.Position.X, point.Position.Y, point.Position.Z);
        }

        /// <summary>
        /// Emits a two-point line that keeps the Z of both ends. ReadLwPolyline and ReadEdges reuse
        /// it for straight segments.
        /// </summary>
        private LineString ReadLine(DxfLine line)
        {
            var coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(line.Start.X, line.Start.Y, line.Start.Z));
            coords.Add(new CoordinateZ(line.End.X, line.End.Y, line.End.Z));
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// An infinite construction line cannot be stored, so it is cut to a segment from its start
        /// point to start point plus Direction. The segment's length is the length of the direction
        /// vector.
        /// </summary>
        private LineString ReadXLine(DxfXLine xline)
        {
            var coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(xline.StartPoint.X, xline.StartPoint.Y, xline.StartPoint.Z));
            var end = xline.StartPoint + xline.Direction;
            coords.Add(new CoordinateZ(end.X, end.Y, end.Z));
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// A ray is handled the same way as an xline: the segment ends at StartPoint plus
        /// Direction.
        /// </summary>
        private LineString ReadRay(DxfRay ray)
        {
            var coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(ray.StartPoint.X, ray.StartPoint.Y, ray.StartPoint.Z));
            var end = ray.StartPoint + ray.Direction;
            coords.Add(new CoordinateZ(end.X, end.Y, end.Z));
            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Uses only the segment positions, so the width of the multiline is lost.
        /// </summary>
        private Geometry ReadMLine(DxfMLine mline)
        {
            var coords = new List<Coordinate>();
            foreach (var xyz in mline.Segments)
            {
                coords.Add(new CoordinateZ(xyz.Position.X, xyz.Position.Y, xyz.Position.Z));
            }
            // A closed multiline becomes a polygon only if it has at least three positions. Its
            // first position is appended to close the ring. With fewer positions it stays a line.
            if (coords.Count > 2 && mline.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            else
                return new LineString(coords.ToArray());
        }

        /// <summary>
        /// The leader's vertices become a line in stored order. The arrowhead and any annotation
        /// are not included.
        /// </summary>
        private LineString ReadLeader(DxfLeader leader)
        {
            var coords = new List<Coordinate>();
            foreach (var point in leader.Vertices)
            {
                coords.Add(new CoordinateZ(point.X, point.Y, point.Z));
            }
            return new LineString(coords.ToArray());
        }


        /// <summary>
        /// Samples the circle into a closed ring. The precision comes from
        /// Settings.Default.CirclePrecision when called from ReadGeometries, and it is raised to at
        /// least 36 samples.
        /// </summary>
        private Polygon ReadCircle(DxfCircle circle, int precision = 360)
        {
            if (precision < 36)
                precision = 36;

            var coords = new List<Coordinate>();
            // This is the angular step in radians. For example, a precision of 36 gives 2π/36,
            // which is a step of 10 degrees.
            var dist = (2 * Math.PI) / precision;
            for (int i = 0; i < precision; i++)
            {
                // With the swapped sin and cos, each coordinate works out to (cx - r·sin θ, cy +
                // r·cos θ). Sampling therefore starts at the top of the circle and runs
                // counterclockwise. Z is always 0, so the center's Z is dropped.
                double x = circle.Radius * Math.Sin(Math.PI / 2 + dist * i);
                double y = circle.Radius * Math.Cos(Math.PI / 2 + dist * i);

                coords.Add(new CoordinateZ(y + circle.Center.X, x + circle.Center.Y, 0));
            }

            //closed it
            coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
            // Simplify is described above its method. Here its result is used only if it keeps at
            // least 36 points, so small circles keep every sample.
            var simplifiedCoords = Simplify(coords);
            if (simplifiedCoords == null || simplifiedCoords.Length < 36)
                simplifiedCoords = coords.ToArray();
            // A LinearRing needs at least four coordinates, counting the repeated closing point.
            // With fewer, the method returns null, and ReadEntity then logs that no geometry was
            // read.
            if (simplifiedCoords.Length > 3)
                return new Polygon(new LinearRing(simplifiedCoords));
            else
                return null;
        }

        /// <summary>
        /// Samples the elliptical arc between StartParameter and EndParameter. The step is one
        /// degree of parameter unless a precision is given, in which case the sweep is split into
        /// that many steps.
        /// </summary>
        private Geometry ReadEllipse(DxfEllipse ellipse, int? precision = null)
        {
            var coords = new List<Coordinate>();
            // Parameters are truncated to whole degrees, so fractional parts are lost. An arc whose
            // start is above its end runs through zero, so the end is taken a turn on.
            int start = (int)(ellipse.StartParameter * (180 / System.Math.PI));
            // For example, a start of π/2 and an end of 0 give a start of 90 and an end of 0.
            // Because 90 is greater than 0, the end becomes 360. The sweep is then 270, and the
            // loop samples i = 90 through 359.
            int end = (int)(ellipse.EndParameter * (180 / System.Math.PI));
            if (start > end)
                end += 360;
            // After the adjustment above, end is never below start, so the sweep here lies between
            // 0 and 360. Exactly 360 is what marks a full ellipse, which is closed and returned as
            // a polygon.
            double angle = GetAngle(start, end);
            double step = 1;
            if (precision != null)
                step = angle / (double)precision;
            // GetPoint takes a parameter in radians, so each degree value is converted back before
            // it is sampled. The loop stops before end, so the closing point is only added for a
            // full ellipse.
            for (double i = start; i < end; i += step)
            {
                var point = ellipse.GetPoint(i * (System.Math.PI / 180));
                coords.Add(new CoordinateZ(point.X, point.Y, point.Z));
            }
            // One point or none means the sweep is less than one step, for example when both
            // parameters round to the same whole degree.
            if (coords.Count > 1)
            {
                //close it
                if (angle == 360)
                    coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                // The same fallback to unsimplified points as in ReadCircle applies. A partial arc
                // is returned as a line, and a full ellipse as a polygon.
                var simplifiedCoords = Simplify(coords);
                if (simplifiedCoords == null || simplifiedCoords.Length < 36)
                    simplifiedCoords = coords.ToArray();
                if (angle == 360)
                {
                    if (simplifiedCoords.Length > 3)
                        return new Polygon(new LinearRing(simplifiedCoords));
                    else
                        return null;
                }
                else
                {
                    if (simplifiedCoords.Length > 1)
                        return new LineString(simplifiedCoords);
                    else
                        return null;
                }
            }
            else
            {
                // This fallback returns a two-point 2D line from the exact start point to the
                // exact end point, taken straight from the radian parameters. Z is not kept.
                var point = ellipse.GetPoint(ellipse.StartParameter);
                coords.Add(new Coordinate(point.X, point.Y));
                point = ellipse.GetPoint(ellipse.EndParameter);
                coords.Add(new Coordinate(point.X, point.Y));
                return new LineString(coords.ToArray());
            }
        }

        /// <summary>
        /// Returns the sweep from start to end in degrees, adding a turn when the result is
        /// negative. For example, a start of 350 and an end of 10 give -340 + 360 = 20.
        /// </summary>
        private static double GetAngle(double startAngle, double endAngle)
        {
            double angle = endAngle - startAngle;
            if (angle < 0)
                angle += 360;
            return angle;
        }

        /// <summary>
        /// Builds a closed ring for an ellipse using its own parametric formula, with angles in
        /// degrees. The precision is raised to at least 36.
        /// </summary>
        private Polygon ReadEllipse1(DxfEllipse ellipse, int precision = 360)
        {
            //going to be angle not radians.
            if (precision < 36)
                precision = 36;

            var coords = new List<Coordinate>();
            double ratio = 0;
            // Because ratio is fixed at 0, the rotation is 0, sinRotate is 0 and cosRotate is 1.
            // The formulas below therefore reduce to x = 0.5·xC·cos θ and y = 0.5·yC·sin θ.
            double rotate = ratio * (Math.PI / 180);
            double sinRotate = Math.Sin(rotate);
            double cosRotate = Math.Cos(rotate);

            // The minor axis vector v is built from MajorAxisEndPoint rotated a quarter turn and
            // scaled by the ratio.
            var h = ellipse.MajorAxisEndPoint;
            var v = new WW.Math.Vector3D(-ellipse.MajorAxisEndPoint.Y * ellipse.MinorToMajorRatio, ellipse.MajorAxisEndPoint.X * ellipse.MinorToMajorRatio, 0);
            
            // xC is twice the distance from Center to MajorAxisEndPoint, multiplied by π/180. yC
            // is xC scaled by MinorToMajorRatio.
            double xC = Math.Sqrt((ellipse.Center.X - h.X) * (ellipse.Center.X - h.X) + (ellipse.Center.Y - h.Y) * (ellipse.Center.Y - h.Y)) * 2 * (Math.PI / 180);
            double yC = xC * ellipse.MinorToMajorRatio;
            double start = ellipse.StartParameter * (180 / Math.PI);
            double end = ellipse.EndParameter * (180 / Math.PI);

            // The full-ellipse branch runs only when the start and end, converted to degrees, add
            // up to exactly 360, for example 0 and 360.
            bool isFullCircle = (start + end) == 360; 
            if (isFullCircle)
            {
                Point center = new Point(ellipse.Center.X, ellipse.Center.Y);
                // The step uses integer division. A precision of 360 steps 1 degree, and a
                // precision of 100 steps 3 degrees, which gives 120 points.
                for (int i = 0; i < 360; i += 360/precision)
                {
                    var r = i * (Math.PI / 180);
                    double sinTheta = Math.Sin(r);
                    double cosTheta = Math.Cos(r);
                    // para formulation
                    double x = (0.5 * ((xC * cosTheta * cosRotate) - (yC * sinTheta * sinRotate)));
                    double y = (0.5 * ((xC * cosTheta * sinRotate) + (yC * sinTheta * cosRotate)));

                    coords.Add(new Coordinate(center.X + x, center.Y + y));
                }
            }
            else
            {                
                // A partial ellipse gets precision + 1 samples spread evenly from start to end,
                // and each sample is placed by PointFromEllipse.
                for (int i = 0; i <= precision; i++)
                {
                    double u = start + (double)i * (end - start) / (double)precision;
                    coords.Add(this.PointFromEllipse(ellipse, u));
                }
            }

            //close it
            coords.Add(new Coordinate(coords[0].X, coords[0].Y));
            var simplifiedCoords = Simplify(coords);
            if (simplifiedCoords == null || simplifiedCoords.Length < 36)
                simplifiedCoords = coords.ToArray();
            if (simplifiedCoords.Length > 3)
                return new Polygon(new LinearRing(simplifiedCoords));
            else
                return null;
        }

        /// <summary>
        /// Places a point at a polar angle in degrees on an axis-aligned ellipse around Center. The
        /// semi-major axis a is |MajorAxisEndPoint.X| and the semi-minor axis b is
        /// a·MinorToMajorRatio. All values pass through float.
        /// </summary>
        private Coordinate PointFromEllipse(DxfEllipse ellipse, double degrees)
        {
            // Not just RADIUS
            Point center = new Point((float)ellipse.Center.X, (float)ellipse.Center.Y);
            float theta = (float)(degrees * (Math.PI / 180));
            double angle = 0;
            double checkRatio = ellipse.MajorAxisEndPoint.X;            
            angle = Math.Abs(checkRatio);
            float a = (float)angle;
            float b = (float)(angle * ellipse.MinorToMajorRatio);
            // This is the eccentricity e = sqrt(1 - b²/a²). For example, a = 2 and b = 1 give e² =
            // 0.75.
            float oneOverRoot = (float)Math.Sqrt(1 - ((b * b) / (a * a)));
            // This is the polar radius r = b / sqrt(1 - e²·cos²θ), measured from the center. With
            // a = 2 and b = 1, θ = 0 gives 1/sqrt(0.25) = 2, and θ = 90° gives 1.
            float r = b / (float)Math.Sqrt(1 - oneOverRoot * oneOverRoot * Math.Pow(Math.Cos(theta), 2));
            Coordinate coord = new Coordinate(center.X + r * (float)Math.Cos(theta), center.Y + r * (float)Math.Sin(theta));
            return coord;
        }

        /// <summary>
        /// Samples a circular arc with angles in radians, from StartAngle counterclockwise to
        /// EndAngle. The result is 2D, so the center's Z is dropped.
        /// </summary>
        private LineString ReadArc(DxfArc arc, int precision = 0)
        {
            double start = arc.StartAngle;
            double end = arc.EndAngle;

            // If no precision is given, there is one segment per degree of sweep, with at least
            // 10. For example, an arc from 0 to π/2 gets 90 segments, which is 91 points.
            if (precision < 2)
            {
                precision = (int)System.Math.Abs(arc.EndAngle * (180 / System.Math.PI) - arc.StartAngle * (180 / System.Math.PI));
                if (precision < 10)
                    precision = 10;
                if (start > end)
                    precision = 360 - precision;
            }
            
            
            var coords = new List<Coordinate>();
            double dist;
            // If start is above end, the arc crosses angle 0, so a full turn is added to the
            // sweep. For example, start 350° and end 10° give a precision of 360 - 340 = 20 and
            // steps of 1°.
            if (start <= end)
                dist = (end - start) / precision;
            else
                dist = (2 * System.Math.PI + (end - start)) / precision;
            for (int i = 0; i <= precision; i++)
            {
                // Each point is (cx + r·cos α, cy + r·sin α). The variable named y holds the
                // cosine term that goes into X.
                double x = arc.Radius * System.Math.Sin(start + dist * i);
                double y = arc.Radius * System.Math.Cos(start + dist * i);
                coords.Add(new Coordinate(y + arc.Center.X, x + arc.Center.Y));
            }
            // The result is not closed, so it becomes a line. Fewer than 36 simplified points
            // falls back to all samples.
            var simplifiedCoords = Simplify(coords);
            if (simplifiedCoords == null || simplifiedCoords.Length < 36)
                simplifiedCoords = coords.ToArray();
            if (simplifiedCoords.Length > 1)
                return new LineString(simplifiedCoords);
            else
                return null;
        }

        /// <summary>
        /// Adjusts the angles of an arc from BulgeToArc or ExplodeIntoLinesAndArcs so the arc's
        /// points follow the bulge's direction. The arc passed in is changed in place.
        /// </summary>
        private LineString ReadArcByBulge(DxfArc arc, double bulge)
        {
            // Negative angles are moved into 0 to 2π by adding a turn, so the start-above-end test
            // in ReadArc sees consistent values.
            if (arc.StartAngle < 0)
                arc.StartAngle = 2 * Math.PI + arc.StartAngle;
            if (arc.EndAngle < 0)
                arc.EndAngle = 2 * Math.PI + arc.EndAngle;

            // For a negative bulge the start and end angles are swapped before sampling, and the
            // sampled points are reversed afterwards. The points then run from the swapped end
            // back to the swapped start.
            if (bulge < 0)
            {
                double tmp = arc.StartAngle;
                arc.StartAngle = arc.EndAngle;
                arc.EndAngle = tmp;
            }
            var ls = ReadArc(arc);
            var coords = ls.Coordinates;
            if (bulge < 0)
                coords = Enumerable.Reverse(coords).ToArray();

            return new LineString(coords);
        }

        /// <summary>
        /// Copies the vertices and their bulges into a temporary lightweight polyline so the bulge
        /// handling in ReadLwPolyline is reused. Only X and Y are copied, so vertex Z is dropped.
        /// </summary>
        private Geometry ReadPolyline2D(DxfPolyline2D polyline2D)
        {
            var lwpolyline = new DxfLwPolyline();
            lwpolyline.Closed = polyline2D.Closed;

            foreach (WW.Cad.Model.Entities.DxfVertex2D vertex2D in polyline2D.Vertices)
            {
                lwpolyline.Vertices.Add(new DxfLwPolyline.Vertex(new Point2D(vertex2D.X, vertex2D.Y), vertex2D.Bulge));
            }

            return ReadLwPolyline(lwpolyline);
        }

        /// <summary>
        /// Uses the spline's approximation points, not its control vertices, so the result follows
        /// the curve the polyline shows.
        /// </summary>
        private Geometry ReadPolyline2DSpline(DxfPolyline2DSpline polyline)
        {
            var lwpolyline = new DxfLwPolyline();
            lwpolyline.Closed = polyline.Closed;

            foreach (WW.Cad.Model.Entities.DxfVertex2D vertex2D in polyline.ApproximationPoints)
            {
                lwpolyline.Vertices.Add(new DxfLwPolyline.Vertex(new Point2D(vertex2D.X, vertex2D.Y), vertex2D.Bulge));
            }

            return ReadLwPolyline(lwpolyline);
        }

        /// <summary>
        /// Keeps each vertex's Z. A closed polyline with more than two vertices becomes a polygon
        /// by appending its first vertex.
        /// </summary>
        private Geometry ReadPolyline3D(DxfPolyline3D polyline3D)
        {
            var coords = new List<Coordinate>();

            foreach (WW.Cad.Model.Entities.DxfVertex3D vertex3D in polyline3D.Vertices)
            {
                coords.Add(new CoordinateZ(vertex3D.X, vertex3D.Y, vertex3D.Z));
            }

            if (coords.Count > 2 && polyline3D.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            else
                return new LineString(coords.ToArray());
        }

        private Geometry ReadPolyline3DSpline(DxfPolyline3DSpline polyline)
        {
            var coords = new List<Coordinate>();

            foreach (WW.Cad.Model.Entities.DxfVertex3D vertex3D in polyline.ApproximationPoints)
            {
                coords.Add(new CoordinateZ(vertex3D.X, vertex3D.Y, vertex3D.Z));
            }

            if (coords.Count > 2 && polyline.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            else
                return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Explodes the polyline into line and arc segments and joins their sampled points into one
        /// path. Segment i is matched by index to vertex i, whose bulge gives the arc's direction.
        /// </summary>
        public Geometry ReadLwPolyline(DxfLwPolyline lwPolyline)
        {
            var coords = new List<Coordinate>();

            var lines = lwPolyline.ExplodeIntoLinesAndArcs();
            // The result of the as-cast is indexed only when an arc segment is met, so a polyline
            // made only of straight segments never reads it.
            var vertices = lwPolyline.InteractionControlPoints as DxfLwPolyline.VertexCollection;
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if(line is DxfLine)
                {
                    var l = ReadLine(line as DxfLine);
                    foreach(var c in l.Coordinates)
                    {
                        // Only a point equal to the last one kept is dropped, so the shared end of
                        // one segment and start of the next are kept once, while a point the path
                        // returns to later stays.
                        if (coords.Count == 0 || !coords[coords.Count - 1].Equals(c))
                            coords.Add(c);
                    }
                }
                else if(line is DxfArc)
                {
                    // The bulge of the vertex where this segment starts decides, through
                    // ReadArcByBulge, which way the arc's points run.
                    var arc = ReadArcByBulge(line as DxfArc, vertices[i].Bulge);    
                    foreach(var c in arc.Coordinates)
                    {
                        if (coords.Count == 0 || !coords[coords.Count - 1].Equals(c))
                            coords.Add(c);
                    }
                }
            }

            // A closed polyline's last segment leads back to its first point; the first coordinate
            // is appended again only if it did not end there, because a LinearRing must be closed.
            // Fewer than three distinct points cannot form a ring, so those stay a line.
            if (coords.Count > 3 && lwPolyline.Closed)
            {
                if (!coords[0].Equals(coords[coords.Count - 1]))
                    coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            else
                return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Samples a spline into points from a NURBS curve built on its fit points or, if it has
        /// none, its control points. Only X and Y are used.
        /// </summary>
        private Geometry ReadSpline(DxfSpline spline)
        {
            var vertexes = new System.Collections.Generic.List<NurbsVertex>();
            if (spline.FitPoints != null)
            {
                foreach (WW.Math.Point3D point in spline.FitPoints)
                {
                    vertexes.Add(new NurbsVertex(point.X, point.Y, -1));
                }
            }

            // Control points are used only for a spline without fit points, as for its length.
            if (vertexes.Count == 0 && spline.ControlPoints != null)
            {
                foreach (WW.Math.Point3D point in spline.ControlPoints)
                {
                    vertexes.Add(new NurbsVertex(point.X, point.Y, -1));
                }
            }

            // Degree is capped by the vertex count, so a curve with two points has degree 2.
            int degree = 3;
            if (vertexes.Count < degree)
                degree = vertexes.Count;
            NurbsCurve curve = new NurbsCurve(vertexes, degree);

            // The length of the polyline through the same points that built the curve sets the
            // number of samples.
            double length = 0;
            if (spline.FitPoints != null && spline.FitPoints.Count > 0)
                length = GetLength(spline.FitPoints);
            else if (spline.ControlPoints != null && spline.ControlPoints.Count > 0)
                length = GetLength(spline.ControlPoints);
            // Simplify and its fallback work as in ReadCircle. A closed spline with more than two
            // simplified points becomes a polygon.
            var coords = curve.PolygonalVertexes(GetCurvePrecision(length));
            var simplifiedCoords = Simplify(coords);
            if (simplifiedCoords == null || simplifiedCoords.Length < 36)
                simplifiedCoords = coords.ToArray();

            if (simplifiedCoords.Length > 2 && spline.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            else
            {
                if (simplifiedCoords.Length > 1)
                    return new LineString(simplifiedCoords);
                else
                    return null;
            }
        }

        /// <summary>
        /// Expands a block reference into world-space features by reading the block's entities and
        /// moving them by the insert's scale, insertion point and rotation. It returns null if the
        /// insert has no block.
        /// </summary>
        private List<Feature> ReadInsert(DxfInsert insert)
        {
            if (insert.Block == null)
                return null;

            List<Feature> ret = new List<Feature>();

            #region read Block
            // Each call reads the block's entities again and builds new geometries, so the
            // in-place edits below change only this insert's copy. A nested insert comes back
            // already placed in this block's space, and the outer transform is then applied on top
            // of it.
            var blockFeatures = ReadEntities(insert.Block.Entities);
            foreach(var f in blockFeatures)
            {
                if (f == null || f.Geometry == null)
                    continue;
                foreach (var cds in f.Geometry.Coordinates)
                {
                    // The offset from the block's base point is scaled, the insertion point is
                    // added, and the result is then rotated about that point by the negated
                    // Rotation. The order matters: scaling must happen in block space before the
                    // offset, or the offset itself would be scaled. Coordinates are changed in
                    // place, so features of the block are altered directly.
                    cds.X = insert.InsertionPoint.X + (cds.X - insert.Block.BasePoint.X) * insert.ScaleFactor.X;
                    cds.Y = insert.InsertionPoint.Y + (cds.Y - insert.Block.BasePoint.Y) * insert.ScaleFactor.Y;

                    // Z is neither scaled nor rotated. Only X and Y are copied back from the
                    // rotated point.
                    var rcds = PointRotate(insert.InsertionPoint, cds, (-insert.Rotation));
                    cds.X = rcds.X;
                    cds.Y = rcds.Y;
                }
            }

            ret.AddRange(blockFeatures);
            #endregion

            #region read attributeds
            // The insert's attribute entities are read as separate features. They do not go
            // through the block transform above.
            if (insert.Attributes != null)
            {
                ActiveList<DxfEntity> attributes = new ActiveList<DxfEntity>();

                foreach(var a in insert.Attributes)
                    attributes.Add(a);

                if (attributes.Count > 0)
                {
                    var features = ReadEntities(attributes);
                    ret.AddRange(features);
                }
            }
            #endregion
             
            return ret;
        }

        /// <summary>
        /// Used when ReadInsertAsPoint is set. The whole block is reduced to its insertion point
        /// with Z, and its contents are not read.
        /// </summary>
        private Point ReadInsertAsPoint(DxfInsert insert)
        {
            return new Point(insert.InsertionPoint.X, insert.InsertionPoint.Y, insert.InsertionPoint.Z);
        }

        /// <summary>
        /// Rebuilds a hatch as a polygon or multipolygon. External paths become shells, stored
        /// clockwise. Outermost paths that are not external become holes, stored counterclockwise.
        /// Any other path is dropped.
        /// </summary>
        private Geometry ReadHatch(DxfHatch hatch)
        {
            var external = new List<LinearRing>();
            var internals = new List<LinearRing>();
            foreach (DxfHatch.BoundaryPath path in hatch.BoundaryPaths)
            {
                Coordinate[] coords = ReadBoundaryPath(path, hatch.Associative);

                if (coords != null && coords.Length > 3)
                {
                    if (path.IsExternal)
                    {
                        LinearRing ring = new LinearRing(coords);
                        if (ring.IsCCW)
                            ring = ring.Reverse() as LinearRing;
                        external.Add(ring);
                    }
                    else if (path.IsOutermost)
                    {
                        // The hole ring is reversed whenever it is not counterclockwise, so every
                        // stored hole runs the opposite way to the shells.
                        LinearRing ring = new LinearRing(coords);
                        if (!ring.IsCCW)
                            internals.Add(ring.Reverse() as LinearRing);
                        else
                            internals.Add(ring);
                    }
                }
            }

            // A single shell takes every hole. With several shells, each takes the holes inside it,
            // and a hole inside no shell becomes a polygon of its own.
            if (external.Count == 1)
            {
                var shell = external[0];
                return new Polygon(shell, internals.ToArray());
            }
            if (external.Count > 1)
            {
                List<Polygon> polygons = new List<Polygon>();
                foreach (var ex in external)
                {
                    var shell = new Polygon(ex);
                    polygons.Add(new Polygon(ex, internals.Where(shell.Contains).ToArray()));
                }
                // A hole that lies inside two shells is added to both of them. A hole inside no
                // shell is checked against the hole lists and then added as a polygon of its own.
                foreach (var i in internals.Where(r => !polygons.Any(p => p.Holes.Contains(r))))
                {
                    polygons.Add(new Polygon(i));
                }
                MultiPolygon polygon = new MultiPolygon(polygons.ToArray());
                return polygon;
            }

            // A hatch without an external path gives null, which ReadEntity logs as a read that
            // found no geometry.
            return null;
        }

        /// <summary>
        /// Chooses a boundary source. An associative hatch uses its linked entities. Otherwise the
        /// polyline form or the edge list is used. The path is closed and then simplified.
        /// </summary>
        private Coordinate[] ReadBoundaryPath(DxfHatch.BoundaryPath boundaryPath, bool Associative)
        {
            List<Coordinate> coordinates = null;

            if (Associative)
                coordinates = ReadBoundaryObjects(boundaryPath);
            else if (boundaryPath.IsPolyline)
                coordinates = ReadPolylineData(boundaryPath.PolylineData);
            else
                coordinates = ReadEdges(boundaryPath.Edges);


            // The path is closed only if it has at least three points and its ends differ, so an
            // already closed path is not given a second closing point.
            if (coordinates.Count >= 3 && !coordinates[0].Equals(coordinates[coordinates.Count - 1]))
                coordinates.Add(new CoordinateZ(coordinates[0].X, coordinates[0].Y, coordinates[0].Z));

            // Unlike the curve readers, this uses the simplified result even when it has fewer
            // than 36 points. ReadHatch then drops any result with three or fewer points.
            return Simplify(coordinates);
        }

        /// <summary>
        /// Joins the geometries of the linked boundary entities into one path in stored order. Each
        /// piece after the first is turned to start at whichever end lies nearer the path's last
        /// point.
        /// </summary>
        private List<Coordinate> ReadBoundaryObjects(DxfHatch.BoundaryPath boundaryPath)
        {
            var ret = new List<Coordinate>();
            List<Geometry> geos = ReadGeometries(boundaryPath.BoundaryObjects);

            if (geos != null)
            {
                geos.ForEach(geo =>
                {
                    if (geo != null)
                    {
                        if (ret.Count > 0 && geo.Coordinates.Length > 1)
                        {
                            var lastP = ret[ret.Count - 1];

                            var g0 = geo.Coordinates[0];
                            var g1 = geo.Coordinates[geo.Coordinates.Length - 1];

                            var d0 = lastP.Distance(g0);
                            var d1 = lastP.Distance(g1);

                            // For example, if the last point is (0,0) and the next piece runs from
                            // (5,5) to (0,1), then d0 ≈ 7.07 is greater than d1 = 1. The piece is
                            // added reversed, so it continues from (0,1). The shared joint point
                            // can appear twice.
                            if (d0 > d1)
                                ret.AddRange(Enumerable.Reverse(geo.Coordinates));
                            else
                                ret.AddRange(geo.Coordinates);
                        }
                        else
                        {
                            ret.AddRange(geo.Coordinates);
                        }
                    }
                });
            }

            return ret;
        }

        /// <summary>
        /// Reads a polyline boundary, replacing each bulged vertex with the arc it starts. The list
        /// built first is discarded and only the list rebuilt below is returned.
        /// </summary>
        private List<Coordinate> ReadPolylineData(DxfHatch.BoundaryPath.Polyline PolylineData)
        {
            var ret = new List<Coordinate>();
            if (PolylineData != null)
            {
                foreach (var v in PolylineData.Vertices)
                {
                    ret.Add(new Coordinate(v.X, v.Y));
                }

                //close it
                if (ret.Count > 0)
                    ret.Add(new Coordinate(ret[0].X, ret[0].Y));

                bool? isCCW = null;
                if (ret.Count > 3)
                    isCCW = Orientation.IsCCW(ret.ToArray());

                // Straight vertices are added as they are. A bulged vertex adds no point of its
                // own, because the arc supplies both of its ends.
                ret = new List<Coordinate>();
                foreach (var v in PolylineData.Vertices)
                {
                    if (v != null)
                    {
                        if (v.Bulge != 0)
                        {
                            //Bugle != 0 means the edge next to the vertex is curve edge.
                            //And the value of "Bulge" is the tangent of one quarter of the included angle for this segment.

                            var point2D_1 = new DxfVertex2D(v.X, v.Y);
                            // The arc runs to the following vertex. For the last vertex it wraps
                            // to the first, so a bulged closing segment is drawn back to the
                            // start.
                            var index = PolylineData.Vertices.IndexOf(v);
                            var index1 = 0;
                            if (index < PolylineData.Vertices.Count - 1)
                                index1 = index + 1;
                            var point2D_2 = new DxfVertex2D(PolylineData.Vertices[index1].X, PolylineData.Vertices[index1].Y);

                            var arc = Common.BulgeToArc(point2D_1, point2D_2, v.Bulge);
                            var geo = ReadArcByBulge(arc, v.Bulge);
                            if (geo != null)
                            {
                                if (ret.Count > 0 && geo.Coordinates.Length > 1)
                                {
                                    var lastP = ret[ret.Count - 1];

                                    var g0 = geo.Coordinates[0];
                                    var g1 = geo.Coordinates[geo.Coordinates.Length - 1];

                                    var d0 = lastP.Distance(g0);
                                    var d1 = lastP.Distance(g1);

                                    // The arc is reversed when its far end lies nearer the last
                                    // point, as in ReadBoundaryObjects, so the path does not jump
                                    // back across the arc.
                                    if (d0 > d1)
                                        geo = new LineString(Enumerable.Reverse(geo.Coordinates).ToArray());
                                }

                                ret.AddRange(geo.Coordinates);
                            }
                        }
                        else
                        {
                            ret.Add(new Coordinate(v.X, v.Y));
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads an edge boundary. A first pass over the line edges only sets isCcw. The
        /// coordinates it collects are then discarded, and the second pass rebuilds the path from
        /// all edges in stored order.
        /// </summary>
        private List<Coordinate> ReadEdges(List<DxfHatch.BoundaryPath.Edge> edges)
        {
            var ret = new List<Coordinate>();
            if (edges != null)
            {
                #region lines
                foreach (DxfHatch.BoundaryPath.Edge edge in edges)
                {
                    if (edge != null && edge is DxfHatch.BoundaryPath.LineEdge)
                    {
                        DxfHatch.BoundaryPath.LineEdge line = edge as DxfHatch.BoundaryPath.LineEdge;
                        ret.Add(new Coordinate(line.Start.X, line.Start.Y));
                        ret.Add(new Coordinate(line.End.X, line.End.Y));
                    }
                }
                #endregion

                bool isCcw = false;
                if (ret.Count > 0)
                    ret.Add(new Coordinate(ret[0].X, ret[0].Y));
                if (ret.Count > 3)
                    isCcw = NetTopologySuite.Algorithm.Orientation.IsCCW(ret.ToArray());
                else // workaround to detmine Arc's direction
                {
                    foreach (DxfHatch.BoundaryPath.Edge edge in edges)
                    {
                        if (edge != null && edge is DxfHatch.BoundaryPath.ArcEdge)
                        {
                            isCcw = (edge as DxfHatch.BoundaryPath.ArcEdge).CounterClockWise;
                            break;
                        }
                    }
                }
                #region arcs

                // Arc, ellipse, line and spline edges are converted one by one and appended. Only
                // arc edges are turned to the nearer end, and all other kinds are appended as
                // read.
                ret = new List<Coordinate>();
                foreach (DxfHatch.BoundaryPath.Edge edge in edges)
                {
                    if (edge != null)
                    {
                        Geometry geo = null;
                        if (edge is DxfHatch.BoundaryPath.ArcEdge)
                        {
                            var arcEdge = edge as DxfHatch.BoundaryPath.ArcEdge;

                            DxfArc arc = null;
                            // A clockwise edge's angles are mirrored and swapped to give a
                            // counterclockwise arc. For example, start 30° and end 90° become 270°
                            // to 330°.
                            if (!arcEdge.CounterClockWise)
                            {
                                double startAngle = 2 * System.Math.PI - arcEdge.EndAngle;
                                double endAngle = 2 * System.Math.PI - arcEdge.StartAngle;
                                arc = new DxfArc(new WW.Math.Point3D(arcEdge.Center.X , arcEdge.Center.Y, 0), arcEdge.Radius, startAngle, endAngle);
                            }
                            else
                                arc = new DxfArc(new WW.Math.Point3D(arcEdge.Center.X, arcEdge.Center.Y, 0), arcEdge.Radius, arcEdge.StartAngle, arcEdge.EndAngle);

                            // A precision of 0 makes ReadArc pick one segment per degree of sweep,
                            // with at least 10.
                            geo = ReadArc(arc, 0);
                            if(geo != null)
                            {
                                if(ret.Count > 0 && geo.Coordinates.Length > 1)
                                {
                                    var lastP = ret[ret.Count - 1];

                                    var g0 = geo.Coordinates[0];
                                    var g1 = geo.Coordinates[geo.Coordinates.Length - 1];

                                    var d0 = lastP.Distance(g0);
                                    var d1 = lastP.Distance(g1);

                                    if (d0 > d1)
                                    {
                                        geo = new LineString(Enumerable.Reverse(geo.Coordinates).ToArray());
                                    }
                                }
                            }
                        }
                        else if(edge is DxfHatch.BoundaryPath.EllipseEdge)
                        {
                            var ellipseEdge = edge as DxfHatch.BoundaryPath.EllipseEdge;
                            // The edge's start and end become the ellipse's parameters, so a
                            // partial edge gives only its own arc. Clockwise edges are mirrored and
                            // swapped as arc edges are, and the points reversed to the edge's direction.
                            geo = ReadEllipse(new DxfEllipse(new WW.Math.Point3D(ellipseEdge.Center.X, ellipseEdge.Center.Y, 0), new WW.Math.Vector3D(ellipseEdge.MajorAxisEndPoint.X, ellipseEdge.MajorAxisEndPoint.Y, 0), ellipseEdge.MinorToMajorRatio) { StartParameter = ellipseEdge.CounterClockWise ? ellipseEdge.StartAngle : 2 * System.Math.PI - ellipseEdge.EndAngle, EndParameter = ellipseEdge.CounterClockWise ? ellipseEdge.EndAngle : 2 * System.Math.PI - ellipseEdge.StartAngle });
                            if (geo != null && !ellipseEdge.CounterClockWise)
                                geo = geo.Reverse();
                        }
                        else if(edge is DxfHatch.BoundaryPath.LineEdge)
                        {
                            var lineEdge = edge as DxfHatch.BoundaryPath.LineEdge;
                            // A line edge keeps only its two end points, and those ends join the
                            // path twice where neighbouring edges meet.
                            geo = ReadLine(new DxfLine(lineEdge.Start, lineEdge.End));
                        }
                        else if(edge is DxfHatch.BoundaryPath.SplineEdge)
                        {
                            // A spline edge is turned into a temporary DxfSpline and sampled by
                            // ReadSpline. A closed spline comes back as a polygon, and its
                            // coordinates are appended the same way.
                            var splineEdge = edge as DxfHatch.BoundaryPath.SplineEdge;
                            
                            var dxfSpline = CreateDxfSpline(splineEdge);
                            geo = ReadSpline(dxfSpline);
                        }
                        
                        if (geo != null)
                        {
                            ret.AddRange(geo.Coordinates);
                        }
                    }
                }                
                #endregion
            }

            return ret;
        }

        /// <summary>
        /// Copies a hatch spline edge into a DxfSpline with Z set to 0. Fit points and tangents are
        /// copied only when fit data is present. ReadSpline reads only the fit points, control
        /// points and Closed flag of the result.
        /// </summary>
        private static DxfSpline CreateDxfSpline(DxfHatch.BoundaryPath.SplineEdge splineEdge)
        {
            var ret = new DxfSpline();
            ret.Degree = splineEdge.Degree;
            foreach (var cp in splineEdge.ControlPoints)
            {
                ret.ControlPoints.Add(new WW.Math.Point3D(cp.X, cp.Y, 0));
            }

            if (splineEdge.FitPointData != null)
            {
                foreach (var fp in splineEdge.FitPointData.FitPoints)
                {
                    ret.FitPoints.Add(new WW.Math.Point3D(fp.X, fp.Y, 0));
                }

                ret.StartTangent = new WW.Math.Vector3D(splineEdge.FitPointData.StartTangent.X, splineEdge.FitPointData.StartTangent.Y, 0);
                ret.EndTangent = new WW.Math.Vector3D(splineEdge.FitPointData.EndTangent.X, splineEdge.FitPointData.EndTangent.Y, 0);
            }

            // Knots and weights are copied in order, one to one.
            foreach (var k in splineEdge.Knots)
            {
                ret.Knots.Add(k);
            }

            foreach (var w in splineEdge.Weights)
            {
                ret.Weights.Add(w);
            }

            ret.IsPeriodic = splineEdge.Periodic;
            ret.Rational = splineEdge.Rational;

            return ret;
        }

        /// <summary>
        /// Builds a filled solid as a ring with Z. Four corners are reordered as the comment above
        /// says. Three corners give a triangle.
        /// </summary>
        private Polygon ReadSolid(DxfSolid solid)
        {
            var coords = new List<Coordinate>();
            foreach (WW.Math.Point3D point in solid.Points)
            {
                coords.Add(new CoordinateZ(point.X, point.Y, point.Z));
            }
            // A solid's third and fourth corners are stored crosswise, so the ring runs 1, 2, 4, 3.
            if (coords.Count == 4)
                coords.Reverse(2, 2);

            // Fewer than three corners cannot form a ring, so null is returned and ReadEntity logs
            // the entity as having no geometry.
            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));

            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// Builds a ring from the face's points in stored order, closing it only if the last point
        /// differs from the first.
        /// </summary>
        private Polygon Read3DFace(Dxf3DFace face)
        {
            var coords = new List<Coordinate>();
            foreach (WW.Math.Point3D point in face.Points)
            {
                coords.Add(new CoordinateZ(point.X, point.Y, point.Z));
            }


            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));

            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// Puts all mesh vertices into a single ring in stored order. The face definitions are not
        /// read, so the result traces the vertex list and not the faces.
        /// </summary>
        private Polygon ReadPolyfaceMesh(DxfPolyfaceMesh polyfaceMesh)
        {
            var coords = new List<Coordinate>();
            foreach (WW.Cad.Model.Entities.DxfVertex3D vertex3D in polyfaceMesh.Vertices)
            {
                coords.Add(new CoordinateZ(vertex3D.X, vertex3D.Y, vertex3D.Z));
            }

            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));

            return new Polygon(new LinearRing(coords.ToArray()));
        }

        /// <summary>
        /// Flattens the M by N vertex grid into one ring, row by row.
        /// </summary>
        private Polygon ReadPolygonMesh(DxfPolygonMesh polygonMesh)
        {
            var coords = new List<Coordinate>();

            WW.Cad.Model.Entities.DxfVertex3D[,] cadVertex3Ds = polygonMesh.Vertices;
            int upperBoundM = cadVertex3Ds.GetUpperBound(0);
            int upperBoundN = cadVertex3Ds.GetUpperBound(1);
            // For example, a 2 by 3 grid gives the order (0,0), (0,1), (0,2), (1,0), (1,1), (1,2),
            // and then (0,0) again to close the ring.
            for (int m = cadVertex3Ds.GetLowerBound(0); m <= upperBoundM; m++)
            {
                for (int n = cadVertex3Ds.GetLowerBound(1); n <= upperBoundN; n++)
                {
                    WW.Cad.Model.Entities.DxfVertex3D cadVertex3D = cadVertex3Ds[m, n];
                    coords.Add(new CoordinateZ(cadVertex3D.X, cadVertex3D.Y, cadVertex3D.Z));
                }
            }

            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));

            return new Polygon(new LinearRing(coords.ToArray()));
        }


        /// <summary>
        /// A text entity becomes a point at its first alignment point, with Z. The string itself
        /// goes into the attribute table through ReadAttributes.
        /// </summary>
        private Point ReadText(DxfText text)
        {
            return new Point(text.AlignmentPoint1.X, text.AlignmentPoint1.Y, text.AlignmentPoint1.Z);
        }

        /// <summary>
        /// An MText entity becomes a point at its insertion point, with Z.
        /// </summary>
        private Point ReadMText(DxfMText mText)
        {
            return new Point(mText.InsertionPoint.X, mText.InsertionPoint.Y, mText.InsertionPoint.Z);
        }

        /// <summary>
        /// Thins a point list with Douglas-Peucker. The curve readers keep the result only if it
        /// still has 36 or more points, so only densely sampled curves are actually thinned there.
        /// </summary>
        private Coordinate[] Simplify(List<Coordinate> points)
        {
            if (points == null) return null;
            if (points.Count < 2) return points.ToArray();

            // The tolerance depends only on the first and last points, so one path is measured as
            // either all geographic or all projected.
            var tolerance = GetDefaultTolerance(points[0], points[points.Count - 1]);

            var ret = DouglasPeuckerLineSimplifier.Simplify(points.ToArray(), tolerance);
            return ret;
        }
        
        /// <summary>
        /// Picks the number of spline samples from the length, spacing them about SplinePrecision
        /// apart. For example, with a setting of 0.5, a length of 5 gives 100 samples, 8 gives 16,
        /// and 100 gives 200.
        /// </summary>
        private int GetCurvePrecision(double length)
        {
            double dist = Settings.Default.SplinePrecision;
            if (length <= dist * 10)
                dist = 1;
            return GetCurvePrecision(length, dist);
        }

        /// <summary>
        /// Lengths up to ten spacings get a fixed 100 samples. Longer ones get length divided by
        /// spacing, rounded to the nearest integer.
        /// </summary>
        private int GetCurvePrecision(double length, double dist)
        {
            if (length <= dist * 10)
                return 100;
            else
                return Convert.ToInt32(length / dist);
        }

        /// <summary>
        /// Returns the length of the polyline through the given points, as LineString.Length
        /// measures it.
        /// </summary>
        private double GetLength(List<WW.Math.Point3D> points)
        {
            var coords = new List<Coordinate>();
            points.ForEach(p => coords.Add(new CoordinateZ(p.X, p.Y, p.Z)));
            var line = new LineString(coords.ToArray());
            return line.Length;
        }

        /// <summary>
        /// Chooses a finer tolerance when CoordTrans.IsGeographicCoordinate accepts both ends in X
        /// and Y. The tolerance is in the coordinates' own units.
        /// </summary>
        private double GetDefaultTolerance(Coordinate startPoint, Coordinate endPoint)
        {
            if (CoordTrans.IsGeographicCoordinate(new Coordinate(startPoint.X, startPoint.Y))
                && CoordTrans.IsGeographicCoordinate(new Coordinate(endPoint.X, endPoint.Y)))
                return 0.0004;
            else
                return 0.04;
        }

        /// <summary>
        /// Rotates p1 about center by angle in radians and returns a 2D point. A positive angle
        /// turns the point clockwise.
        /// </summary>
        private Coordinate PointRotate(WW.Math.Point3D center, Coordinate p1, double angle)
        {
            double alpha = angle;
            // For example, with center (0,0), point (1,0) and an angle of -π/2, x = 1·cos(-π/2) =
            // 0 and y = 1·-sin(-π/2) = 1. The point moves to (0,1), a counterclockwise quarter
            // turn, which is why ReadInsert passes the negated rotation.
            double x = (p1.X - center.X) * Math.Cos(alpha) + (p1.Y - center.Y) * Math.Sin(alpha) + center.X;
            double y = (p1.X - center.X) * -Math.Sin(alpha) + (p1.Y - center.Y) * Math.Cos(alpha) + center.Y;
            return new Coordinate(x, y);
        }
    }
}
