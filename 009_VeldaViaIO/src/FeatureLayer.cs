using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Data;

using VeldaVia.Coord;

using NetTopologySuite.Geometries;

using NetTopologySuite.IO;
using NetTopologySuite.Features;

using DotSpatial.Data;

using VeldaVia.IO.Format;
using IFeature = NetTopologySuite.Features.IFeature;
using Feature = NetTopologySuite.Features.Feature;

namespace VeldaVia.IO
{
    /// <summary>
    /// Represents a vector layer.
    /// </summary>
    public class FeatureLayer
    {
        /// <summary>
        /// The name of the feature layer.
        /// </summary>
        public string LayerName { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// The original name of the layer
        /// </summary>
        public string SourceLayerName { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// The save path of the feature layer
        /// </summary>
        public string SavePath { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// All vector features in the layer.
        /// </summary>
        public IFeature[] Features
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read copies the list into a new array, so changing the returned array does
                // not change the layer.
                return _featureList.ToArray();
            }
        }
        /// <summary>
        /// Does it contain any vector features.
        /// </summary>
        public bool HasFeature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (Features == null)
                    return false;
                return Features.Length != 0;
            }
        }
        /// <summary>
        /// The fields of feature layer.
        /// </summary>
        public DbaseFieldDescriptor[] Fields
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _dbaseFieldList.ToArray();
            }
        }
        /// <summary>
        /// The geometry type of the feature layer.
        /// </summary>
        public OgcGeometryType? GeometryType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reports the first feature's exact kind, or null for an empty layer. A layer that
                // also holds Polygons still reports MultiPolygon if a MultiPolygon came first.
                if (_featureList == null || _featureList.Count == 0)
                    return null;
                else
                    return this.Features[0].Geometry.OgcGeometryType;
            }
        }
        /// <summary>
        /// The combined extent of the features added to the layer.
        /// </summary>
        public Envelope Extent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _envelope;
            }
        }

        /// <summary>
        /// Creates a new feature layer instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FeatureLayer()
        {
            // Both lists are created here and never replaced, so the Features and Fields getters
            // always return an array.
            this._featureList = new List<IFeature>();
            this._dbaseFieldList = new List<DbaseFieldDescriptor>();
        }
        /// <summary>
        /// Creates a new feature layer instance.
        /// </summary>
        /// <param name="layerName">The name of the layer.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FeatureLayer(string layerName)
            : this()
        {
            this.LayerName = layerName;
        }

        /// <summary>
        /// Adds a vector feature.
        /// </summary>
        /// <param name="feature">The vector feature to add to the layer.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFeature(IFeature feature)
        {
            // The kind check runs only against the first feature, so the first feature fixes the
            // kind for the whole layer. Point and MultiPoint count as one kind, as do LineString
            // with MultiLineString and Polygon with MultiPolygon. If the first feature has any
            // other kind, such as a GeometryCollection, none of these branches match and any
            // feature is accepted.
            if (_featureList.Count > 0)
            {
                if (_featureList[0].Geometry.OgcGeometryType.Equals(OgcGeometryType.Point) || _featureList[0].Geometry.OgcGeometryType.Equals(OgcGeometryType.MultiPoint))
                {
                    if (!feature.Geometry.OgcGeometryType.Equals(OgcGeometryType.Point) && !feature.Geometry.OgcGeometryType.Equals(OgcGeometryType.MultiPoint))
                    {
                        // The message names the first feature's exact type. For a layer that
                        // starts with a MultiPolygon and is then given a LineString, it reports
                        // MultiPolygon against LineString.
                        throw new Exception(string.Format("The feature layer {0} type is {1}, but the added feature type is {2}", LayerName, this.GeometryType, feature.Geometry.OgcGeometryType));
                    }
                }
                if (_featureList[0].Geometry.OgcGeometryType.Equals(OgcGeometryType.LineString) || _featureList[0].Geometry.OgcGeometryType.Equals(OgcGeometryType.MultiLineString))
                {
                    if (!feature.Geometry.OgcGeometryType.Equals(OgcGeometryType.LineString) && !feature.Geometry.OgcGeometryType.Equals(OgcGeometryType.MultiLineString))
                    {
                        throw new Exception(string.Format("The feature layer {0} type is {1}, but the added feature type is {2}", LayerName, this.GeometryType, feature.Geometry.OgcGeometryType));
                    }
                }

                if (_featureList[0].Geometry.OgcGeometryType.Equals(OgcGeometryType.Polygon) || _featureList[0].Geometry.OgcGeometryType.Equals(OgcGeometryType.MultiPolygon))
                {
                    if (!feature.Geometry.OgcGeometryType.Equals(OgcGeometryType.Polygon) && !feature.Geometry.OgcGeometryType.Equals(OgcGeometryType.MultiPolygon))
                    {
                        throw new Exception(string.Format("The feature layer {0} type is {1}, but the added feature type is {2}", LayerName, this.GeometryType, feature.Geometry.OgcGeometryType));
                    }
                }
            }
            _featureList.Add(feature);
            // The first feature's envelope seeds the extent. Each later feature widens it with
            // ExpandedBy, so Extent stays null until a feature is added.
            if (_envelope == null)
                _envelope = feature.Geometry.EnvelopeInternal;
            else
                _envelope = _envelope.ExpandedBy(feature.Geometry.EnvelopeInternal);
        }
        /// <summary>
        /// Adds vector features.
        /// </summary>
        /// <param name="features">The vector features to add to the layer.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFeatures(IFeature[] features)
        {
            // A null array does nothing, and null entries inside it are skipped.
            if (features != null)
            {
                foreach (IFeature f in features)
                {
                    if (f != null)
                        AddFeature(f);
                }
            }
        }
        /// <summary>
        /// Removes the specified feature from the layer.
        /// </summary>
        /// <param name="feature">The vector features to be deleted.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveFeature(IFeature feature)
        {
            return _featureList.Remove(feature);
        }
        /// <summary>
        /// Removes the specified feature at the specified index.
        /// </summary>
        /// <param name="index">The index of the feature to delete.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveFeatureAt(int index)
        {
            _featureList.RemoveAt(index);
        }

        /// <summary>
        /// Adds field to the feature layer.
        /// </summary>
        /// <param name="field">The field to be added.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddField(DbaseFieldDescriptor field)
        {
            // Names are compared case-insensitively, so "Name" and "NAME" count as one field. The
            // second one is refused and false is returned.
            if (_dbaseFieldList.Any(m => m.Name.Equals(field.Name, StringComparison.OrdinalIgnoreCase)))
                return false;
            _dbaseFieldList.Add(field);
            return true;
        }
        /// <summary>
        /// Removes the specified field from the feature layer.
        /// </summary>
        /// <param name="field">The field to be deleted.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveField(DbaseFieldDescriptor field)
        {
            return _dbaseFieldList.Remove(field);
        }
        /// <summary>
        /// Removes the specified field at the specified index.
        /// </summary>
        /// <param name="index">The index of the field to delete.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveFieldAt(int index)
        {
            _dbaseFieldList.RemoveAt(index);
        }

        /// <summary>
        /// Convert the feature layer to a DotSpatial.Data.FeatureSet
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FeatureSet ToFeatureSet()
        {
            FeatureSet featureset = new FeatureSet();
            featureset.Name = LayerName;
            if (Fields != null)
            {
                foreach (DbaseFieldDescriptor field in Fields)
                {
                    // Each field becomes a column of the same name and type. Attributes can only
                    // be copied for names that exist here.
                    featureset.DataTable.Columns.Add(new DataColumn(field.Name, field.Type));
                }
            }
            if (Features != null)
            {
                foreach (IFeature feature in Features)
                {
                    DotSpatial.Data.IFeature f = featureset.AddFeature(feature.Geometry);
                    // Attribute writes are grouped between BeginEdit and EndEdit on the row.
                    f.DataRow.BeginEdit();
                    if (Fields != null)
                    {
                        foreach (DbaseFieldDescriptor field in Fields)
                        {
                            if (feature.Attributes.Exists(field.Name))
                            {
                                object o = feature.Attributes[field.Name];
                                // Null and blank values are skipped, so the column keeps the value
                                // the new row started with.
                                if (o != null && !string.IsNullOrWhiteSpace(o.ToString()))
                                {
                                    try
                                    {
                                        // A value the column cannot take, such as text in a
                                        // numeric column, is dropped without an error so the rest
                                        // of the row is still written.
                                        f.DataRow[field.Name] = o;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                    f.DataRow.EndEdit();
                }
            }
            return featureset;
        }

        /// <summary>
        /// ILineString projection conversion
        /// </summary>
        /// <param name="lineString">The line to convert.</param>
        /// <param name="trans">The coordinate transformation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LineString ExportILineString(LineString lineString, CoordTrans trans)
        {
            List<Coordinate> listCoordinate = new List<Coordinate>();
            foreach (Coordinate coor in lineString.Coordinates)
            {
                Coordinate newCoor = ExportICoordinate(coor, trans);
                listCoordinate.Add(newCoor);
            }
            // Fewer than two converted points cannot form a line, so null is returned. Callers
            // must handle a null result.
            if (listCoordinate.Count > 1)
                return new LineString(listCoordinate.ToArray());
            else
                return null;
        }
        /// <summary>
        /// IPolygon projection conversion
        /// </summary>
        /// <param name="polygon">The polygon to convert.</param>
        /// <param name="trans">The coordinate transformation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Polygon ExportIPolygon(Polygon polygon, CoordTrans trans)
        {
            List<Coordinate> listCoordinate = new List<Coordinate>();
            foreach (Coordinate coor in polygon.Shell.Coordinates)
            {
                Coordinate newCoor = ExportICoordinate(coor, trans);
                listCoordinate.Add(newCoor);
            }
            Coordinate[] arrayCoordinate = listCoordinate.ToArray();
            // If the converted shell does not form a closed ring, the whole polygon is dropped by
            // returning null.
            if (!CoordinateArrays.IsRing(arrayCoordinate))
                return null;
            LinearRing shell = new LinearRing(arrayCoordinate);
            List<LinearRing> holes = new List<LinearRing>();
            foreach (LinearRing ring in polygon.Holes)
            {
                listCoordinate = new List<Coordinate>();
                foreach (Coordinate coor in ring.Coordinates)
                {
                    Coordinate newCoor = ExportICoordinate(coor, trans);
                    listCoordinate.Add(newCoor);
                }
                arrayCoordinate = listCoordinate.ToArray();
                // A hole that does not form a closed ring is left out, while the polygon itself is
                // kept.
                if (CoordinateArrays.IsRing(arrayCoordinate))
                    holes.Add(new LinearRing(arrayCoordinate));
            }
            return new Polygon(shell, holes.ToArray());
        }
        /// <summary>
        /// Coordinate projection conversion
        /// </summary>
        /// <param name="coordinate">The coordinate to convert.</param>
        /// <param name="trans">The coordinate transformation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Coordinate ExportICoordinate(Coordinate coordinate, CoordTrans trans)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            // The transformation writes its result into x, y and z. The zeros are only starting
            // values.
            trans.TransCoord(coordinate.X, coordinate.Y, coordinate.Z, out x, out y, out z);
            return new CoordinateZ(x, y, z);
        }

        /// <summary>
        /// Add progress events
        /// </summary>
        public event ProgressEventHandler ExportProgress;
        /// <summary>
        /// Export comparable format file
        /// </summary>
        /// <param name="filePath">Output path</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Export(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            // The format is chosen from the extension including its dot, for example ".shp".
            FileFormatModel m = FileFormatModel.GetFormat(fi.Extension);
            // Progress from the writer is passed on to subscribers through ExportProgress.
            m.WriteProgress += new ProgressEventHandler(feature_WriteProgress);
            return m.Write(filePath, this, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void feature_WriteProgress(object sender, ProgressEventArgs e)
        {
            // This check is needed because the event is null when nobody has subscribed.
            if (ExportProgress != null)
                ExportProgress(sender, e);
        }

        /// <summary>
        /// FeatureSet to FeatureLayer
        /// </summary>
        /// <param name="fs">The feature set to convert.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FeatureLayer FeatureSetToFeatureLayer(IFeatureSet fs)
        {
            FeatureLayer fl = new FeatureLayer();
            fl.LayerName = fs.Name;
            if (fs.DataTable != null && fs.DataTable.Columns != null)
            {
                foreach (DataColumn c in fs.DataTable.Columns)
                {
                    // Fields go through AddField, so a column whose name differs from an earlier
                    // one only by case is not added as a field.
                    DbaseFieldDescriptor field = DbaseFieldDescriptor.GetDbaseField(c.ColumnName, c.DataType);
                    fl.AddField(field);
                }
            }
            if (fs.Features != null)
            {
                foreach (DotSpatial.Data.IFeature feature in fs.Features)
                {
                    AttributesTable atts = new AttributesTable();
                    // Every column is copied as an attribute, including columns that AddField
                    // refused.
                    foreach (DataColumn c in fs.DataTable.Columns)
                    {
                        atts.AddAttribute(c.ColumnName, feature.DataRow[c]);
                    }
                    // AddFeature enforces the layer's geometry kind, so a feature set that mixes
                    // kinds makes this conversion throw.
                    fl.AddFeature(new Feature(feature.Geometry, atts));
                }
            }
            return fl;
        }

        private List<IFeature> _featureList;
        private List<DbaseFieldDescriptor> _dbaseFieldList;
        /// <summary>
        /// Holds the combined extent of all added features, or null before the first feature is
        /// added.
        /// </summary>
        private Envelope _envelope;
    }
}
