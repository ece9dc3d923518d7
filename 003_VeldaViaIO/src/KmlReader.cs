/*
 * Reads a KML or KMZ file into a FeatureLayerCollection of NetTopologySuite features, one or more
 * layers per KML container. Read first rewrites the root namespace into a temporary copy so
 * SharpKml can parse it, then loads it and walks the tree. GetTotal counts placemarks before
 * ConvertContainer runs, so progress can be reported as a fraction. ConvertContainer turns each
 * placemark into features through ConvertAttributes and the geometry converters, grouping each
 * container's features by geometry type into layers. DealFeatureLayerName then fills in empty
 * layer names and renames duplicates; the layer collection, the log and both counters are instance
 * state shared by these steps.
 */
namespace VeldaVia.IO
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using SharpKml.Engine;
    using NetTopologySuite.Features;
    using System.IO;
    using GeoAPI.Geometries;
    using NetTopologySuite.Geometries;
    using VeldaVia.IO.Properties;
    using SharpKml.Dom;
    using Feature = NetTopologySuite.Features.Feature;

    /// <summary>
    ///   Provides tools for parsing files in the Kml/Kmz formats, generating <see cref = "Feature" />s that represent their contents
    ///   and extracting the <see cref = "Attributes" /> that are stored with each geometry.
    /// </summary>
    public class KmlReader : ReaderBase
    {
        /// <summary>
        ///   Indicate if the input file is Kmz format file
        /// </summary>
        private bool _isKmz;

        /// <summary>
        /// The path passed to Read, kept as the sender of progress events even after the local
        /// filePath is redirected to a temporary copy.
        /// </summary>
        private string _filePath;
        /// <summary>
        /// Placemarks processed so far; held as a float so count / totalCount divides as a
        /// fraction, e.g. 3 of 12 placemarks gives 0.25.
        /// </summary>
        private float count = 0;
        /// <summary>
        /// Placemark total filled by GetTotal; it must be set before ConvertContainer raises
        /// progress, or the fraction divides by zero.
        /// </summary>
        private float totalCount = 0;

        /// <summary>
        /// Built anew by each Read call and filled by ConvertContainer as well as by Read, which is
        /// why it is a field rather than a local.
        /// </summary>
        private FeatureLayerCollection featureLayerCollection;
        /// <summary>
        /// Raised with 0 at the start of Read and then once for each placemark found inside a
        /// container, whether or not its conversion succeeded.
        /// </summary>
        public override event ProgressEventHandler Progress;
        /// <summary>
        ///   Initializes a new instance of the <see cref = "KmlReader" /> class.
        /// </summary>
        /// <param name="isKmz">
        ///  To deal with kml/kmz.
        /// </param>
        public KmlReader(bool isKmz = false)
        {
                _isKmz = isKmz;
        }

        /// <summary>
        /// Produces the collection in four steps: normalise the namespace into a temporary file,
        /// load it with SharpKml, convert the root, then fix layer names. A file that does not
        /// exist throws FileNotFoundException before any state is touched.
        /// </summary>
        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("File not find!", filePath);
            }
            this._logs.Clear();
            _filePath = filePath;
            if (!String.IsNullOrWhiteSpace(filePath))
            {
                // The collection takes the file name without its extension, e.g. "roads" for
                // "C:\data\roads.kml".
                featureLayerCollection = new FeatureLayerCollection(Path.GetFileNameWithoutExtension(filePath));
                if (Progress != null)
                    Progress(_filePath, new ProgressEventArgs(0.0f, 0, 0));
                SharpKml.Engine.KmlFile kf;

                // A KMZ archive is not read directly: its KML text is parsed, given the KML
                // namespace and saved to a temporary file. The local filePath then points at that
                // file for the load below.
                if (_isKmz)
                {
                    using (var s = File.OpenRead(filePath))
                    {
                        var kmzFile = KmzFile.Open(s);
                        var strKml = kmzFile.ReadKml();
                        var doc = new System.Xml.XmlDocument();
                        doc.LoadXml(strKml);
                        filePath = Path.GetTempFileName();
                        SetXmlnsToKml(doc,filePath);
                    }
                }
                else
                {
                    // Any failure here, such as input that is not well-formed XML, is swallowed
                    // and leaves filePath at the original file, which SharpKml then loads
                    // unchanged.
                    try
                    {
                        var doc = new System.Xml.XmlDocument();
                        doc.Load(filePath);
                        // A copy with the standard KML namespace is written to a temporary file and
                        // filePath is redirected to it, so SharpKml will recognise its elements when
                        // the file is loaded below.
                        var tempPath = Path.GetTempFileName();
                        SetXmlnsToKml(doc, tempPath);
                        filePath = tempPath;
                    }
                    catch
                    {
                    }
                }
                kf = null;
                // Loads whichever file filePath now names: the temporary copy, or the original
                // when the rewrite failed.
                using (var stream = File.OpenRead(filePath))
                {                    
                    kf=KmlFile.Load(stream);
                }
                if (kf != null)
                {
                    var root = kf.Root;
                    // A kml element wraps a single Feature, such as a Document, Folder or
                    // Placemark; it is unwrapped so the checks below see that feature.
                    if (root is Kml)                        
                        root = (root as Kml).Feature;
                    if (root != null && root is Container)
                    {
                        var folder = root as Container;
                        // GetTotal has to run before ConvertContainer so that totalCount is known
                        // when the first progress event is raised.
                        GetTotal(folder);
                        ConvertContainer(folder);
                    }
                    else if (root is Placemark)
                    {
                        var placemark = root as Placemark;
                        // A root that is a lone placemark gives one layer named after it, plus any
                        // extra layers CreateFeatureLayer lists in OtherGeometryTypeFeatureLayers.
                        // A placemark with no usable geometry adds nothing, and other root kinds
                        // add no layers either.
                        var features = ConvertPlacemark(placemark);
                        if (features.Count > 0)
                        {
                            var featureLayer = Common.CreateFeatureLayer(placemark.Name, features, this._logs);
                            featureLayerCollection.FeatureLayers.Add(featureLayer);//默认构成一个图层
                            featureLayerCollection.FeatureLayers.AddRange(featureLayer.OtherGeometryTypeFeatureLayers);
                        }
                    }
                }

                // Runs even when no layers were added, and returns the same collection that was
                // built above.
                DealFeatureLayerName(featureLayerCollection);
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// Writes the document to filePath with the xmlns attribute of the chosen root element set
        /// to the KML 2.2 namespace. The attribute is added if it is missing and overwritten if
        /// present. Nothing is saved when the document has no child node.
        /// </summary>
        private static void SetXmlnsToKml(XmlDocument settingDoc,string filePath)
        {

            // When the document begins with anything but an element (an XML declaration, a
            // comment or a doctype), the document element is treated as the root element. The
            // namespace is then forced on that element and, if it already declares one, on its
            // first child as well.
            var nod = settingDoc.FirstChild;
            if (nod != null)
            {
                if (nod.NodeType != XmlNodeType.Element)
                {
                    if (settingDoc.ChildNodes.Count >= 1)
                        nod = settingDoc.DocumentElement;
                }
                var prexAtt = "xmlns";
                var kmlStr = "http://www.opengis.net/kml/2.2";
                if(nod != null && nod.Attributes != null && nod.Attributes.Cast<XmlAttribute>().Any(m => m.Name.Equals("xmlns")))
                {
                    var att= nod.Attributes[prexAtt];
                    att.Value = kmlStr;
                }else
                {
                    var attN = settingDoc.CreateAttribute(prexAtt);
                    attN.Value = kmlStr;
                    nod.Attributes.Append(attN);
                }
                if (nod.FirstChild!=null&& nod.FirstChild.Attributes != null && nod.FirstChild.Attributes.Cast<XmlAttribute>().Any(m => m.Name.Equals("xmlns")))
                {
                    var att = nod.FirstChild.Attributes[prexAtt];
                    att.Value = kmlStr;
                }
                settingDoc.Save(filePath);
            }
        }

        /// <summary>
        ///   Private helper method that names the unnamed layers of the collection 
        ///   and makes duplicate layer names unique
        /// </summary>
        private void DealFeatureLayerName(FeatureLayerCollection coll)
        {
            if (coll != null)
            {
                var noNameFls = coll.FeatureLayers.Where(m => string.IsNullOrWhiteSpace(m.LayerName)).ToList();
                // The unnamed layers are collected once, so naming a layer does not change the set
                // and every unnamed layer is given a name.
                for (int i = 0; i < noNameFls.Count(); i++)
                {
                    var n = noNameFls.ElementAt(i);
                    // Names come from the index among the unnamed layers only, e.g. three unnamed
                    // layers become "0", "1" and "2" whatever their positions in the whole
                    // collection.
                    n.LayerName = i.ToString();
                }
               
                // Distinct compares names exactly, but the matching below ignores case, so "Roads"
                // and "roads" are treated as one group.
                var nms = coll.FeatureLayers.Select(m => m.LayerName).Distinct();
                foreach (var n in nms)
                {
                    var fls= coll.FeatureLayers.Where(m => m.LayerName.Equals(n, StringComparison.OrdinalIgnoreCase));
                    var count = fls.Count();
                    if (count > 1)
                    {
                        // fls is a lazy query, so each pass re-runs it. Renaming the last match
                        // takes that layer out of the group, and the next pass picks the layer
                        // before it. For three layers named "A", the third becomes "A_1", the
                        // second "A_2" and the first stays "A". Each renamed layer keeps its old
                        // name in SourceLayerName.
                        for (int i = 1; i < count; i++)
                        {
                            var temp = fls.ElementAt(fls.Count() - 1);
                            temp.SourceLayerName = temp.LayerName;
                            temp.LayerName = temp.LayerName + "_" + i.ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds to totalCount one for each placemark at any depth below root; other feature kinds
        /// are not counted.
        /// </summary>
        private void GetTotal(SharpKml.Dom.Container root)
        {
            var parent = root as SharpKml.Dom.Container;
            if (parent.Features != null)
            {
                foreach (var child in parent.Features)
                {
                    if (child is Container)
                        GetTotal(child as Container);
                    else if (child is Placemark)
                        totalCount++;
                }
            }
        }
        /// <summary>
        /// Nested containers are converted by the recursive call first, so their layers enter the
        /// collection before the layer of their parent. A container whose own placemarks yield no
        /// features adds no layer.
        /// </summary>
        private void ConvertContainer(SharpKml.Dom.Container root)
        {
            var parent = root as SharpKml.Dom.Container;
            List<Feature> allFeatures = new List<Feature>();
            if (parent.Features != null)
            {
                foreach (var child in parent.Features)
                {
                    if (child is Container)
                    {
                        ConvertContainer(child as Container);
                    }
                    else if (child is Placemark)
                    {
                        // A failing placemark is logged and skipped so the rest of the file still
                        // loads. The finally block still advances the progress counter, so the
                        // fraction reaches count / totalCount for failed placemarks too.
                        try
                        {
                            var features = ConvertPlacemark(child as Placemark);
                            allFeatures.AddRange(features.ToArray());                            
                        }
                        catch (Exception ex)//出错则写入日志，避免程序终断
                        {
                            _logs.AddLog("Feature convert error!", ex, LogLevel.Error);
                        }
                        finally
                        {
                            count++;
                            if (Progress != null)
                                Progress(_filePath, new ProgressEventArgs(count / totalCount, 0, 0));
                        }
                    }
                }
            }
            // Every feature here has a geometry, because the converters never add null ones, so
            // grouping by OgcGeometryType is safe. Each geometry type becomes a separate layer.
            var featureList = allFeatures.GroupBy(m => m.Geometry.OgcGeometryType);
            int groupCount = featureList.Count();
            if (groupCount > 0)
            {
                foreach (var fets in featureList)
                {
                    if (fets == null || fets.Count() == 0)//空文件夹
                    {
                        continue;
                    }                    
                    else
                    {
                        string sName = string.Empty;
                        // A single geometry type keeps the container's name. Several types get
                        // suffixes, e.g. "Roads - Point" and "Roads - LineString".
                        if (groupCount == 1)
                            sName = root.Name;
                        else
                            sName = root.Name + " - " + fets.FirstOrDefault().Geometry.OgcGeometryType.ToString();                        

                        var featureLayer = Common.CreateFeatureLayer(sName, fets,this._logs);
                        featureLayerCollection.FeatureLayers.Add(featureLayer);
                        featureLayerCollection.FeatureLayers.AddRange(featureLayer.OtherGeometryTypeFeatureLayers);
                    }
                }
            }
        }        

        /// <summary>
        ///   Converts the specified <see cref = "Placemark" /> into one or more <see cref = "Feature" />, each one composed
        ///   of an <see cref = "IGeometry" /> and an associated <see cref = "AttributesTable" />
        /// </summary>
        /// <param name = "placemark">
        ///   The placemark.
        /// </param>
        /// <returns>
        ///   A collection of <see cref = "Feature" />
        /// </returns>
        private List<Feature> ConvertPlacemark(SharpKml.Dom.Placemark placemark)
        {
            // The same attribute table object is passed to every feature built from this
            // placemark. A placemark without a convertible geometry yields an empty list.
            var features = new List<Feature>();
            var att = ConvertAttributes(placemark);
            if (placemark.Geometry is MultipleGeometry)
            {
                var geos = ConvertGeometries(placemark.Geometry as MultipleGeometry);
                geos.ForEach(geo => features.Add(new Feature(geo, att)));
            }
            else if (placemark.Geometry is SharpKml.Dom.GX.MultipleTrack)
            {
                var geos = ConvertMultiTrack(placemark.Geometry as SharpKml.Dom.GX.MultipleTrack);
                geos.ForEach(geo => features.Add(new Feature(geo, att)));
            }
            else
            {
                var geo = ConvertGeometry(placemark.Geometry);
                if (geo != null)
                {
                    var feature = new Feature(geo, att);
                    features.Add(feature);
                }
            }
            return features;
        }

        /// <summary>
        ///   Private helper method that converts the attribute associated with the given <see cref = "Placemark" />
        ///   into an <see cref = "AttributesTable" />
        /// </summary>
        private AttributesTable ConvertAttributes(SharpKml.Dom.Placemark placemark)
        {
            var attTable = new AttributesTable();
            if (placemark.Name != null)
            {
                var labelFiledName = "Name";
                // A point's name goes into the field named by Settings.Default.TextStringFieldName
                // instead of "Name", so point names can serve as text labels.
                if (placemark.Geometry is SharpKml.Dom.Point)
                    labelFiledName = Settings.Default.TextStringFieldName;
                attTable.AddAttribute(labelFiledName, placemark.Name);
            }

            if (placemark.Description != null && placemark.Description.Text != null)
                attTable.AddAttribute("Description", placemark.Description.Text);

            if (placemark.ExtendedData != null)
            {
                foreach (var data in placemark.ExtendedData.Data)
                {
                    // A Data entry whose name is already a column is skipped. This means Name and
                    // Description set above win, and a repeated Data name keeps its first value.
                    if (!attTable.Exists(data.Name))
                        attTable.AddAttribute(data.Name, data.Value);
                }
            }

            return attTable;
        }

        /// <summary>
        ///   Converts the specified <see cref = "Geometry" /> into an <see cref = "IGeometry" />
        /// </summary>
        private IGeometry ConvertGeometry(SharpKml.Dom.Geometry geo)
        {
            if (geo is SharpKml.Dom.Point)
            {
                var kmlPoint = geo as SharpKml.Dom.Point;
                if (kmlPoint.Coordinate != null)
                {
                    double z = 0;
                    if (kmlPoint.Coordinate.Altitude.HasValue)
                        z = kmlPoint.Coordinate.Altitude.Value;
                    return new NetTopologySuite.Geometries.Point(kmlPoint.Coordinate.Longitude, kmlPoint.Coordinate.Latitude, z);
                }
            }
            else if (geo is SharpKml.Dom.LineString)
            {
                var kmlLine = geo as SharpKml.Dom.LineString;
                if (kmlLine.Coordinates != null)
                {
                    var coords = new List<Coordinate>();
                    foreach (var vector in kmlLine.Coordinates)
                    {
                        if (vector != null)
                        {
                            double z = 0;
                            if (vector.Altitude.HasValue)
                                z = vector.Altitude.Value;
                            coords.Add(new Coordinate(vector.Longitude, vector.Latitude, z));
                        }
                    }
                    // Lines with fewer than two usable coordinates return null rather than a
                    // degenerate line.
                    if (coords.Count >= 2)
                        return new NetTopologySuite.Geometries.LineString(coords.ToArray());
                }
            }
            else if (geo is SharpKml.Dom.Polygon)
            {
                var polygon = geo as SharpKml.Dom.Polygon;
                if (polygon.OuterBoundary != null && polygon.OuterBoundary.LinearRing != null)
                {
                    var coords = new List<Coordinate>();
                    foreach (var vector in polygon.OuterBoundary.LinearRing.Coordinates)
                    {
                        if (vector != null)
                        {
                            double z = 0;
                            if (vector.Altitude.HasValue)
                                z = vector.Altitude.Value;
                            coords.Add(new Coordinate(vector.Longitude, vector.Latitude, z));                            
                        }
                    }
                    // An outer ring of two coordinates or fewer cannot form an area, so it is
                    // returned as a LineString of those points instead of a polygon.
                    if (coords.Count <= 2) //只有两个点的，只好弄成线条了
                        return new NetTopologySuite.Geometries.LineString(coords.ToArray());                    
                    // Closes the ring when the last coordinate differs from the first, e.g. A, B,
                    // C becomes A, B, C, A.
                    if (!coords[0].Equals(coords[coords.Count - 1]))
                        coords.Add(coords[0]);
                    var outerRing = new NetTopologySuite.Geometries.LinearRing(coords.ToArray());
                    if (polygon.InnerBoundary == null || polygon.InnerBoundary.Count() == 0)
                        return new NetTopologySuite.Geometries.Polygon(outerRing);
                    else
                    {
                        //处理内环
                        if (polygon.InnerBoundary != null)
                        {
                            var innerHoles = new List<NetTopologySuite.Geometries.LinearRing>();
                            foreach (var innerLine in polygon.InnerBoundary)
                            {
                                if (innerLine.LinearRing != null)
                                {
                                    coords = new List<Coordinate>();
                                    foreach (var vector in innerLine.LinearRing.Coordinates)
                                    {
                                        if (vector != null)
                                        {
                                            double z = 0;
                                            if (vector.Altitude.HasValue)
                                                z = vector.Altitude.Value;
                                            coords.Add(new Coordinate(vector.Longitude, vector.Latitude, z));
                                        }
                                    }
                                    // A hole with two coordinates or fewer is skipped rather than
                                    // failing the whole polygon. If every hole is skipped, the
                                    // polygon is built with an empty hole array.
                                    if (coords.Count <= 2)
                                    {
                                        continue;
                                    }
                                    if (!coords[0].Equals(coords[coords.Count - 1]))
                                        coords.Add(coords[0]);
                                    innerHoles.Add(new NetTopologySuite.Geometries.LinearRing(coords.ToArray()));
                                }
                            }
                            return new NetTopologySuite.Geometries.Polygon(outerRing, innerHoles.ToArray());
                        }
                    }
                }
            }
            else if (geo is SharpKml.Dom.GX.Track)
            {
                var kmlLine = geo as SharpKml.Dom.GX.Track;
                if (kmlLine.Coordinates != null)
                {
                    var coords = new List<Coordinate>();
                    foreach (var vector in kmlLine.Coordinates)
                    {
                        if (vector != null)
                        {
                            double z = 0;
                            if (vector.Altitude.HasValue)
                                z = vector.Altitude.Value;
                            coords.Add(new Coordinate(vector.Longitude, vector.Latitude, z));
                        }
                    }
                    // A track is converted to a plain LineString. Its coordinates are kept but no
                    // timing information is carried over.
                    if (coords.Count >= 2)
                        return new NetTopologySuite.Geometries.LineString(coords.ToArray());
                }
            }
            return null;
        }

        /// <summary>
        ///   Converts the specified <see cref = "MultipleGeometry" /> into a <see cref = "List{T}" /> of 
        ///   <see cref = "IGeometry" s. />
        /// </summary>
        private List<IGeometry> ConvertGeometries(MultipleGeometry geos)
        {
            // A null MultipleGeometry yields an empty list. Children that ConvertGeometry does not
            // handle, including a nested MultipleGeometry, come back null and are left out.
            var geometryList = new List<IGeometry>();
            if (geos != null)
            {
                foreach (var geo in geos.Geometry)
                {
                    var geometry = ConvertGeometry(geo);
                    if (geometry != null)
                        geometryList.Add(geometry);
                }
            }
            return geometryList;
        }

        private List<IGeometry> ConvertMultiTrack(SharpKml.Dom.GX.MultipleTrack mTrack)
        {
            // Each track becomes its own LineString using the same rules as the single gx:Track
            // case. Tracks with fewer than two coordinates are dropped, so the list may be shorter
            // than the number of tracks.
            var geometryList = new List<IGeometry>();
            if (mTrack != null)
            {
                foreach (var tck in mTrack.Tracks)
                {
                    if (tck.Coordinates != null)
                    {
                        var coords = new List<Coordinate>();
                        foreach (var vector in tck.Coordinates)
                        {
                            if (vector != null)
                            {
                                double z = 0;
                                if (vector.Altitude.HasValue)
                                    z = vector.Altitude.Value;
                                coords.Add(new Coordinate(vector.Longitude, vector.Latitude, z));
                            }
                        }
                        if (coords.Count >= 2)
                            geometryList.Add(new NetTopologySuite.Geometries.LineString(coords.ToArray()));
                    }
                }
            }
            return geometryList;
        }
    }
}
