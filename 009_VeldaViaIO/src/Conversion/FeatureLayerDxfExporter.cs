/*
 * Converts a collection of NetTopologySuite feature layers into a DXF model, turning each
 * feature's geometry into CAD entities and each of its attributes into extended data on those
 * entities. BuildModel drives the work. It first counts features for progress reporting and
 * registers a text style. For each layer it then gets a DXF layer, sends every feature through
 * create to the builder for its geometry type, stamps layer and extended data on the results, and
 * adds the entities to the model in one batch. A failure on one feature is written to the shared
 * log instead of being thrown, so the rest of the export carries on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Features;
using VeldaVia.IO;
using NetTopologySuite.Geometries;
using NetTopologySuite.Utilities;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using System.Data.OleDb;
using Microsoft.SqlServer.Types;
using System.Data.Common;

namespace Conversion
{
    /// <summary>
    /// cad导出类。
    /// </summary>
    class FeatureLayerDxfExporter
    {
        /// <summary>
        /// Created once in the constructor and never cleared by BuildModel, so a second export on
        /// the same instance appends to the entries of the first.
        /// </summary>
        LogCollection logs;
        /// <summary>
        /// 获取当前导出时产生的日志。
        /// </summary>
        /// <returns></returns>
        public LogCollection GetLog()
        {
            return logs;
        }

        /// <summary>
        /// Raised once per exported feature with the feature as sender and the fraction processed
        /// so far.
        /// </summary>
        public event ProgressEventHandler Progress;
        /// <summary>
        /// 类构造函数。
        /// </summary>
        public FeatureLayerDxfExporter()
        {
            logs = new LogCollection();
        }

        /// <summary>
        /// 方法，将特征层集合转换为DxfModel。
        /// </summary>
        /// <param name="layers"></param>
        /// <returns></returns>
        public DxfModel BuildModel(FeatureLayerCollection layers)
        {
            // Both counters are float so the progress fraction is a real division. For layers of 3
            // and 2 features the events report 0.2, 0.4, 0.6, 0.8 and 1.0.
            float processallnum = 0, processnum = 0;
            processallnum = getProcessAll(layers);

            // Any exception while building the text style below is swallowed, so export proceeds
            // without it. The field is reassigned on every BuildModel call and is later read by
            // createText.
            DxfModel model = new DxfModel(DxfVersion.Dxf21);

            //添加Unicode font（宋体）DxfTextStyle
            try
            {
                textstyle = new DxfTextStyle("SONGTI", "");
                var ttf = new WW.Cad.Model.Text.TrueTypeFontDescriptor();
                ttf.FontFilename = "simsun.ttc";
                textstyle.TrueTypeFontDescriptor = ttf;
                model.TextStyles.Add(textstyle);
            }
            catch
            {

            }

            foreach (FeatureLayer tmpfl in layers.FeatureLayers)
            {
                string layerName = tmpfl.LayerName;
                logs.AddLog(layerName, null, @"图层" + layerName + @"包含要素数：" + tmpfl.Features.Length.ToString(), LogLevel.Info);

                // A layer with features but no geometry type is logged and skipped. getProcessAll
                // leaves such layers out of the total, so progress still reaches 1.
                if (tmpfl.Features.Length != 0 && tmpfl.GeometryType == null)
                {                  
                    logs.AddLog(layerName, null, Settings.Default.UnspportedEmtpyFeatureLayerError, LogLevel.Error);
                    continue;
                }

                // May be null when the layer name is blank, in which case entities keep the
                // library's default layer assignment.
                DxfLayer currLayer = GetCurrLayer(model, tmpfl);
                // Collects this layer's entities so they can be added to the model in a single
                // AddRange after the loop.
                List<DxfEntity> addentities = new List<DxfEntity>();

                foreach (IFeature tmpfeature in tmpfl.Features)
                {
                    // Incremented before the event fires, so the first feature reports 1/total
                    // rather than 0.
                    processnum++;
                    if (Progress != null)
                        Progress(tmpfeature, new ProgressEventArgs(processnum / processallnum));

                    List<DxfEntity> entities = null;
                                           
                    try
                    {
                        // create returns a list even for geometry types it has no case for, so
                        // those features produce no entity and no log entry. A null geometry
                        // throws a NullReferenceException inside create, which is caught here and
                        // logged.
                        entities = create(tmpfeature);
                    }
                    catch (Exception ex)
                    {
                        string firstattribute = getFirstAttribute(tmpfeature);
                        // The null-conditional makes the type text null for a missing geometry,
                        // which string concatenation treats as empty.
                        logs.AddLog(layerName, firstattribute, Settings.Default.UnspportedFeatureError1 + tmpfeature.Geometry?.OgcGeometryType.ToString()
                               + Settings.Default.UnspportedFeatureError2, ex, LogLevel.Error);
                        continue;
                    }

                    if (entities != null)
                    {
                        // If AddXData throws partway through, the remaining entities of this
                        // feature miss their layer or extended data, yet all of them are still
                        // added below.
                        try
                        {
                            foreach (DxfEntity entity in entities)
                            {
                                if (currLayer != null)
                                    entity.Layer = currLayer;

                                AddXData(model, tmpfeature, entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            string firstattribute = getFirstAttribute(tmpfeature);
                            logs.AddLog(layerName, firstattribute, Settings.Default.SetAttributeError, ex, LogLevel.Error);
                        }

                        // All entities of the feature are added whether or not the layer and
                        // extended data step succeeded.
                        addentities.AddRange(entities);
                    }

                }
                //由于添加大量实体时循环添加耗时多，故此处将所有实体加入一个集合后再一次加入模型中。
                model.Entities.AddRange(addentities);

                // After export the layer's SavePath is overwritten with its own layer name.
                tmpfl.SavePath = tmpfl.LayerName;
                // Counts entities, not features. A polygon with one hole yields two polylines and
                // so adds 2 to this number.
                logs.AddLog(layerName, null, @"图层" + layerName + @"成功导出要素数：" + addentities.Count.ToString(), LogLevel.Info);
            }

            return model;
        }

        /// <summary>
        /// 方法，获取图层导出时的总数量。
        /// </summary>
        /// <param name="layers"></param>
        /// <returns></returns>
        private float getProcessAll(FeatureLayerCollection layers)
        {
            // Only layers with a geometry type are counted, matching the layers BuildModel
            // actually processes.
            float processallnum = 0;
            foreach (FeatureLayer tmpfl in layers.FeatureLayers)
            {
                if (tmpfl.GeometryType != null)
                {
                    processallnum += tmpfl.Features.Length;
                }
            }
            return processallnum;
        }

        /// <summary>
        /// 方法，获取某个要素父几何对象第一属性的值。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private string getFirstAttribute(IFeature tmpfeature)
        {
            // Returns an empty string for a feature with no attributes. BuildModel uses the value
            // only to identify the feature in log entries.
            string firstattribute = string.Empty;
            if (tmpfeature.Attributes.Count > 0)
                firstattribute = Convert.ToString(tmpfeature.Attributes.GetValues()[0]);
            return firstattribute;
        }

        /// <summary>
        /// 方法，获取当前要素的图层。
        /// </summary>
        /// <param name="model"></param>
        /// <param name="tmpfl"></param>
        /// <returns></returns>
        private DxfLayer GetCurrLayer(DxfModel model, FeatureLayer tmpfl)
        {
            // Returns null for a null, empty or whitespace layer name.
            DxfLayer currLayer = null;
            if (!string.IsNullOrWhiteSpace(tmpfl.LayerName))
            {
                // The name "0" reuses the model's existing layer of that name instead of adding a
                // second one.
                if (tmpfl.LayerName == "0")
                {
                    //图层名为“0”图层
                    currLayer = model.Layers["0"];
                }
                else
                {
                    // Every other name gets a new layer, coloured by Common.MarkColor(150, 255)
                    // converted to an RGB CAD colour.
                    currLayer = new DxfLayer(tmpfl.LayerName);

                    System.Drawing.Color randomcolor = Common.MarkColor(150, 255);
                    currLayer.Color = WW.Cad.Model.Color.CreateFromRgb(randomcolor.R, randomcolor.G, randomcolor.B);
                    model.Layers.Add(currLayer);
                }
            }
            return currLayer;
        }
              

        /// <summary>
        /// 方法，为写入的实体添加扩展属性，这是通过写入实体的扩展属性表实现的。
        /// </summary>
        /// <param name="model"></param>
        /// <param name="tmpfeature"></param>
        /// <param name="entity"></param>
        private void AddXData(DxfModel model, IFeature tmpfeature, DxfEntity entity)
        {
            // Each attribute becomes its own extended-data record, registered under an application
            // id named after the attribute. Names and values are read by the same index, so their
            // orders must match.
            for (int i = 0; i < tmpfeature.Attributes.Count; ++i)
            {
                string attName = tmpfeature.Attributes.GetNames()[i];
                object attValue = tmpfeature.Attributes.GetValues()[i];
                // A null value becomes an empty string and is therefore stored as string extended
                // data.
                if (attValue == null)
                    attValue = "";

                DxfAppId appId = null;
                if (model.AppIds.Any(m => m.Name.Equals(attName, StringComparison.OrdinalIgnoreCase)))//Cad原生应用序列表其中已经存储一个“SPATIALREFERENCING”应用名，此处判断条件忽略大小写
                {
                    appId = model.AppIds[attName];
                }
                else
                {
                    appId = new DxfAppId(attName);
                    model.AppIds.Add(appId);
                }

                // The record holds exactly one value. For attribute "ID" = 5 it carries app id
                // "ID" and an Int32 value 5.
                DxfExtendedData xdata = new DxfExtendedData(appId);
                IExtendedDataValue rbValue = null;
                // Only int, short and double keep a numeric type. Every other value, such as long,
                // float or DateTime, is stored as its ToString text.
                if (attValue is Int32)
                {
                    rbValue = new DxfExtendedData.Int32((int)attValue);
                }
                else if (attValue is Int16)
                {
                    rbValue = new DxfExtendedData.Int16((Int16)attValue);
                }
                else if (attValue is Double)
                {
                    rbValue = new DxfExtendedData.Double((Double)attValue);
                }
                else
                {
                    rbValue = new DxfExtendedData.String(attValue.ToString());
                }


                xdata.Values.Add(rbValue);
                entity.ExtendedDataCollection.Add(xdata);
            }
        }

        /// <summary>
        /// 方法，将要素（父几何对象）转换为DxfEntity（子几何对象）集合。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private List<DxfEntity> create(IFeature tmpfeature)
        {
            DxfEntity entity = null;
            List<DxfEntity> entitys = null;
            List<DxfEntity> addentitys = new List<DxfEntity>();

            // Dispatches on the OGC geometry type. Types with no case here, such as
            // GeometryCollection, leave the returned list empty.
            switch (tmpfeature.Geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point: //点

                    // A point that has the configured text field becomes a text entity rather than
                    // a point entity.
                    string fieldname = Settings.Default.TextStringFieldName;
                    if (tmpfeature.Attributes.Exists(fieldname))
                    {
                        // A null value in the text field makes ToString throw, which BuildModel
                        // logs. An empty text makes createText return null, so no entity is added
                        // and there is no fallback to a plain point.
                        entity = createText(tmpfeature.Geometry as Point, tmpfeature.Attributes[fieldname].ToString());
                        if (entity != null)
                            addentitys.Add(entity);
                    }
                    else
                    {
                        entity = createPoint(tmpfeature);
                        if (entity != null)
                            addentitys.Add(entity);
                    }                   
                    break;
                case OgcGeometryType.MultiPoint: //多点

                    entitys = createPointCollection(tmpfeature);
                    if (entitys != null)
                        addentitys.AddRange(entitys);
                    break;
                case OgcGeometryType.LineString: //线

                    entity = createLineString(tmpfeature);
                    if (entity != null)
                        addentitys.Add(entity);
                    break;
                case OgcGeometryType.MultiLineString:  //多线

                    entitys = createMultiLineString(tmpfeature);
                    if (entitys != null)
                        addentitys.AddRange(entitys);
                    break;
                case OgcGeometryType.Polygon: //面

                    entitys = createPolygon(tmpfeature);
                    if (entitys != null)
                        addentitys.AddRange(entitys);
                    break;
                case OgcGeometryType.MultiPolygon:  //多面

                    entitys = createMultiPolygon(tmpfeature);
                    if (entitys != null)
                        addentitys.AddRange(entitys);
                    break;
            }
            // Always a non-null list, possibly empty.
            return addentitys;
        }

        /// <summary>
        /// 方法，创建文字实体。
        /// </summary>
        /// <param name="tmppoint"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private DxfEntity createText(Point tmppoint, string text)
        {
            // Returns null when the geometry is not a Point or the text is null or empty.
            if (tmppoint == null || String.IsNullOrEmpty(text))

                return null;
            // A missing Z is written as 0; a 2D point cannot hold a Z, so a 3D copy takes its place.
            if (Double.IsNaN(tmppoint.Z))
                tmppoint = tmppoint.Factory.CreatePoint(new CoordinateZ(tmppoint.X, tmppoint.Y, 0));
            // Height defaults to 1.0 and drops to 0.00001 when the coordinates fall within degree
            // ranges in either axis order. For example, (116.4, 39.9) gets 0.00001, while (500000,
            // 4000000) keeps 1.0.
            double height = 1.0;
            if (Math.Abs(tmppoint.X) <= 360 && Math.Abs(tmppoint.Y) <= 90)
            {
                height = 0.00001;
            }
            else if (Math.Abs(tmppoint.Y) <= 360 && Math.Abs(tmppoint.X) <= 90)
            {
                height = 0.00001;
            }
            // The text is placed at the point's X, Y and Z, with Z already forced to 0 if it was
            // missing.
            var entity = new DxfText(text, new WW.Math.Point3D(tmppoint.X, tmppoint.Y, tmppoint.Z), height);
            if(textstyle != null)
                entity.Style = textstyle;
            return entity;
        }

        /// <summary>
        /// Shared between BuildModel, which sets it, and createText, which applies it only when it
        /// is non-null.
        /// </summary>
        DxfTextStyle textstyle = null;

        /// <summary>
        /// 方法，创建单点实体。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private DxfEntity createPoint(IFeature tmpfeature)
        {

            // A geometry that is not a Point is passed on as null, and the result is null.
            return createSinglePoint(tmpfeature.Geometry as Point);
        }


        /// <summary>
        /// 方法，创建多点实体。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private List<DxfEntity> createPointCollection(IFeature tmpfeature)
        {
            // Returns null when the geometry is not a MultiPoint. Otherwise each member point
            // becomes its own point entity.
            MultiPoint tmppoints = tmpfeature.Geometry as MultiPoint;
            if (tmppoints == null)
                return null;
            List<DxfEntity> addentities = new List<DxfEntity>();
            foreach (Point tmppoint in tmppoints.Geometries)
            {
                var ddd = createSinglePoint(tmppoint);
                if (ddd != null)
                    addentities.Add(ddd);
            }
            return addentities;
        }

        /// <summary>
        /// 方法，创建单点实体。
        /// </summary>
        /// <param name="tmppoint"></param>
        /// <returns></returns>
        private DxfEntity createSinglePoint(Point tmppoint)
        {
            if (tmppoint == null)
                return null;
            // A missing Z is written as 0 here too.
            if (Double.IsNaN(tmppoint.Z))
                tmppoint = tmppoint.Factory.CreatePoint(new CoordinateZ(tmppoint.X, tmppoint.Y, 0));
            // Keeps the point's Z, unlike the polyline builders, which drop Z.
            DxfPoint entity = new DxfPoint(tmppoint.X, tmppoint.Y, tmppoint.Z);
            return entity;
        }

        /// <summary>
        /// 方法，创建线实体。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private DxfEntity createLineString(IFeature tmpfeature)
        {

            // A geometry that is not a LineString yields null, so create returns an empty list for
            // it.
            double? elevation = getElevation(tmpfeature);
            return createSingeLine(tmpfeature.Geometry as LineString, elevation);
        }

        /// <summary>
        /// 方法，获取线标高。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private static double? getElevation(IFeature tmpfeature)
        {
            // Returns null when the configured field is absent, null, or does not parse as a
            // double under the current culture. For example, "12.5" gives 12.5 and "abc" gives
            // null.
            string levelfield = Settings.Default.ElevationFieldName;
            double? oneelevation = null;
            if (tmpfeature.Attributes.Exists(levelfield))
            {
                if (tmpfeature.Attributes[levelfield] != null)
                {
                    double value = 0;
                    if (double.TryParse(tmpfeature.Attributes[levelfield].ToString(), out value))
                        oneelevation = value;
                }
            }
            return oneelevation;
        }

        /// <summary>
        /// 方法，创建多线实体。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private List<DxfEntity> createMultiLineString(IFeature tmpfeature)
        {
            // Returns null when the geometry is not a MultiLineString. All member lines share the
            // single elevation read from the feature.
            MultiLineString lines = tmpfeature.Geometry as MultiLineString;
            if (lines == null)
                return null;

            double? elevation = getElevation(tmpfeature);

            List<DxfEntity> entities = new List<DxfEntity>();
            foreach (LineString line in lines.Geometries)
            {
                var cccc = createSingeLine(line, elevation);
                if (cccc != null)
                    entities.Add(cccc);
            }
            return entities;
        }

        /// <summary>
        /// 方法，创建单线实体。
        /// </summary>
        /// <param name="line"></param>
        /// <param name="elevation"></param>
        /// <returns></returns>
        private DxfEntity createSingeLine(LineString line, double? elevation = null)
        {
            if (line == null)
                return null;


            // Lightweight polylines store only X and Y per vertex, so coordinate Z values are
            // lost. The optional elevation becomes the one height for the whole line. The polyline
            // is left open.
            DxfLwPolyline entity = new DxfLwPolyline();
            foreach (Coordinate tmpcoord in line.Coordinates)
            {
                entity.Vertices.Add(tmpcoord.X, tmpcoord.Y);
            }
            if (elevation.HasValue)
                entity.Elevation = elevation.Value;
            return entity;
        }

        /// <summary>
        /// 方法，创建面实体。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private List<DxfEntity> createPolygon(IFeature tmpfeature)
        {
            // A geometry that is not a Polygon is passed on as null, giving a null list.
            double? elevation = getElevation(tmpfeature);
            return createSinglePolygon(tmpfeature.Geometry as Polygon, elevation);
        }

        /// <summary>
        /// 方法，创建多面实体。
        /// </summary>
        /// <param name="tmpfeature"></param>
        /// <returns></returns>
        private List<DxfEntity> createMultiPolygon(IFeature tmpfeature)
        {
            // Returns null when the geometry is not a MultiPolygon. Shells and holes of every
            // member are flattened into one list, all with the same elevation.
            MultiPolygon polygons = tmpfeature.Geometry as MultiPolygon;
            if (polygons == null)
                return null;

            double? elevation = getElevation(tmpfeature);

            List<DxfEntity> entitys = new List<DxfEntity>();
            foreach (Polygon polygon in polygons.Geometries)
            {
                List<DxfEntity> vvv = createSinglePolygon(polygon, elevation);
                if (vvv != null)
                    entitys.AddRange(vvv);
            }
            return entitys;
        }

        /// <summary>
        /// 方法，创建单面实体。
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="elevation"></param>
        /// <returns></returns>
        private List<DxfEntity> createSinglePolygon(Polygon polygon, double? elevation = null)
        {
            // Returns null for a null polygon. Otherwise the list holds the shell first, then each
            // hole in order.
            if (polygon == null)
                return null;
            List<DxfEntity> addentities = new List<DxfEntity>();

            if (polygon.Shell != null)
            {
                // The shell and each hole become independent closed polylines. No hatch or hole
                // relationship links them in the output.
                DxfLwPolyline external = CreateDxfLwPolyline(polygon.Shell.Coordinates, elevation);
                addentities.Add(external);
            }

            if (polygon.Holes != null)
            {
                foreach (var hole in polygon.Holes)
                {
                    if (hole != null)
                    {
                        DxfLwPolyline internallines = CreateDxfLwPolyline(hole.Coordinates, elevation);
                        addentities.Add(internallines);
                    }
                }
            }

            return addentities;
        }

        /// <summary>
        /// 方法，由多点组成闭合多段线实体。
        /// </summary>
        /// <param name="coordinates"></param>
        /// <param name="elevation"></param>
        /// <returns></returns>
        private static DxfLwPolyline CreateDxfLwPolyline(Coordinate[] coordinates, double? elevation)
        {
            // NetTopologySuite rings repeat the first coordinate at the end, so a square ring of 5
            // coordinates gives 5 vertices, with the first point appearing twice even though the
            // polyline is also flagged closed.
            DxfLwPolyline external = new DxfLwPolyline();
            foreach (var poi in coordinates)
            {
                external.Vertices.Add(poi.X, poi.Y);
            }
            // Closing is set explicitly because the vertices alone do not mark the polyline as a
            // closed shape.
            external.Closed = true;
            if (elevation.HasValue)
                external.Elevation = elevation.Value;
            return external;
        }
     
    }
}
