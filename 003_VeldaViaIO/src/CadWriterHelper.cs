/*
 * Converts a collection of feature layers into a DXF model. WriteDxfModel walks the layers,
 * creates a matching CAD layer for each, turns the features' geometry into DXF entities and
 * attaches each feature's attributes to its entities as extended data. WriteGeometry sends each
 * geometry to a per-type writer: lines and polygon rings become lightweight polylines, and points
 * become either points or text. A text style created at the start of WriteDxfModel is kept in a
 * field for later text entities. A shared log collection records per-layer and per-feature
 * outcomes, and a Progress event reports the running fraction.
 */
using NetTopologySuite.Geometries;
using Point = NetTopologySuite.Geometries.Point;
using VeldaVia.Coord;
using VeldaVia.IO.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;
using WW.Collections.Generic;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Text;
using WW.Math;

namespace VeldaVia.IO
{
    internal partial class CadWriterHelper
    {
        /// <summary>
        /// Created once per helper and never cleared here, so reusing one instance for several
        /// exports accumulates all their entries.
        /// </summary>
        private LogCollection _logs;

        // Held by the other half of this partial class, which is missing; 009's copy of this
        // writer (FeatureLayerDxfExporter) puts layer "0" on the built-in layer the same way.
        private const string FIGURE_LAYER_NAME = "0";

        /// <summary>
        /// Set by WriteDxfModel before any feature is written; WriteText only applies it when it is
        /// non-null, so text still gets written if style setup fails.
        /// </summary>
        private DxfTextStyle _songTextStyle;

        public CadWriterHelper()
        {
            _logs = new LogCollection();
        }

        public LogCollection Logs { get { return _logs; } }

        /// <summary>
        /// Raised once per feature in a layer that is not skipped, with the fraction done as the
        /// first value.
        /// </summary>
        public event ProgressEventHandler Progress;

        public DxfModel WriteDxfModel(FeatureLayerCollection featureLayerCollection)
        {
            // Both counters are floats so index / count gives a fraction; with two typed layers of
            // 3 and 5 features, progress goes 1/8, 2/8 … 8/8 = 1.
            float index = 0;

            float count = 0;
            count = GetTotalCount(featureLayerCollection);

            DxfModel dxfModel = new DxfModel(DxfVersion.Dxf21);

            // Any exception while building the text style is swallowed so the export goes on
            // without it.
            try
            {
                _songTextStyle = new DxfTextStyle("宋体", "");
                TrueTypeFontDescriptor fontDesc = new TrueTypeFontDescriptor();
                fontDesc.FontFilename = "MSYH.TTF";

                _songTextStyle.TrueTypeFontDescriptor = fontDesc;
                dxfModel.TextStyles.Add(_songTextStyle);
            }
            catch
            {
            }

            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                string layerName = featureLayer.LayerName;

                _logs.AddLog(layerName, null, "开始输出 " + layerName + " 图层共计" + featureLayer.Features.Length.ToString(), LogLevel.Debug);

                // A non-empty layer with no geometry type is skipped, along with its features.
                // GetTotalCount leaves such layers out too, so the progress fraction still ends at
                // 1.
                if ((featureLayer.Features.Length > 0 && !featureLayer.GeometryType.HasValue))
                {
                    _logs.AddLog(layerName, null, "无法获取图层类型", LogLevel.Info);
                    continue;
                }

                // May return null for a blank layer name, in which case entities keep whatever
                // layer they were created with.
                DxfLayer dxfLayer = AddLayer(dxfModel, featureLayer);

                List<DxfEntity> dxfEntities = new List<DxfEntity>();

                foreach (var feature in featureLayer.Features)
                {
                    index++;

                    if (Progress != null)
                        Progress(feature, new ProgressEventArgs(index / count, 0, 0, null));

                    List<DxfEntity> entities = null;

                    // A geometry failure drops only this feature; the log uses the first attribute
                    // value as its id. The null-conditional keeps a null geometry from failing the
                    // log call itself.
                    try
                    {
                        entities = WriteGeometry(feature);
                    }
                    catch (Exception ex)
                    {
                        string fig = GetFeatureID(feature);

                        _logs.AddLog(layerName, fig, "输出 " + feature.Geometry?.OgcGeometryType.ToString() + " 失败", ex, LogLevel.Info);
                        continue;
                    }
                    if (entities != null)
                    {
                        // A failure while setting layers or attributes is logged, but the entities
                        // are still added below, possibly carrying only part of the attributes.
                        try
                        {
                            foreach (DxfEntity entity in entities)
                            {
                                if (dxfLayer != null)
                                    entity.Layer = dxfLayer;

                                WriteAttribute(dxfModel, feature, entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            string fig = GetFeatureID(feature);

                            _logs.AddLog(layerName, fig, "输出 属性 失败", ex, LogLevel.Info);
                        }

                        dxfEntities.AddRange(entities);
                    }
                }

                // Entities are gathered per layer and appended in one call after that layer's
                // loop.
                dxfModel.Entities.AddRange(dxfEntities);
                // Records the layer name as the layer's save path, since all layers go into the
                // one model.
                featureLayer.SavePath = featureLayer.LayerName;

                _logs.AddLog(layerName, null, "完成输出 " + layerName + " 图层有效 " + dxfEntities.Count.ToString(), LogLevel.Debug);
            }

            return dxfModel;
        }

        /// <summary>
        /// Counts only layers with a geometry type; this matches the feature loop in WriteDxfModel,
        /// where only those layers' features advance the index.
        /// </summary>
        private float GetTotalCount(FeatureLayerCollection featureLayerCollection)
        {
            float result = 0.0f;

            foreach(var featureLayer in featureLayerCollection.FeatureLayers)
            {
                if (featureLayer.GeometryType.HasValue)
                {
                    result = result + featureLayer.Features.Length;
                }
            }

            return result;
        }

        /// <summary>
        /// Used only for log messages: the first attribute value as a string, or an empty string
        /// when the feature has no attributes.
        /// </summary>
        private string GetFeatureID(NetTopologySuite.Features.IFeature feature)
        {
            string fid = string.Empty;

            if (feature.Attributes.Count > 0)
                fid = Convert.ToString((( object[]) feature.Attributes.GetValues())[0]);

            return fid;
        }

        /// <summary>
        /// A blank name gives null, the name "0" reuses the model's existing layer "0", and any
        /// other name gets a new layer colored from Common.MarkColor(150, 255).
        /// </summary>
        private DxfLayer AddLayer(DxfModel model, FeatureLayer featureLayer)
        {
            DxfLayer dxfLayer = null;

            if (!string.IsNullOrWhiteSpace(featureLayer.LayerName))
            {
                if (featureLayer.LayerName == FIGURE_LAYER_NAME)
                {
                    dxfLayer = model.Layers["0"];
                }
                else
                {
                    dxfLayer = new DxfLayer(featureLayer.LayerName);

                    System.Drawing.Color color = Common.MarkColor(150, 255);
                    dxfLayer.Color = WW.Cad.Model.Color.CreateFromRgb(color.R, color.G, color.B);
                    model.Layers.Add(dxfLayer);
                }
            }

            return dxfLayer;
        }

        /// <summary>
        /// Stores each attribute as its own extended-data record on the entity, with an application
        /// id named after the attribute. Names and values are read by the same index, so they must
        /// stay in matching order.
        /// </summary>
        private void WriteAttribute(DxfModel model,NetTopologySuite.Features.IFeature feature, DxfEntity entity)
        {
            int count = 0;

            while (count < feature.Attributes.Count)
            {
                // The names and values arrays are fetched again on every pass of the loop.
                var name = feature.Attributes.GetNames()[count];

                object value = (( object[]) feature.Attributes.GetValues())[count];

                // A null value is stored as an empty string instead of being skipped.
                if (value == null)
                    value = "";

                DxfAppId dxfAppId = null;

                // The existence check ignores case, so a second attribute that differs only in
                // case reuses the first one's id and does not register a new one.
                if (!model.AppIds.Any(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                {
                    dxfAppId = new DxfAppId(name);
                    model.AppIds.Add(dxfAppId);
                }
                else
                    dxfAppId = model.AppIds[name];

                DxfExtendedData dxfExtendedData = new DxfExtendedData(dxfAppId);

                IExtendedDataValue dxfExtendedDataValue = null;
                // Only int, short and double keep a numeric type; anything else, such as a long,
                // float or date, is written as its ToString() text.
                if (value is int)
                    dxfExtendedDataValue = new DxfExtendedData.Int32((int)value);
                else if (value is short)
                    dxfExtendedDataValue = new DxfExtendedData.Int16((short)value);
                else if (value is double)
                    dxfExtendedDataValue = new DxfExtendedData.Double((double)value);
                else
                    dxfExtendedDataValue = new DxfExtendedData.String(value.ToString());

                dxfExtendedData.Values.Add(dxfExtendedDataValue);

                entity.ExtendedDataCollection.Add(dxfExtendedData);
                count++;
            }
        }

        /// <summary>
        /// Always returns a list, possibly empty. Geometry types without a case, such as a geometry
        /// collection, add nothing and are not logged. A null geometry throws at the switch, and
        /// the caller logs that feature as failed.
        /// </summary>
        private List<DxfEntity> WriteGeometry(NetTopologySuite.Features.IFeature feature)
        {
            DxfEntity entity = null;
            List<DxfEntity> entities = null;
            List<DxfEntity> result = new List<DxfEntity>();

            switch (feature.Geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point:

                    string fieldname = Settings.Default.TextStringFieldName;

                    // A point whose feature has the configured text field becomes text, not a
                    // point. If the text is empty, WriteText returns null and the feature adds
                    // nothing, with no point written instead.
                    if (feature.Attributes.Exists(fieldname))
                    {
                        // A null value in that field makes ToString throw, which the caller logs
                        // as a failed feature.
                        entity = WriteText(feature.Geometry as Point, feature.Attributes[fieldname].ToString());

                        if (entity != null)
                            result.Add(entity);
                    }
                    else
                    {
                        entity = WritePoint(feature);

                        if (entity != null)
                            result.Add(entity);
                    }

                    break;

                case OgcGeometryType.MultiPoint:

                    entities = WriteMultiPoint(feature);

                    if (entities != null)
                        result.AddRange(entities);
                    break;

                case OgcGeometryType.LineString:

                    entity = WriteLineString(feature);

                    if (entity != null)
                        result.Add(entity);
                    break;

                case OgcGeometryType.MultiLineString:

                    entities = WriteMultiLineString(feature);

                    if (entities != null)
                        result.AddRange(entities);
                    break;

                case OgcGeometryType.Polygon:

                    entities = WritePolygon(feature);

                    if (entities != null)
                        result.AddRange(entities);
                    break;

                case OgcGeometryType.MultiPolygon:

                    entities = WriteMultiPolygon(feature);

                    if (entities != null)
                        result.AddRange(entities);
                    break;
            }

            return result;
        }

        private DxfEntity WritePoint(NetTopologySuite.Features.IFeature feature)
        {
            return WritePoint(feature.Geometry as Point);
        }

        private List<DxfEntity> WriteMultiPoint(NetTopologySuite.Features.IFeature feature)
        {
            MultiPoint multiPoint = feature.Geometry as MultiPoint;

            if (multiPoint == null)
                return null;

            List<DxfEntity> result = new List<DxfEntity>();

            foreach (Point point in multiPoint.Geometries)
            {
                DxfEntity entity = WritePoint(point);

                if (entity != null)
                    result.Add(entity);
            }

            return result;
        }

        private DxfEntity WritePoint(Point point)
        {
            if (point == null)
                return null;

            // A missing Z is replaced with 0 on the feature's own point object, not on a copy, so
            // the source geometry is changed.
            if (double.IsNaN(point.Z)) point.Z = 0;

            return new DxfPoint(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Also writes 0 into a NaN Z on the source point, as WritePoint does.
        /// </summary>
        private DxfEntity WriteText(Point point, string textString)
        {
            if (point == null || string.IsNullOrEmpty(textString))
                return null;

            if (double.IsNaN(point.Z)) point.Z = 0;

            // Passed as the third argument of the text constructor. Coordinates inside degree-like
            // ranges get 0.00001, others get 1.
            double angle = 1;

            // Either axis order qualifies. (116.4, 39.9) and (39.9, 116.4) both give 0.00001,
            // while (500000, 4400000) keeps 1.
            if ((Math.Abs(point.X) <= 360) && (Math.Abs(point.Y) <= 90) || (Math.Abs(point.Y) <= 360) && (Math.Abs(point.X) <= 90))
                angle = 0.00001;

            DxfText text = new DxfText(textString, new Point3D(point.X, point.Y, point.Z), angle);

              if(_songTextStyle!=null)
                  text.Style = _songTextStyle;

            return text;
        }

        private DxfEntity WriteLineString(NetTopologySuite.Features.IFeature feature)
        {
            double? elevation = GetElevation(feature);
            return WriteLineString(feature.Geometry as LineString, elevation);
        }

        /// <summary>
        /// Reads the configured elevation field. A missing field, null value or text that
        /// double.TryParse rejects under the current culture gives null. For example "12.5" gives
        /// 12.5 and "abc" gives null.
        /// </summary>
        private static double? GetElevation(NetTopologySuite.Features.IFeature feature)
        {
            string fieldname = Settings.Default.ElevationFieldName;
            double? elevation = null;

            if (feature.Attributes.Exists(fieldname))
            {
                if (feature.Attributes[fieldname] != null)
                {
                    double rr;

                    if (double.TryParse(feature.Attributes[fieldname].ToString(), out rr))
                        elevation = rr;
                }
            }
            return elevation;
        }

        private List<DxfEntity> WriteMultiLineString(NetTopologySuite.Features.IFeature feature)
        {
            MultiLineString multiLineString = feature.Geometry as MultiLineString;

            if (multiLineString == null)
                return null;

            // Parsed once and shared by every part of the multi-line, so all parts get the same
            // elevation.
            double? elevation = GetElevation(feature);

            List<DxfEntity> result = new List<DxfEntity>();
            foreach (LineString lineString in multiLineString.Geometries)
            {
                DxfEntity entity = WriteLineString(lineString, elevation);

                if (entity != null)
                    result.Add(entity);
            }

            return result;
        }

        /// <summary>
        /// Only X and Y go into the vertices. Height comes from the elevation argument or, failing
        /// that, from the first coordinate's Z, so a line keeps one elevation even when its Z
        /// varies.
        /// </summary>
        private DxfEntity WriteLineString(LineString lineString, double? elevation = null)
        {
            if (lineString == null)
                return null;

            DxfLwPolyline dxfLwPolyline = new DxfLwPolyline();
            foreach (var coord in lineString.Coordinates)
            {
                dxfLwPolyline.Vertices.Add(coord.X, coord.Y);
            }

            if (elevation.HasValue)
                dxfLwPolyline.Elevation = elevation.Value;
            else if (lineString.Coordinates.Length > 0)
            {
                var coord = lineString.Coordinates[0];

                // The first coordinate's Z is used only when it is a real, non-zero number. A line
                // starting at Z 0 or NaN keeps the polyline's default elevation even if later
                // points have height.
                if (!double.IsNaN(coord.Z) && coord.Z != 0 && (dxfLwPolyline.Elevation == 0||double.IsNaN(dxfLwPolyline.Elevation)))
                    dxfLwPolyline.Elevation = coord.Z;
            }

            return dxfLwPolyline;
        }

        private List<DxfEntity> WritePolygon(NetTopologySuite.Features.IFeature feature)
        {
            double? elevation = GetElevation(feature);
            return WritePolygon(feature.Geometry as Polygon, elevation);
        }

        private List<DxfEntity> WriteMultiPolygon(NetTopologySuite.Features.IFeature feature)
        {
            MultiPolygon multiPolygon = feature.Geometry as MultiPolygon;

            if (multiPolygon == null)
                return null;

            double? elevation = GetElevation(feature);

            List<DxfEntity> ret = new List<DxfEntity>();
            foreach (Polygon polygon in multiPolygon.Geometries)
            {
                var entities = WritePolygon(polygon, elevation);

                if (entities != null)
                    ret.AddRange(entities);
            }

            return ret;
        }

        /// <summary>
        /// The shell and each hole become separate closed polylines in one flat list. Nothing in
        /// the output marks which ring was a hole.
        /// </summary>
        private List<DxfEntity> WritePolygon(Polygon polygon, double? elevation=null)
        {
            if (polygon == null)
                return null;

            List<DxfEntity> result = new List<DxfEntity>();

            // The shell entity is added without a null check, because WriteLinearString always
            // returns a polyline.
            if (polygon.Shell != null)
            {
                var entity = WriteLinearString(polygon.Shell.Coordinates, elevation);

                result.Add(entity);
            }
            
            if (polygon.Holes != null)
            {
                foreach (var hole in polygon.Holes)
                {
                    if (hole != null)
                    {
                        var entity = WriteLinearString(hole.Coordinates, elevation);

                        result.Add(entity);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a closed polyline from ring coordinates. Unlike WriteLineString, it checks every
        /// coordinate's Z, not just the first.
        /// </summary>
        private static DxfLwPolyline WriteLinearString(Coordinate[] coords, double? elevation)
        {
            DxfLwPolyline dxfLwPolyline = new DxfLwPolyline();

            foreach (Coordinate coord in coords)
            {
                dxfLwPolyline.Vertices.Add(coord.X, coord.Y);

                // With an elevation given, the same value is assigned on every pass, so the result
                // is that value.
                if (elevation.HasValue)
                    dxfLwPolyline.Elevation = elevation.Value;
                else
                {
                    // Without one, the first real, non-zero Z wins, because later ones only
                    // replace an elevation still at 0 or NaN. Z values NaN, 0, 12, 15 give 12.
                    if (!double.IsNaN(coord.Z) && coord.Z != 0 && (dxfLwPolyline.Elevation == 0 || double.IsNaN(dxfLwPolyline.Elevation)))
                        dxfLwPolyline.Elevation = coord.Z;
                }
            }

            // Marks the ring as closed, so the ring's repeated closing coordinate also stays in as
            // its own vertex.
            dxfLwPolyline.Closed = true;
            return dxfLwPolyline;
        }
    }
}
