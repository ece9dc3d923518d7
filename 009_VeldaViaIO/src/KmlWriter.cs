/*
 * Writes feature layers to a KML document, or to a KMZ package when isKmz is set. Write validates
 * through the base class, resolves the output path, transforms coordinates, and then builds one
 * KML Folder per usable layer under a single Document. Each feature's attributes become a JSON
 * description and, when enabled, ExtendedData. The Draw methods turn each geometry into
 * placemarks, with each part of a multi-geometry becoming its own placemark. Failures on a single
 * feature are logged and skipped, so one bad feature does not stop the file from being written.
 */
namespace VeldaVia.IO
{
    using NetTopologySuite.Geometries;
    using VeldaVia.Coord;
    using NetTopologySuite.Features;
    using Newtonsoft.Json;
    using SharpKml.Dom;
    using SharpKml.Engine;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.NetworkInformation;
    using Point = NetTopologySuite.Geometries.Point;
    using LineString = NetTopologySuite.Geometries.LineString;
    using Polygon = NetTopologySuite.Geometries.Polygon;

    /// <summary>
    /// Kml文件输出
    /// </summary>
    public class KmlWriter : MultiLayerWriter
    {
        /// <summary>
        /// Raised for each feature with the output path as sender and the fraction of features done
        /// so far.
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 是否写出kmz
        /// </summary>
        private bool isKmz = false;


        public KmlWriter(bool isKmz = false)
        {
            this.isKmz = isKmz;
        }

        /// <summary>
        /// 多层somelayers输出
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            // Used for validation only, and its return value is ignored; it also clears the log,
            // so warnings from an earlier write are gone.
            base.Write(filePath, featureLayerCollection, coordTrans);

            // A directory path first gets "<Name>.kml", and the KMZ step below swaps the
            // extension, so "D:\out" with Name "city" becomes "D:\out\city.kmz".
            if (Directory.Exists(filePath))
                filePath = Path.Combine(filePath, featureLayerCollection.Name + ".kml");
            if (isKmz)
                filePath = Path.ChangeExtension(filePath, ".kmz");

            featureLayerCollection.SavePath = filePath;

            // The counters are floats so current / total gives a fraction, e.g. the 3rd of 12
            // features reports 0.25. Progress is only reported inside the feature loop, so an
            // empty collection reports nothing.
            float current = 0f;
            float total = GetTotalCount(featureLayerCollection);
            // Holds one child Folder per written layer; it becomes the single feature of the KML
            // Document.
            Folder allFolder = new Folder();
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            foreach (var featureLayer in featureLayerCollection.FeatureLayers)
            {
                // A null GeometryType is taken to mean the layer has no features; the layer is
                // skipped with a warning and gets no folder.
                if (featureLayer.GeometryType == null)
                {
                    _logs.AddLog($"图层{featureLayer.LayerName}没有要素,结束写入操作", LogLevel.Warning);
                    continue;
                }

                if (featureLayer.LayerName == null)
                {
                    // An unnamed layer is kept only when it is the only layer, and it is then
                    // named after the output file, e.g. "city" for "D:\out\city.kmz". With several
                    // layers it is skipped, because the name becomes the folder name.
                    if (featureLayerCollection.FeatureLayers.Count == 1)
                    {
                        featureLayer.LayerName = Path.GetFileNameWithoutExtension(filePath);
                    }
                    else
                    {
                        _logs.AddLog("图层名称为空,跳过该图层", LogLevel.Warning);
                        continue;
                    }
                }

                string layerName = featureLayer.LayerName;

                Folder folder = new Folder();
                folder.Name = layerName;
                foreach (var feature in featureLayer.Features)
                {
                    current++;
                    Progress?.Invoke(filePath, new ProgressEventArgs(current / total));

                    try
                    {
                        // ExtendedData is built only when the IsWriteExtendedData setting is on;
                        // otherwise placemarks carry just the JSON description.
                        ExtendedData extendedData = null;
                        if (Settings.Default.IsWriteExtendedData)
                            extendedData = new ExtendedData();
                        string featureDescrption = null;

                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        // Names and values are read by the same index, so each key is paired with
                        // its own value. A null value becomes a null Data value, but it is still
                        // serialized as null in the JSON.
                        for (int j = 0; j < feature.Attributes.Count; j++)
                        {
                            var key = feature.Attributes.GetNames()[j];
                            var value = feature.Attributes.GetValues()[j];


                            dic.Add(key.ToString(), value);
                            if (extendedData != null)
                            {
                                Data data = new Data
                                {
                                    Name = key.ToString(),
                                    Value = value?.ToString(),
                                };
                                extendedData.AddData(data);
                            }
                        }
                   
                        // A feature with no attributes gets no description at all instead of "{}".
                        // For example, attributes Name="A" and H=3 give {"Name":"A","H":3}.
                        if (dic.Count > 0)
                            featureDescrption = JsonConvert.SerializeObject(dic);
                        // Geometry types with no case here, such as geometry collections, add
                        // nothing and log nothing.
                        switch (feature.Geometry.OgcGeometryType)
                        {
                            // Only single points get a placemark name, taken from the configured
                            // text field when that attribute exists and is not null.
                            case OgcGeometryType.Point:
                                string pointName = null;
                                var titleField = Settings.Default.TextStringFieldName;
                                if (feature.Attributes.Exists(titleField) && feature.Attributes[titleField] != null)
                                    pointName = feature.Attributes[titleField].ToString();
                                DrawPoint(folder, feature.Geometry as Point, pointName, featureDescrption, extendedData);
                                break;
                            case OgcGeometryType.MultiPoint:
                                DrawMultiPoint(folder, feature, featureDescrption, extendedData);
                                break;
                            case OgcGeometryType.LineString:
                                DrawLineString(folder, feature.Geometry as LineString, featureDescrption, extendedData);
                                break;
                            case OgcGeometryType.MultiLineString:
                                DrawMultiLineString(folder, feature, featureDescrption, extendedData);
                                break;
                            case OgcGeometryType.Polygon:
                                DrawPolygon(folder, feature.Geometry as Polygon, featureDescrption, extendedData);
                                break;
                            case OgcGeometryType.MultiPolygon:
                                DrawMultiPolygon(folder, feature, featureDescrption, extendedData);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception while reading attributes or drawing is logged under the
                        // layer name and feature ID, and the loop moves on to the next feature.
                        var guid = GetFeatureID(feature);
                        _logs.AddLog(featureLayer.LayerName, guid, "制图有问题", e, LogLevel.Warning);
                    }
                }

                allFolder.AddFeature(folder);

                // The layer's SavePath is set to its folder name inside the KML, not a file path;
                // skipped layers keep whatever SavePath they had.
                featureLayer.SavePath = featureLayer.LayerName;
            }
            var document = new Document();
            document.AddFeature(allFolder);

            // The whole tree is built in memory before anything is written, and File.Create below
            // replaces any existing file.
            KmlFile kmlFile = KmlFile.Create(document, false);
            if (isKmz)
            {
                // The KMZ is a zip package built from the same KmlFile, so both outputs hold the
                // same document.
                var kmzFile = KmzFile.Create(kmlFile);
                using (FileStream fs = System.IO.File.Create(filePath))
                {

                    kmzFile.Save(fs);
                    fs.Close();
                }
            }
            else
            {
                using (FileStream fs = System.IO.File.Create(filePath))
                {
                    kmlFile.Save(fs);
                }
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// 绘制点，设置点的信息
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="point"></param>
        /// <param name="name"></param>
        /// <param name="desc"></param>
        /// <param name="extendedData"></param>
        private void DrawPoint(Folder folder, Point point, string name = null, string desc = null, ExtendedData extendedData = null)
        {
            // A null point, as from a failed cast, adds nothing.
            if (point == null)
                return;

            // KML coordinates need an altitude, so a missing Z is written as 0.
            double z = double.IsNaN(point.Z) ? 0 : point.Z;

            //初始化点
            SharpKml.Dom.Point pointkml = new SharpKml.Dom.Point();
            // SharpKml's Vector takes latitude first, so Y goes in as latitude and X as longitude.
            // For example, X=116.4, Y=39.9 with no Z becomes (39.9, 116.4, 0).
            pointkml.Coordinate = new SharpKml.Base.Vector(point.Y, point.X, z);
            //初始化要素Placemark
            Placemark pointMark = new Placemark();
            pointMark.Geometry = pointkml;
            if (name != null)
                pointMark.Name = name;
            if (desc != null)
            {
                pointMark.Description = new SharpKml.Dom.Description();
                pointMark.Description.Text = desc;
            }
            if (extendedData != null)
                pointMark.ExtendedData = extendedData;

            // The placemark joins the layer's folder, not the document root.
            folder.AddFeature(pointMark);
        }

        /// <summary>
        /// 处理点数据的转换
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="feature"></param>
        /// <param name="desc"></param>
        /// <param name="extendedData"></param>
        private void DrawMultiPoint(Folder folder, IFeature feature, string desc = null, ExtendedData extendedData = null)
        {
            // Each part is cast to Point during iteration, and a geometry that is not a MultiPoint
            // adds nothing.
            MultiPoint multiPoint = feature.Geometry as MultiPoint;
            if (multiPoint == null)
                return;
            //遍历几何要素点
            foreach (Point geomPoint in multiPoint.Geometries)
            {
                // Every part gets its own placemark with the same description and its own copy of
                // the ExtendedData.
                DrawPoint(folder, geomPoint, null, desc, extendedData?.Clone());
            }
        }

        /// <summary>
        /// 绘制线数据
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="lineString"></param>
        /// <param name="desc"></param>
        /// <param name="extendedData"></param>
        private void DrawLineString(Folder folder, LineString lineString, string desc = null, ExtendedData extendedData = null)
        {
            if (lineString == null)
                return;
            // Vertices keep their order, and each is swapped to latitude, longitude and altitude
            // order the same way as for points.
            CoordinateCollection coordinates = new CoordinateCollection();
            foreach (var coordinate in lineString.Coordinates)
            {
                // Missing Z is written as 0.
                double z = double.IsNaN(coordinate.Z) ? 0 : coordinate.Z;

                coordinates.Add(new SharpKml.Base.Vector(coordinate.Y, coordinate.X, z));
            }
            SharpKml.Dom.LineString line = new SharpKml.Dom.LineString();
            line.Coordinates = coordinates;
            Placemark lineMark = new Placemark();
            lineMark.Geometry = line;
            if (desc != null)
            {
                lineMark.Description = new SharpKml.Dom.Description();
                lineMark.Description.Text = desc;
            }
            if (extendedData != null)
                lineMark.ExtendedData = extendedData;

            folder.AddFeature(lineMark);
        }

        /// <summary>
        /// 绘制线数据
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="feature"></param>
        /// <param name="desc"></param>
        /// <param name="extendedData"></param>
        private void DrawMultiLineString(Folder folder, IFeature feature, string desc = null, ExtendedData extendedData = null)
        {
            MultiLineString mutileLine = feature.Geometry as MultiLineString;
            if (mutileLine == null)
                return;
            // Each part gets its own placemark with the same description and its own ExtendedData
            // copy, so no ExtendedData element is shared between placemarks.
            foreach (LineString line in mutileLine.Geometries)
            {
                DrawLineString(folder, line, desc, extendedData?.Clone());
            }
        }

        /// <summary>
        /// 多边形区域绘制
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="polygon"></param>
        /// <param name="desc"></param>
        /// <param name="extendedData"></param>
        private void DrawPolygon(Folder folder, Polygon polygon, string desc = null, ExtendedData extendedData = null)
        {
            if (polygon == null)
                return;

            CoordinateCollection coordinates = new CoordinateCollection();
            // The shell is the outer boundary; each hole becomes an inner boundary below.
            foreach (var coordinate in polygon.ExteriorRing.Coordinates)
            {
                double z = double.IsNaN(coordinate.Z) ? 0 : coordinate.Z;

                coordinates.Add(new SharpKml.Base.Vector(coordinate.Y, coordinate.X, z));
            }

            OuterBoundary outerBoundary = new OuterBoundary();
            outerBoundary.LinearRing = new SharpKml.Dom.LinearRing();
            outerBoundary.LinearRing.Coordinates = coordinates;

            SharpKml.Dom.Polygon p = new SharpKml.Dom.Polygon();
            p.OuterBoundary = outerBoundary;
            foreach (var hole in polygon.InteriorRings)
            {
                // Each hole's coordinates are converted the same way as the shell's: Y as
                // latitude, X as longitude, and a missing Z as 0.
                var ring = new SharpKml.Dom.LinearRing { Coordinates = new CoordinateCollection() };
                foreach (var c in hole.Coordinates)
                    ring.Coordinates.Add(new SharpKml.Base.Vector(c.Y, c.X, double.IsNaN(c.Z) ? 0 : c.Z));
                p.AddInnerBoundary(new InnerBoundary { LinearRing = ring });
            }
            // Extrude asks KML viewers to connect the polygon to the ground.
            p.Extrude = true;

            Placemark polygonMark = new Placemark();
            polygonMark.Geometry = p;
            if (desc != null)
            {
                polygonMark.Description = new SharpKml.Dom.Description();
                polygonMark.Description.Text = desc;
            }
            if (extendedData != null)
                polygonMark.ExtendedData = extendedData;

            folder.AddFeature(polygonMark);
        }

        /// <summary>
        /// 处理面的几何要素
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="feature"></param>
        /// <param name="desc"></param>
        /// <param name="extendedData"></param>
        private void DrawMultiPolygon(Folder folder, IFeature feature, string desc = null, ExtendedData extendedData = null)
        {
            MultiPolygon multiPolygon = feature.Geometry as MultiPolygon;
            if (multiPolygon == null)
                return;
            foreach (Polygon polygon in multiPolygon.Geometries)
            {
                // Each polygon becomes its own placemark with a separate ExtendedData copy, so the
                // parts appear as separate placemarks rather than as one MultiGeometry.
                DrawPolygon(folder, polygon, desc, extendedData?.Clone());
            }
        }
    }
}
