/*
 * Converts a list of NetTopologySuite feature layers into one DXF drawing model. ConvertLayers
 * walks each layer and creates a matching DXF layer. It turns each feature's geometry into one or
 * more DXF entities, attaches every attribute as extended data, and appends the entities to the
 * shared model. A failure on one feature is written to Logs and that feature is skipped, so the
 * rest of the export continues. Progress is raised once per feature, as a fraction of the total
 * that GetFeatureCount computes before any conversion starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using NetTopologySuite.Features;
using WW.Cad.Model;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Entities;
using WW.Math;

namespace GisDxfExport
{
    internal class DxfExporter
    {
        /// <summary>
        /// Created in the constructor and only ever appended to, so one exporter reused for several
        /// ConvertLayers calls accumulates the entries of all of them.
        /// </summary>
        public LogCollection Logs { get; private set; }

        public DxfExporter()
        {
            this.Logs = new LogCollection();

        }

        /// <summary>
        /// Handles the progress event.
        /// </summary>
        public event ProgressEventHandler Progress;

        /// <summary>
        /// Builds a <see cref="DxfModel" /> from a FeatureCollection.
        /// </summary>
        /// <param name="featureLayers">Collection of features to transform into a DXF model</param>
        /// <returns>Returns a DxfModel that represents the drawing</returns>
        public DxfModel ConvertLayers(List<FeatureLayer> featureLayers)
        {
            // Both counters are floats so that count / maxcount is a real fraction, e.g. the 3rd
            // of 12 features reports 0.25 rather than integer 0.
            float count = 0;
            float maxcount = 0;
            maxcount = GetFeatureCount(featureLayers);

            // A single model receives the layers and entities of every feature layer in the list.
            var model = new DxfModel(DxfVersion.Dxf21);
            foreach (var featureLayer in featureLayers)
            {
                string layerName = featureLayer.LayerName;
                this.Logs.AddLog(layerName, null, $"Processing layer: {layerName} (feature count: {featureLayer.Features.Length}).", LogLevel.Info);
                // The nested condition skips only layers that have features but no geometry type.
                // An empty layer with a null geometry type still gets a DXF layer and both info
                // logs.
                if (featureLayer.Features.Length > 0)
                    if (featureLayer.GeometryType == null)
                    {
                        this.Logs.AddLog(layerName, null, $"Can not extract dat the feature geometry.", LogLevel.Error);
                        continue;
                    }
                // Null when the layer name is blank, in which case the entities below are left
                // without an assigned layer.
                var layer = GetModelLayer(model, featureLayer);
                var newentities = new List<DxfEntity>();
                foreach (var feature in featureLayer.Features)
                {
                    // Incremented before conversion, so features that fail still advance the
                    // reported progress.
                    count++;
                    if (Progress != null)
                    {
                        // The feature itself is passed as the sender, not the exporter.
                        Progress(feature, new ProgressEventArgs(count / maxcount));
                    }

                    List<DxfEntity> entities = null;
                    try
                    {
                        // Any exception here, such as a null Geometry reaching the type switch, is
                        // logged with the feature's first attribute value as its key, and the
                        // feature contributes no entities.
                        entities = CreateDxfEntities(feature);
                    }
                    catch (Exception er)
                    {
                        var featurekeyattr = GetKeyFeatureAttribute(feature);
                        // The null-conditional keeps this log call from throwing again when the
                        // geometry is null.
                        this.Logs.AddLog(layerName, featurekeyattr, "Handle geometry type: " + feature.Geometry?.OgcGeometryType.ToString() + " .", er, LogLevel.Error);
                        continue;
                    }

                    if (entities != null)
                    {
                        try
                        {
                            // If SetAttributes throws partway, the entities already handled keep
                            // their layer and data, and later ones stay bare. All of them are
                            // still added below.
                            foreach (var entity in entities)
                            {
                                if (layer != null)
                                {
                                    entity.Layer = layer;
                                }
                                SetAttributes(model, feature, entity);
                            }
                        }
                        catch (Exception er)
                        {
                            var featurekeyattr = GetKeyFeatureAttribute(feature);
                            this.Logs.AddLog(layerName, featurekeyattr, "Handle layer AND attributes.", er, LogLevel.Error);
                        }
                        newentities.AddRange(entities);
                    }
                }
                // Entities are added to the model once per layer, after all of its features are
                // processed.
                model.Entities.AddRange(newentities);
                // This count is of entities, not features. A multipolygon with holes yields
                // several entities for one feature.
                this.Logs.AddLog(layerName, null, $"Prepared layer: {layerName} (feature count: {newentities.Count}) for render.", LogLevel.Info);
            }
            return model;
        }

        /// <summary>
        /// //get feature count of all layers.
        /// </summary>
        /// <param name="featureLayers"></param>
        /// <returns></returns>
        private float GetFeatureCount(List<FeatureLayer> featureLayers)
        {
            // Only layers with a known geometry type are counted, which matches the layers
            // ConvertLayers actually iterates; skipped layers do not inflate the denominator.
            float count = 0;
            foreach (var featureLayer in featureLayers)
            {
                if (featureLayer.GeometryType != null)
                {
                    count = count + featureLayer.Features.Length;
                }
            }
            return count;
        }

        /// <summary>
        /// Get text from first column of attributes
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        private string GetKeyFeatureAttribute(IFeature feature)
        {
            // Returns an empty string for a feature with no attributes; otherwise the first
            // attribute value converted with Convert.ToString, which turns null into an empty
            // string.
            string featurekeyattr = string.Empty;
            if (feature.Attributes.Count > 0)
            {
                var attvalues = feature.Attributes.GetValues();
                featurekeyattr = Convert.ToString(attvalues[0]);
            }

            return featurekeyattr;
        }

        /// <summary>
        /// Gets the model layer by name if exist in <see cref="DxfModel" />
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="featureLayer">The layer.</param>
        private DxfLayer GetModelLayer(DxfModel model, FeatureLayer featureLayer)
        {
            DxfLayer dxflayer = null;
            // A blank or whitespace name yields null and adds no layer.
            if (!string.IsNullOrWhiteSpace(featureLayer.LayerName))
            {
                // "0" is the layer every DXF model already contains, so it is looked up instead of
                // being added a second time.
                if (featureLayer.LayerName == "0")
                {
                    dxflayer = model.Layers["0"];
                }
                else
                {
                    // Any other name creates and registers a new DxfLayer on each call.
                    dxflayer = new DxfLayer(featureLayer.LayerName);
                    model.Layers.Add(dxflayer);
                }
            }
            return dxflayer;
        }

        /// <summary>
        /// Sets the DXF attributes.
        /// </summary>
        private void SetAttributes(DxfModel model, IFeature feature, DxfEntity entity)
        {
            // Each attribute becomes its own extended-data group, registered under an application
            // id named after the attribute, holding a single value.
            if (feature.Attributes.Count > 0)
            {
                for (int i = 0; i < feature.Attributes.Count; i++)
                {
                    // Names and values are read from parallel arrays by the same index i, so name
                    // i always pairs with value i.
                    var name = feature.Attributes.GetNames()[i];
                    var value = feature.Attributes.GetValues()[i];
                    if (value == null)
                    {
                        // Null values are stored as empty text, because the type tests below would
                        // otherwise fall through to value.ToString() on null.
                        value = "";
                    }
                    DxfAppId appId = null;
                    // The existence check ignores case, so "Height" and "HEIGHT" share one
                    // registered application id instead of creating two.
                    if (!model.AppIds.Any(a => a.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    {
                        appId = new DxfAppId(name);
                        model.AppIds.Add(appId);
                    }
                    else
                    {
                        appId = model.AppIds[name];
                    }
                    var data = new DxfExtendedData(appId);
                    WW.Cad.Model.IExtendedDataValue dataValue = null;
                    //Actually int, short, double supported by DxfExtendedData
                    if (value is int)
                    {
                        dataValue = new WW.Cad.Model.DxfExtendedData.Int32((int)value);
                    }
                    else if (value is short)
                    {
                        dataValue = new WW.Cad.Model.DxfExtendedData.Int16((short)value);
                    }
                    else if (value is double)
                    {
                        dataValue = new WW.Cad.Model.DxfExtendedData.Double((double)value);
                    }
                    else
                    {
                        dataValue = new WW.Cad.Model.DxfExtendedData.String(value.ToString());
                    }
                    data.Values.Add(dataValue);
                    // The group is attached to the entity only after its value is filled in. Every
                    // entity created from the same feature receives its own copy of all
                    // attributes.
                    entity.ExtendedDataCollection.Add(data);
                }
            }
        }

        /// <summary>
        /// Creates the DXF entities.
        /// </summary>
        private List<DxfEntity> CreateDxfEntities(IFeature feature)
        {
            // Dispatches on the OGC geometry type and returns a list that is never null. Types
            // without a case, such as a geometry collection, produce an empty list, so the feature
            // adds nothing and logs no error.
            DxfEntity entity = null;
            List<DxfEntity> entities = null;
            var newentities = new List<DxfEntity>();
            switch (feature.Geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point:
                    //because dxf text is a type of point i pack point to text entity
                    if (feature.Attributes.Exists("SymbolText"))
                    {
                        entity = CreateTextEntity(feature.Geometry as Point, feature.Attributes["SymbolText"].ToString());
                        if (entity != null)
                        {
                            newentities.Add(entity);
                        }
                    }
                    else
                    {
                        entity = CreatetPointEntity(feature);
                        if (entity != null)
                        {
                            newentities.Add(entity);
                        }
                    }
                    break;
                case OgcGeometryType.MultiPoint:
                    entities = CreatetMultiPointEntities(feature);
                    if (entities != null)
                    {
                        newentities.AddRange(entities);
                    }
                    break;
                case OgcGeometryType.LineString:
                    entity = CreatetLineStringEntity(feature);
                    if (entity != null)
                    {
                        newentities.Add(entity);
                    }
                    break;
                case OgcGeometryType.MultiLineString:
                    entities = CreatetMultiLineStringEntities(feature);
                    if (entities != null)
                    {
                        newentities.AddRange(entities);
                    }
                    break;
                case OgcGeometryType.Polygon:
                    entity = CreatetPoly3DEntity(feature);
                    if (entity != null)
                    {
                        newentities.Add(entity);
                        // Interior rings are emitted as separate closed polylines right after the
                        // outer ring, not as hatch boundaries linked to it.
                        newentities.AddRange(CreateHoles(feature.Geometry as NetTopologySuite.Geometries.Polygon));
                    }
                    break;
                case OgcGeometryType.MultiPolygon:
                    entities = CreatetMultiPolyEntities(feature);
                    if (entities != null)
                    {
                        newentities.AddRange(entities);
                    }
                    break;
            }
            return newentities;
        }

        /// <summary>
        /// Creates the tPoint entity.
        /// </summary>
        private DxfEntity CreatetPointEntity(IFeature feature)
        {
            // If the geometry is not a Point, the cast yields null and CreatetPoint returns null,
            // which the caller drops.
            var geometry = feature.Geometry as NetTopologySuite.Geometries.Point;
            return CreatetPoint(geometry);
        }

        /// <summary>
        /// Creates the multiPoint entity.
        /// </summary>
        private List<DxfEntity> CreatetMultiPointEntities(IFeature feature)
        {
            // A null return here is treated by CreateDxfEntities as "no entities".
            var geometry = feature.Geometry as NetTopologySuite.Geometries.MultiPoint;
            if (geometry == null)
            {
                return null;
            }
            List<DxfEntity> entities = new List<DxfEntity>();
            foreach (var geometryentity in geometry.Geometries)
            {
                var geo = (NetTopologySuite.Geometries.Point)geometryentity;
                var point = this.CreatetPoint(geo);
                if (point != null)
                {
                    entities.Add(point);
                }
            }
            return entities;
        }

        /// <summary>
        /// Creates the point.
        /// </summary>
        private DxfEntity CreatetPoint(Point geometry)
        {
            if (geometry == null)
            {
                return null;
            }
            // Only X and Y are used, so any Z value is dropped, unlike text entities, which keep
            // it.
            var entity = new DxfPoint(geometry.X, geometry.Y);
            return entity;
        }

        /// <summary>
        /// Creates the text entity
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        private DxfEntity CreateTextEntity(Point geometry, string text)
        {
            if (geometry == null || string.IsNullOrEmpty(text))
            {
                return null;
            }
            // Coordinates without Z report NaN, which is mapped to 0 so the text sits on the base
            // plane.
            var entity = new DxfText(text, new Point3D( geometry.X, geometry.Y, double.IsNaN(geometry.Z) ? 0 : geometry.Z));
            return entity;
        }
        /// <summary>
        /// Returns null for a non-LineString geometry, matching the point and polygon helpers.
        /// </summary>
        private DxfEntity CreatetLineStringEntity(IFeature feature)
        {
            var geometry = feature.Geometry as NetTopologySuite.Geometries.LineString;
            return CreatetPolyline(geometry);
        }

        private List<DxfEntity> CreatetMultiLineStringEntities(IFeature feature)
        {
            var geometry = feature.Geometry as NetTopologySuite.Geometries.MultiLineString;
            if (geometry == null)
            {
                return null;
            }
            List<DxfEntity> entities = new List<DxfEntity>();
            foreach (var geometryentity in geometry.Geometries)
            {
                // Every member of a MultiLineString is a LineString, so this direct cast is
                // expected to succeed.
                var geo = (NetTopologySuite.Geometries.LineString)geometryentity;
                var polyline = this.CreatetPolyline(geo);
                if (polyline != null)
                {
                    entities.Add(polyline);
                }
            }
            return entities;
        }

        private DxfEntity CreatetPolyline(NetTopologySuite.Geometries.LineString geometry)
        {
            if (geometry == null)
            {
                return null;
            }
            // A lightweight polyline holds 2D vertices only, so Z is discarded. Vertices keep the
            // LineString's order, and the polyline is left open.
            var poly = new DxfLwPolyline();
            foreach (var point in geometry.Coordinates)
            {
                poly.Vertices.Add(point.X, point.Y);
            }
            return poly;
        }

        /// <summary>
        /// Creates the t poly3D entity.
        /// </summary>
        private DxfEntity CreatetPoly3DEntity(IFeature feature)
        {
            var geometry = feature.Geometry as NetTopologySuite.Geometries.Polygon;
            return CreatetPoly(geometry);
        }

        /// <summary>
        /// Each member polygon contributes its outer ring followed by its own holes, so holes stay
        /// next to the ring they belong to.
        /// </summary>
        private List<DxfEntity> CreatetMultiPolyEntities(IFeature feature)
        {
            var geometry = feature.Geometry as NetTopologySuite.Geometries.MultiPolygon;
            if (geometry == null)
            {
                return null;
            }
            List<DxfEntity> entities = new List<DxfEntity>();
            foreach (var geometryentity in geometry.Geometries)
            {
                var geo = (NetTopologySuite.Geometries.Polygon)geometryentity;
                var poly = this.CreatetPoly(geo);
                if (poly != null)
                {
                    entities.Add(poly);
                    entities.AddRange(this.CreateHoles(geo));
                }
            }
            return entities;
        }

        /// <summary>
        /// Creates the tPoly3D entity.
        /// </summary>
        /// <param name="geometry">The geometry.</param>
        private DxfEntity CreatetPoly(NetTopologySuite.Geometries.Polygon geometry)
        {
            if (geometry == null)
            {
                return null;
            }
            // Uses the exterior ring only; holes are produced separately by CreateHoles. A ring's
            // last coordinate equals its first, so a square ring of 5 coordinates gives 5
            // vertices, with Closed also set.
            var poly = new DxfLwPolyline();
            foreach (var point in geometry.ExteriorRing.Coordinates)
            {
                poly.Vertices.Add(point.X, point.Y);
            }
            poly.Closed = true;
            return poly;
        }

        private List<DxfEntity> CreateHoles(NetTopologySuite.Geometries.Polygon geometry)
        {
            // Returns an empty list for a null polygon, so callers can pass the result straight to
            // AddRange without a null check.
            var holes = new List<DxfEntity>();
            if (geometry == null)
            {
                return holes;
            }
            foreach (var ring in geometry.InteriorRings)
            {
                // Each interior ring becomes its own closed 2D polyline, built the same way as the
                // exterior ring in CreatetPoly.
                var hole = new DxfLwPolyline();
                foreach (var point in ring.Coordinates)
                {
                    hole.Vertices.Add(point.X, point.Y);
                }
                hole.Closed = true;
                holes.Add(hole);
            }
            return holes;
        }
    
    }
}
