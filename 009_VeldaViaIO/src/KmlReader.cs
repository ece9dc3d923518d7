/*
 * Converts a KML file, or the KML inside a KMZ archive, into a collection of NetTopologySuite
 * feature layers. Read first writes an in-memory copy of the document whose root default namespace
 * is set to the KML 2.2 namespace, and SharpKml then parses that copy. It then walks the root
 * element: a container is counted for progress and loaded recursively, while a lone placemark
 * becomes a single layer. loadGeometry converts each placemark and attaches one attribute table to
 * every geometry the placemark yields. Layers are grouped by container and geometry type, and a
 * final pass names unnamed layers and adds numbered suffixes to duplicate names.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Geometry = NetTopologySuite.Geometries.Geometry;

namespace VeldaVia.IO
{
    /// <summary>
    /// KML(Keyhole Markup Language)阅读器.
    /// </summary>
    public class KmlReader : ReaderBase
    {
        /// <summary>
        /// Set once at construction; decides whether Read extracts the KML from a KMZ archive or
        /// loads the file directly as XML.
        /// </summary>
        private bool isKmzFile = false;
        /// <summary>
        /// Passed as the sender argument of every Progress event raised during one Read.
        /// </summary>
        private string _filePath = string.Empty;
        /// <summary>
        /// progress counts placemarks already visited and ProgressAll holds the total found by
        /// countProcessValue, so each report is their ratio: 3 of 12 placemarks reports 0.25.
        /// </summary>
        private float progress = 0f;
        private float ProgressAll = 0f;
        /// <summary>
        /// Filled by loadFromContainer or by the single-placemark branch, then returned by Read.
        /// </summary>
        private FeatureLayerCollection _layers;
        /// <summary>
        /// 读取进度变化的可委托方法.
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 初始化Kml阅读器.
        /// </summary>
        /// <param name="isKmz">是否为Kmz文件，默认为否.</param>
        public KmlReader(bool isKmz = false)
        {
            progress = 0f;
            ProgressAll = 0f;
            isKmzFile = isKmz;
        }

        /// <summary>
        /// 读取要素信息.
        /// </summary>
        /// <param name="filePath">文件路径.</param>
        public override FeatureLayerCollection Read(string filePath)
        {
            if (!System.IO.File.Exists(filePath)) throw new System.IO.FileNotFoundException("文件未找到".Tips3_8_0(10), filePath);

            // Clears logs from an earlier call so the log describes only this file.
            _logs.Clear();
            _filePath = filePath;
            // The collection is named after the file without its extension, so roads.kml gives
            // roads.
            _layers = new FeatureLayerCollection(System.IO.Path.GetFileNameWithoutExtension(filePath));
            // A 0 report is sent before any parsing begins.
            if (Progress != null) Progress(_filePath, new ProgressEventArgs(0));
            // The cleaned document is kept in memory; the user's file is left as it is.
            var cleaned = new System.IO.MemoryStream();
            if (isKmzFile)
            {
                using (var stream = System.IO.File.OpenRead(filePath))
                {
                    var kmz = KmzFile.Open(stream);
                    var k = kmz.ReadKml();
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver set to null, the parser does not fetch external DTDs or
                    // entities while it loads the extracted KML string.
                    doc.XmlResolver = null;
                    doc.LoadXml(k);
                    // The load below reads the cleaned KML, not the KMZ archive.
                    removeNameSpace(doc, cleaned);
                }
            }
            else
            {
                try
                {
                    var xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(filePath);
                    // If loading fails, the error is swallowed and the file is loaded unchanged.
                    removeNameSpace(xmlDoc, cleaned);
                }
                catch { }
            }
            KmlFile kml = null;
            // Rewinds the buffer that removeNameSpace wrote into. If the buffer is empty, no
            // cleaned copy was produced and the file on disk is opened instead.
            cleaned.Position = 0;
            using (var stream = cleaned.Length > 0 ? cleaned : (System.IO.Stream)System.IO.File.OpenRead(filePath))
            {
                kml = KmlFile.Load(stream);
            }
            if (kml != null)
            {
                var root = kml.Root;
                // A kml element wraps the top-level feature, so it is unwrapped and the Document,
                // Folder or Placemark under it is examined instead.
                if (root is Kml) root = (root as Kml).Feature;
                if (root != null && root is Container)
                {
                    var container = root as Container;
                    // Counting finishes before loading starts, so every progress report divides by
                    // the full total.
                    countProcessValue(container);
                    loadFromContainer(container);
                }
                else if (root is Placemark)
                {
                    // A root placemark skips counting and progress reports. Its features become
                    // one layer named after the placemark, and nothing is added if it yields no
                    // geometry.
                    var pm = root as Placemark;
                    var geos = loadGeometry(pm);
                    if (geos.Count > 0)
                    {
                        var feaLayer = Common.CreateFeatureLayer(pm.Name, geos, _logs);
                        _layers.FeatureLayers.Add(feaLayer);
                    }
                }
            }
            // Naming runs only after all layers exist, so duplicate names from different
            // containers are also caught.
            setLayerName(_layers);
            return _layers;
        }

        /// <summary>
        /// 预处理KML/KMZ文件.
        /// </summary>
        /// <param name="output">清理后的文档写入的流</param>
        private static void removeNameSpace(XmlDocument doc, System.IO.Stream output)
        {
            // Sets the root element's default namespace to the KML 2.2 value, adding the attribute
            // if it is missing, and then saves the whole document to output.
            var root = doc.FirstChild;
            if (root != null)
            {
                // When the document starts with anything but an element (an XML declaration, a
                // comment or a doctype), the document element is treated as the root.
                if (root.NodeType != XmlNodeType.Element)
                {
                    if (doc.ChildNodes.Count < 1) return;
                    root = doc.DocumentElement;
                }
                string xmlnsAttr = "xmlns", kmlXmlns = "http://www.opengis.net/kml/2.2";
                // The namespace is overwritten only when the root already declares xmlns;
                // otherwise a new attribute is appended.
                if (root != null && root.Attributes != null && root.Attributes.Cast<XmlAttribute>().Any(m => m.Name.Equals("xmlns")))
                {
                    XmlAttribute a = root.Attributes[xmlnsAttr];
                    a.Value = kmlXmlns;
                }
                else
                {
                    XmlAttribute attribute = doc.CreateAttribute(xmlnsAttr);
                    attribute.Value = kmlXmlns;
                    root.Attributes.Append(attribute);
                }
                // Only the root's first child is checked. Deeper elements keep whatever xmlns they
                // declare.
                if (root.FirstChild != null && root.FirstChild.Attributes != null && root.FirstChild.Attributes.Cast<XmlAttribute>().Any(m => m.Name.Equals("xmlns")))
                {
                    XmlAttribute a = root.FirstChild.Attributes[xmlnsAttr];
                    a.Value = kmlXmlns;
                }
                // Writing to output is what Read treats as success. Any early return leaves the
                // stream empty, so Read falls back to the original file.
                doc.Save(output);
            }
        }

        /// <summary>
        /// 设置分组集合的图层名称.
        /// </summary>
        private void setLayerName(FeatureLayerCollection layers)
        {
            if (layers != null)
            {
                // ToList takes a snapshot of the unnamed layers before any renaming, so their
                // order stays stable: three unnamed layers become 0, 1 and 2.
                IEnumerable<FeatureLayer> noNameLayers = layers.FeatureLayers.Where(m => string.IsNullOrWhiteSpace(m.LayerName)).ToList();
                //给没有名称的图层添加名称
                for (int i = 0; i < noNameLayers.Count(); i++)
                {
                    var k = noNameLayers.ElementAt(i);
                    k.LayerName = i.ToString();
                }
                IEnumerable<string> groupNames = layers.FeatureLayers.Select(m => m.LayerName).Distinct();
                foreach (string name in groupNames)
                {
                    // This query is lazy and is re-evaluated on every Count and ElementAt call,
                    // and its matching ignores case.
                    var sameNamelayers = layers.FeatureLayers.Where(m => m.LayerName.Equals(name, StringComparison.OrdinalIgnoreCase));
                    int count = sameNamelayers.Count();
                    if (count > 1)
                    {
                        for (int i = 1; i < count; i++)
                        {
                            // Each pass renames the current last match, which then drops out of
                            // the query. For three layers named A, the third gets the suffix text
                            // plus 1, the second gets plus 2, and the first keeps A.
                            var lay = sameNamelayers.ElementAt(sameNamelayers.Count() - 1);
                            // The name before the suffix is kept in SourceLayerName.
                            lay.SourceLayerName = lay.LayerName;
                            lay.LayerName = lay.LayerName + "(重名图层统一命名".Tips3_8_0(4) + i.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 统计要素总数.
        /// </summary>
        /// <param name="container">kml中各容器.</param>
        private void countProcessValue(Container container)
        {
            var a = container;
            if (a.Features != null)
            {
                // Recurses into sub-containers. Only placemarks add to the total; other feature
                // kinds are ignored, as they are in loadFromContainer.
                foreach (SharpKml.Dom.Feature fea in a.Features)
                {
                    if (fea is Container) countProcessValue(fea as Container);
                    else if (fea is Placemark) ProgressAll++;
                }
            }
        }

        /// <summary>
        /// 根据多个几何图形创建图层.
        /// </summary>
        /// <param name="container">kml中各容器.</param>
        private void loadFromContainer(Container container)
        {
            var a = container;
            var list = new List<NetTopologySuite.Features.Feature>();
            if (a.Features != null)
            {
                foreach (SharpKml.Dom.Feature fea in a.Features)
                {
                    // A child container is loaded first and adds its own layers, so a folder's
                    // placemarks never merge with its parent's.
                    if (fea is Container) { loadFromContainer(fea as Container); }
                    else if (fea is Placemark)
                    {
                        // A placemark that throws is logged and skipped. The finally block still
                        // advances progress, so the reports reach 1 once every counted placemark
                        // has been visited.
                        try
                        {
                            List<NetTopologySuite.Features.Feature> features = loadGeometry(fea as Placemark);
                            list.AddRange(features.ToArray());
                        }
                        catch (System.Exception e)
                        {
                            _logs.AddLog("加载Kml要素失败".Tips3_8_0(5), e, LogLevel.Error);
                        }
                        finally
                        {
                            progress++;
                            if (Progress != null) Progress(_filePath, new ProgressEventArgs(progress / ProgressAll));
                        }
                    }
                }
            }
            // Features are split by geometry type so each layer holds one type. A folder named
            // Roads with lines and points yields Roads-LineString and Roads-Point, while a folder
            // with a single type keeps its plain name.
            var subLays = list.GroupBy(m => m.Geometry.OgcGeometryType);
            var count = subLays.Count();
            if (count > 0)
            {
                foreach (var sl in subLays)
                {
                    if (sl == null || sl.Count() == 0) continue;
                    string name = string.Empty;
                    if (count == 1) name = a.Name;
                    else name = a.Name + "-" + sl.FirstOrDefault().Geometry.OgcGeometryType.ToString();
                    var feaLayer = Common.CreateFeatureLayer(name, sl, _logs);
                    _layers.FeatureLayers.Add(feaLayer);
                }
            }
        }

        /// <summary>
        /// 加载几何对象.
        /// </summary>
        /// <param name="pm">Placemark对象.</param>
        private List<NetTopologySuite.Features.Feature> loadGeometry(Placemark pm)
        {
            // Returns an empty list when the placemark has no supported geometry; callers treat
            // that as nothing to add.
            var features = new List<NetTopologySuite.Features.Feature>();
            // One attribute table is built per placemark, and the same instance is attached to
            // every feature it produces, such as each part of a MultiGeometry.
            var att = getAttributesTable(pm);
            if (pm.Geometry is MultipleGeometry)
            {
                var gs = getMultipleGeometry(pm.Geometry as MultipleGeometry);
                gs.ForEach(geo => features.Add(new NetTopologySuite.Features.Feature(geo, att)));
            }
            else if (pm.Geometry is SharpKml.Dom.GX.MultipleTrack)
            {
                var gs = getMultipleTrackGeometry(pm.Geometry as SharpKml.Dom.GX.MultipleTrack);
                gs.ForEach(geo => features.Add(new NetTopologySuite.Features.Feature(geo, att)));
            }
            else
            {
                var g = loadSharpGeometry(pm.Geometry);
                if (g != null)
                {
                    var fea = new NetTopologySuite.Features.Feature(g, att);
                    features.Add(fea);
                }
            }
            return features;
        }

        /// <summary>
        /// 创建要素属性表.
        /// </summary>
        /// <returns>返回要素属性对象.</returns>
        private NetTopologySuite.Features.AttributesTable getAttributesTable(Placemark pm)
        {
            // The name is stored under a fixed field, or under the configured text field for point
            // placemarks; the description comes next, and extended data is added last.
            var att = new NetTopologySuite.Features.AttributesTable();
            if (pm.Name != null)
            {
                var nameField = "名称";
                if (pm.Geometry is SharpKml.Dom.Point) { nameField = Settings.Default.TextStringFieldName; }
                att.AddAttribute(nameField, pm.Name);
            }
            if (pm.Description != null && pm.Description.Text != null) att.AddAttribute("描述".Tips3_8_0(10), pm.Description.Text);
            if (pm.ExtendedData != null)
            {
                // The existence check keeps the first value, so extended data never overwrites the
                // name or description, and a repeated extended name keeps its first value.
                foreach (var exdata in pm.ExtendedData.Data)
                {
                    // The writer also puts a point's name field into the extended data.
                    if (!att.Exists(exdata.Name)) att.AddAttribute(exdata.Name, exdata.Value);
                }
            }
            return att;
        }

        /// <summary>
        /// 加载基元几何对象.
        /// </summary>
        /// <param name="geometry">基元几何对象.</param>
        private Geometry loadSharpGeometry(SharpKml.Dom.Geometry geometry)
        {
            // Maps each supported SharpKml type to NetTopologySuite, with longitude as X, latitude
            // as Y and a missing altitude set to 0. Any other type, or one with too few
            // coordinates, returns null.
            if (geometry is SharpKml.Dom.Point)
            {
                var point = geometry as SharpKml.Dom.Point;
                if (point.Coordinate != null)
                {
                    double alt = 0;
                    if (point.Coordinate.Altitude.HasValue) alt = point.Coordinate.Altitude.Value;
                    return new NetTopologySuite.Geometries.Point(point.Coordinate.Longitude, point.Coordinate.Latitude, alt);
                }
            }
            else if (geometry is SharpKml.Dom.LineString)
            {
                var line = geometry as SharpKml.Dom.LineString;
                if (line.Coordinates != null)
                {
                    List<Coordinate> coords = new List<Coordinate>();
                    foreach (var c in line.Coordinates)
                    {
                        if (c != null)
                        {
                            double alt = 0;
                            if (c.Altitude.HasValue) alt = c.Altitude.Value;
                            coords.Add(new CoordinateZ(c.Longitude, c.Latitude, alt));
                        }
                    }
                    // A line needs at least two non-null coordinates; with fewer, the method falls
                    // through to null.
                    if (coords.Count >= 2) return new NetTopologySuite.Geometries.LineString(coords.ToArray());
                }
            }
            else if (geometry is SharpKml.Dom.Polygon)
            {
                var po = geometry as SharpKml.Dom.Polygon;
                if (po.OuterBoundary != null && po.OuterBoundary.LinearRing != null)
                {
                    var coords = new List<Coordinate>();
                    foreach (var c in po.OuterBoundary.LinearRing.Coordinates)
                    {
                        if (c != null)
                        {
                            double alt = 0;
                            if (c.Altitude.HasValue) alt = c.Altitude.Value;
                            coords.Add(new CoordinateZ(c.Longitude, c.Latitude, alt));
                        }
                    }
                    // An outer boundary with two or fewer coordinates cannot form a ring, so it is
                    // returned as a line instead of a polygon.
                    if (coords.Count <= 2) { return new NetTopologySuite.Geometries.LineString(coords.ToArray()); }
                    // An unclosed ring is closed by repeating its first point, so a,b,c becomes
                    // a,b,c,a.
                    if (!coords[0].Equals(coords[coords.Count - 1]))
                        coords.Add(coords[0]);
                    var outBoundary = new NetTopologySuite.Geometries.LinearRing(coords.ToArray());
                    if (po.InnerBoundary == null || po.InnerBoundary.Count() == 0) { return new NetTopologySuite.Geometries.Polygon(outBoundary); }
                    if (po.InnerBoundary != null)
                    {
                        var linearRings = new List<NetTopologySuite.Geometries.LinearRing>();
                        foreach (var ib in po.InnerBoundary)
                        {
                            if (ib.LinearRing != null)
                            {
                                coords = new List<Coordinate>();
                                foreach (var c in ib.LinearRing.Coordinates)
                                {
                                    if (c != null)
                                    {
                                        double alt = 0;
                                        if (c.Altitude.HasValue) alt = c.Altitude.Value;
                                        coords.Add(new CoordinateZ(c.Longitude, c.Latitude, alt));
                                    }
                                }
                                // A hole with two or fewer coordinates is dropped, and the polygon
                                // is built from the remaining rings.
                                if (coords.Count <= 2) continue;
                                if (!coords[0].Equals(coords[coords.Count - 1]))
                                    coords.Add(coords[0]);
                                linearRings.Add(new NetTopologySuite.Geometries.LinearRing(coords.ToArray()));
                            }
                        }
                        return new NetTopologySuite.Geometries.Polygon(outBoundary, linearRings.ToArray());
                    }
                }
            }
            else if (geometry is SharpKml.Dom.GX.Track)
            {
                // Only the track's positions are used; they become a line under the same two-point
                // minimum.
                var line = geometry as SharpKml.Dom.GX.Track;
                if (line.Coordinates != null)
                {
                    List<Coordinate> coords = new List<Coordinate>();
                    foreach (var c in line.Coordinates)
                    {
                        if (c != null)
                        {
                            double alt = 0;
                            if (c.Altitude.HasValue) alt = c.Altitude.Value;
                            coords.Add(new CoordinateZ(c.Longitude, c.Latitude, alt));
                        }
                    }
                    if (coords.Count >= 2) return new NetTopologySuite.Geometries.LineString(coords.ToArray());
                }
            }
            return null;
        }

        /// <summary>
        /// 加载多级几何对象.
        /// </summary>
        private List<Geometry> getMultipleGeometry(MultipleGeometry geometry)
        {
            var geos = new List<Geometry>();
            if (geometry != null)
            {
                // Parts are converted one at a time. Parts that convert to null are dropped,
                // including a nested MultipleGeometry, which loadSharpGeometry has no branch for.
                foreach (var m in geometry.Geometry)
                {
                    Geometry g = loadSharpGeometry(m);
                    if (g != null) geos.Add(g);
                }
            }
            return geos;
        }

        /// <summary>
        /// 加载线串多级几何对象.
        /// </summary>
        private List<Geometry> getMultipleTrackGeometry(SharpKml.Dom.GX.MultipleTrack geometry)
        {
            var geos = new List<Geometry>();
            if (geometry != null)
            {
                // Each track becomes its own LineString instead of joining a multi-line, so one
                // placemark can yield several features; a track with fewer than two coordinates is
                // dropped.
                foreach (var geo in geometry.Tracks)
                {
                    if (geo.Coordinates != null)
                    {
                        List<Coordinate> coords = new List<Coordinate>();
                        foreach (var c in geo.Coordinates)
                        {
                            if (c != null)
                            {
                                double alt = 0;
                                if (c.Altitude.HasValue) alt = c.Altitude.Value;
                                coords.Add(new CoordinateZ(c.Longitude, c.Latitude, alt));
                            }
                        }
                        if (coords.Count >= 2) geos.Add(new NetTopologySuite.Geometries.LineString(coords.ToArray()));
                    }
                }
            }
            return geos;
        }
    }
}
