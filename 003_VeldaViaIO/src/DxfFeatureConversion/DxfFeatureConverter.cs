/*
 * Turns the entities of a WW.Cad DXF model into NetTopologySuite features and groups them into
 * VeldaVia.IO feature layers, one per DXF layer and geometry type. ConvertLayers drives the run:
 * for each layer it passes that layer's entities to ConvertEntities. ConvertEntities expands block
 * inserts through ConvertInsert, which recurses back into ConvertEntities for the block's
 * contents, and sends every other entity through ConvertEntity. There GetGeometry picks a
 * type-specific converter and GetAttributes builds the attribute table. Curves such as circles,
 * arcs, ellipses and splines are sampled into point lists and thinned with Douglas-Peucker, using
 * a tolerance chosen by whether the end points look like longitude and latitude. Most per-entity
 * failures are caught and written to the shared log collection, so a bad entity is skipped rather
 * than ending the run.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using WW.Cad.Model;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Entities;
using WW.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.Simplify;
using WW.Math;
using WW.Math.Geometry;
using NetTopologySuite.IO;

namespace DxfFeatureConversion
{
    internal class DxfFeatureConverter
    {
		/// <summary>
		/// Creates the log collection once. Every conversion on this instance appends to it and
		/// nothing in this class clears it, so logs from repeated ConvertLayers calls accumulate.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DxfFeatureConverter()
        {
            this.logs = new VeldaVia.IO.LogCollection();
        }

        #region Property
        /// <summary>
        /// Shared sink for progress and failure messages from the conversion methods. Entity-level
        /// exceptions are logged here with the layer name and entity handle instead of being
        /// rethrown, so callers read GetLogs after ConvertLayers to see what was dropped.
        /// </summary>
        private VeldaVia.IO.LogCollection logs;
		/// <summary>
		/// Hands back the field's own collection object, so a caller holding it also sees entries
		/// added by later conversions.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [global::System.Runtime.CompilerServices.SpecialName]
        public VeldaVia.IO.LogCollection GetLogs()
        {
            return this.logs;
        }
        #endregion

        #region public methods
		/// <summary>
		/// Builds one feature layer for each pair of DXF layer and OGC geometry type that has
		/// features. A layer whose entities all fail or are unsupported yields no feature layer and
		/// no success log, only the per-entity warnings and errors. Output order follows
		/// dxfModel.Layers, and within a layer the order in which geometry types first appear in
		/// the features.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<VeldaVia.IO.FeatureLayer> ConvertLayers(WW.Cad.Model.DxfModel dxfModel)
        {
            List<VeldaVia.IO.FeatureLayer> featureLayers = new List<VeldaVia.IO.FeatureLayer>();
            foreach (var layer in dxfModel.Layers)
            {
                // The query is deferred and filters the whole entity list each time it is
                // enumerated: once by Count() for the log line and again inside ConvertEntities.
                // Entities whose Layer is not one of dxfModel.Layers are never visited.
                var dataSet = from m in dxfModel.Entities
                              where m.Layer == layer
                              select m;
                this.logs.Add(new VeldaVia.IO.Log(layer.Name, null, "处理图层:" + layer.Name + "，该层包含" + dataSet.Count() + "个对象", VeldaVia.IO.LogLevel.Info));
                var features = this.ConvertEntities(dataSet);
                // Also deferred: Count() and the foreach below each regroup the already built
                // feature list. Conversion itself has run only once, in ConvertEntities.
                var featureGroups = from m in features
                                    group m by m.Geometry.OgcGeometryType;
                var count = featureGroups.Count();
                if (count != 0)
                {
                    foreach (var featurgroup in featureGroups)
                    {
                        if (featurgroup == null || featurgroup.Count() == 0)
                            break;

                        // A single geometry type keeps the plain DXF layer name; otherwise the
                        // type is appended. For example, a layer "Roads" holding lines and texts
                        // becomes "Roads:LineString" and "Roads:Point", because texts convert to
                        // points.
                        var fileName = string.Empty;

                        // 每个图层都是一个独立的要素图层，但每个图层的图形类型不同，需要拆分
                        if (count == 1)
                            fileName = layer.Name;
                        else
                            fileName = layer.Name + ":" + featurgroup.FirstOrDefault().Geometry.OgcGeometryType;
                        // 创建FeatureLayer
                        VeldaVia.IO.FeatureLayer featurelayer = new VeldaVia.IO.FeatureLayer(fileName);
                        // 创建FeatureLayer中的Feature
                        featureLayers.Add(featurelayer);

                        // UpdateFields runs for every feature, so the layer's field list becomes
                        // the union of all attribute names seen. It also gains type-suffixed
                        // duplicates when one name arrives with differing value types.
                        foreach (var f in featurgroup)
                        {
                            featurelayer.AddFeature(f);
                            this.UpdateFields(featurelayer, f.Attributes);
                        }
                    }
                    // features.Count is the total across all geometry-type groups of this DXF
                    // layer, not the size of the last group.
                    this.logs.AddLog(layer.Name, null, "图层" + layer.Name + "成功转换成" + features.Count + "个要素（Features)", VeldaVia.IO.LogLevel.Info);
                }

            }

            return featureLayers;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// 将图形要素转换成Feature数据集合
        /// </summary>
        /// <param name="entities">图形实体集合</param>
        /// <returns>单Feature集合</returns>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Feature> ConvertEntities(IEnumerable<DxfEntity> entities)
        {
            // Results keep the entity order. An insert contributes its block's features followed
            // by its attribute features. Any other entity contributes one feature per geometry its
            // converter returns, or none if conversion failed.
            List<Feature> features = new List<Feature>();
            foreach (var entity in entities)
            {
                // 如果是属性定义则忽略
                if (entity is DxfAttributeDefinition)
                    continue;
                // Inserts are handled here rather than in GetGeometry because one insert expands
                // into many features, each already carrying attributes from the block content.
                if (entity is DxfInsert)
                {
                    DxfInsert insert = entity as DxfInsert;
                    // 创建块要素
                    List<Feature> insertFs = null;
                    try
                    {
                        insertFs = this.ConvertInsert(insert);
                    }
                    catch (Exception e)
                    {
                        // Only a failure that escapes ConvertInsert drops the whole insert.
                        // Failures of single entities inside the block are already caught and
                        // logged by the nested ConvertEntities call.
                        this.logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "块建模失败:", e, VeldaVia.IO.LogLevel.Error);
                        continue;
                    }
                    // 附加图元属性
                    IAttributesTable pAtts = new AttributesTable();
                    // If reading the insert's own attributes fails, pAtts stays the empty table
                    // and the block features keep their attributes unchanged.
                    try
                    {
                        pAtts = this.GetAttributes(entity);
                    }
                    catch (Exception exception3)
                    {
                        this.logs.AddLog(entity.Layer.Name, entity.Handle.ToString(), "图元属性读取失败:", exception3, VeldaVia.IO.LogLevel.Error);
                    }

                    // The insert's attributes are merged into every feature from the block,
                    // overwriting same-named values. Because GetAttributes always ends up with a
                    // LAYER entry, each block feature's LAYER is replaced by the insert's value
                    // rather than the layer of the entity inside the block.
                    foreach (var item in insertFs)
                    {
                        foreach (var att in pAtts.GetNames())
                        {
                            // 判断是否存在
                            var fieldName = att;
                            if (item.Attributes.Exists(fieldName))
                            {
                                item.Attributes[fieldName] = pAtts[att];
                                continue;
                            }
                            else
                                item.Attributes.AddAttribute(fieldName, pAtts[att]);
                        }
                    }
                    // 添加块要素
                    features.AddRange(insertFs);
                }
                else
                {
                    // ConvertEntity returns null on failure or empty geometry and has already
                    // logged why, so nothing is added here.
                    List<Feature> fs = this.ConvertEntity(entity);
                    if (fs != null)
                        features.AddRange(fs);
                }
            }
            return features;

        }

        /// <summary>
        /// 将图形实体(DxfEntity)转换成单Feature数据集
        /// </summary>
        /// <param name="dxfEntity">图形实体</param>
        /// <returns>单Feature数据集合</returns>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Feature> ConvertEntity(DxfEntity dxfEntity)
        {
            // A geometry exception drops the entity with an Error log. An empty result, which
            // GetGeometry gives for any entity type it does not handle, drops it with a Warning.
            // An attribute exception does not drop the entity; its features then carry an empty
            // attribute table.
            List<Geometry> geometries = null;
            try
            {
                geometries = this.GetGeometry(dxfEntity);
            }
            catch (Exception exception)
            {
                this.logs.AddLog(dxfEntity.Layer.Name, dxfEntity.Handle.ToString(), "DXF-图形对象建模失败。EntityType:" + dxfEntity.EntityType.ToString() + "发生异常:", exception, VeldaVia.IO.LogLevel.Error);
                return null;
            }
            if (geometries == null || geometries.Count == 0)
            {
                this.logs.AddLog(dxfEntity.Layer.Name, dxfEntity.Handle.ToString(), "DXF实体对象几何建模结果为空。EntityType:" + dxfEntity.EntityType.ToString() + "没有构建geometry", VeldaVia.IO.LogLevel.Warning);
                return null;
            }
            IAttributesTable pAtts = new AttributesTable();
            try
            {
                pAtts = this.GetAttributes(dxfEntity);
            }
            catch (Exception exception2)
            {
                this.logs.AddLog(dxfEntity.Layer.Name, dxfEntity.Handle.ToString(), "读取属性失败:", exception2, VeldaVia.IO.LogLevel.Error);
            }

            List<Feature> features = new List<Feature>();
            // Every geometry from this entity, for example each boundary polygon of a hatch, is
            // paired with the same pAtts object.
            geometries.ForEach(delegate (Geometry geo)
            {
                features.Add(new Feature(geo, pAtts));
            });
            return features;

        }

        /// <summary>
        /// 获得实体集几何模型
        /// </summary>
        /// <param name="entities">实体集合</param>
        /// <returns>几何模型集合</returns>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Geometry> GetGeometries(ActiveList<DxfEntity> entities)
        {
            // There is no per-object try here. An exception from one boundary object leaves this
            // method, and the surrounding ConvertEntity call logs it and drops the whole hatch.
            List<Geometry> geometries = new List<Geometry>();
            foreach (var entity in entities)
            {
                geometries.AddRange(this.GetGeometry(entity));
            }
            return geometries;
        }

        /// <summary>
        /// 获得实体的几何模型值
        /// </summary>
        /// <param name="entity">实体对象</param>
        /// <returns>几何模型集合</returns>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Geometry> GetGeometry(DxfEntity entity)
        {
            // Dispatches on the runtime type, and the first matching branch wins; entities of any
            // other type return the empty list. Every branch adds exactly one entry except
            // hatches, which may add zero or several.
            List<Geometry> geometries = new List<Geometry>();
            if (entity is DxfPoint)
            {
                geometries.Add(this.ConvertPoint(entity as DxfPoint));
            }
            else if (entity is DxfLine)
            {
                geometries.Add(this.ConvertLine(entity as DxfLine));
            }
            else if (entity is DxfXLine)
            {
                geometries.Add(this.ConvertXLine(entity as DxfXLine));
            }
            else if (entity is DxfRay)
            {
                geometries.Add(this.ConvertRay(entity as DxfRay));
            }
            else if (entity is DxfMLine)
            {
                geometries.Add(this.ConvertMLine(entity as DxfMLine));
            }
            else if (entity is DxfLeader)
            {
                geometries.Add(this.ConvertLeader(entity as DxfLeader));
            }
            else if (entity is DxfArc)
            {
                geometries.Add(this.ConvertArc(entity as DxfArc));
            }
            else if (entity is DxfCircle)
            {
                geometries.Add(this.ConvertCircle(entity as DxfCircle));
            }
            else if (entity is DxfEllipse)
            {
                geometries.Add(this.ConvertEllipse(entity as DxfEllipse));
            }
            else if (entity is DxfPolyline2D)
            {
                geometries.Add(this.ConvertPolyline2D(entity as DxfPolyline2D));
            }
            else if (entity is DxfPolyline2DSpline)
            {
                geometries.Add(this.ConvertPolyline2DSpline(entity as DxfPolyline2DSpline));
            }
            else if (entity is DxfPolyline3D)
            {
                geometries.Add(this.ConvertPolyline3D(entity as DxfPolyline3D));
            }
            else if (entity is DxfPolyline3DSpline)
            {
                geometries.Add(this.ConvertPolyline3DSpline(entity as DxfPolyline3DSpline));
            }
            else if (entity is DxfLwPolyline)
            {
                geometries.Add(this.ConvertLwPolyline(entity as DxfLwPolyline));
            }
            else if (entity is DxfSolid)
            {
                geometries.Add(this.ConvertSolid(entity as DxfSolid));
            }
            else if (entity is Dxf3DFace)
            {
                geometries.Add(this.Convert3DFace(entity as Dxf3DFace));
            }
            else if (entity is DxfPolyfaceMesh)
            {
                geometries.Add(this.ConvertPolyfaceMesh(entity as DxfPolyfaceMesh));
            }
            else if (entity is DxfPolygonMesh)
            {
                geometries.Add(this.ConvertPolygonMesh(entity as DxfPolygonMesh));
            }
            else if (entity is DxfText)
            {
                geometries.Add(this.ConvertText(entity as DxfText));
            }
            else if (entity is DxfMText)
            {
                geometries.Add(this.ConvertMText(entity as DxfMText));
            }
            else if (entity is DxfSpline)
            {
                geometries.Add(this.ConvertSpline(entity as DxfSpline));
            }
            else if (entity is DxfHatch)
            {
                geometries.AddRange(this.ConvertHatch(entity as DxfHatch));
            }

            return geometries;
        }

        /// <summary>
        /// 取得实体的属性对象
        /// </summary>
        /// <param name="entity">实体对象</param>
        /// <returns>属性对象</returns>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IAttributesTable GetAttributes(DxfEntity entity)
        {
            // Only the first value of each extended-data entry is read, and it is stored under the
            // entry's application name. Entries whose first value is a kind GetExtendedDataValue
            // does not map are left out. TEXT and LAYER are filled from the entity only when
            // extended data has not already supplied those names, so an application named LAYER
            // overrides the real layer name.
            IAttributesTable pAtts = new AttributesTable();
            foreach (var data in entity.ExtendedDataCollection)
            {
                if (data.Values.Count > 0)
                {
                    object obj2 = null;
                    if (data.Values.Count > 0)
                    {
                        obj2 = this.GetExtendedDataValue(data.Values[0]);
                        if (obj2 != null)
                        {
                            pAtts.AddAttribute(data.AppId.Name, obj2);
                        }
                    }
                }
            }

            // 判断是否含有文本字段，不存在的话就加入
            if (!pAtts.Exists("TEXT"))
            {
                if (entity is DxfText)
                {
                    pAtts.AddAttribute("TEXT", (entity as DxfText).Text);
                }
                else if (entity is DxfMText)
                {
                    pAtts.AddAttribute("TEXT", (entity as DxfMText).Text);
                }
                else if (entity is DxfAttribute)
                {
                    pAtts.AddAttribute("TEXT", (entity as DxfAttribute as DxfText).Text);
                }
            }

            if (!pAtts.Exists("LAYER"))
                pAtts.AddAttribute("LAYER", entity.Layer.Name);
            return pAtts;
        }

        /// <summary>
        /// Maps the five extended-data kinds checked here to their Value, boxed as object; any
        /// other kind gives null. The runtime type of the returned value later decides the dBase
        /// field type in UpdateFields.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetExtendedDataValue(object source)
        {
            if (source is DxfExtendedData.String)
            {
                return (source as DxfExtendedData.String).Value;
            }
            if (source is DxfExtendedData.Distance)
            {
                return (source as DxfExtendedData.Distance).Value;
            }
            if (source is DxfExtendedData.Double)
            {
                return (source as DxfExtendedData.Double).Value;
            }
            if (source is DxfExtendedData.Int16)
            {
                return (source as DxfExtendedData.Int16).Value;
            }
            if (source is DxfExtendedData.Int32)
            {
                return (source as DxfExtendedData.Int32).Value;
            }
            return null;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Point ConvertPoint(DxfPoint dxfObj)
        {
            // Keeps the DXF Z value, as do the line, ray, MLine, 3D polyline, solid, face, mesh
            // and text converters. The arc, circle, ellipse, leader, spline and 2D converters
            // produce X and Y only.
            return new Point(dxfObj.Position.X, dxfObj.Position.Y, dxfObj.Position.Z);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LineString ConvertLine(DxfLine dxfObj)
        {
            List<Coordinate> coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(dxfObj.Start.X, dxfObj.Start.Y, dxfObj.Start.Z));
            coords.Add(new CoordinateZ(dxfObj.End.X, dxfObj.End.Y, dxfObj.End.Z));
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LineString ConvertXLine(DxfXLine dxfObj)
        {
            List<Coordinate> coords = new List<Coordinate>();
            // The second coordinate is one direction vector along from the start point.
            coords.Add(new CoordinateZ(dxfObj.StartPoint.X, dxfObj.StartPoint.Y, dxfObj.StartPoint.Z));
            var end = dxfObj.StartPoint + dxfObj.Direction;
            coords.Add(new CoordinateZ(end.X, end.Y, end.Z));
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LineString ConvertRay(DxfRay dxfObj)
        {
            // As in ConvertXLine, the unbounded ray is cut to one segment from StartPoint to
            // StartPoint plus Direction, so the segment's length equals the length of Direction.
            List<Coordinate> coords = new List<Coordinate>();
            coords.Add(new CoordinateZ(dxfObj.StartPoint.X, dxfObj.StartPoint.Y, dxfObj.StartPoint.Z));
            var end = dxfObj.StartPoint + dxfObj.Direction;
            coords.Add(new CoordinateZ(end.X, end.Y, end.Z));
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertMLine(DxfMLine dxfObj)
        {
            // One vertex per segment position; only Position is read from each segment. A closed
            // MLine becomes a polygon only when it has more than two positions. With two or fewer
            // it stays a line string even if Closed.
            List<Coordinate> coords = new List<Coordinate>();
            foreach (var seg in dxfObj.Segments)
            {
                coords.Add(new CoordinateZ(seg.Position.X, seg.Position.Y, seg.Position.Z));
            }
            if (coords.Count > 2 && dxfObj.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LineString ConvertLeader(DxfLeader dxfObj)
        {
            // Uses only X and Y of each leader vertex.
            var coords = new List<Coordinate>();
            foreach (var v in dxfObj.Vertices)
            {
                coords.Add(new Coordinate(v.X, v.Y));
            }
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Polygon ConvertCircle(DxfCircle dxfObj, int precision = 360)
        {
            // Samples start at the top of the circle (angle π/2) and go counter-clockwise in steps
            // of 2π/precision, then the first point is repeated to close the ring. With the
            // default 360, a circle of radius 10 at (0,0) starts at (0,10) and gets 361
            // coordinates one degree apart. Precision below 36 is raised to 36.
            if (precision < 36)
                precision = 36;

            var coords = new List<Coordinate>();
            var arcU = 2 * Math.PI / precision;
            for (int i = 0; i < precision; i++)
            {
                var y = dxfObj.Radius * Math.Sin(Math.PI / 2 + arcU * i);
                var x = dxfObj.Radius * Math.Cos(Math.PI / 2 + arcU * i);
                coords.Add(new Coordinate(x + dxfObj.Center.X, y + dxfObj.Center.Y));
            }
            coords.Add(new Coordinate(coords[0].X, coords[0].Y));

            // If Douglas-Peucker leaves fewer than 36 points the unsimplified ring is used
            // instead, so the ring always keeps at least 36 coordinates.
            var pts = this.Simplify(coords);
            if (pts == null || pts.Length < 36)
                pts = coords.ToArray();

            return new Polygon(new LinearRing(pts));
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertEllipse(DxfEllipse dxfObj, int? precision = null)
        {
            var pts = new List<Coordinate>();

            // Parameters are radians converted to whole degrees with the fraction truncated, so
            // sampling works on integer degree bounds.
            var a = (int)(dxfObj.StartParameter * MathUtil.RadiansToDegrees);
            var b = (int)(dxfObj.EndParameter * MathUtil.RadiansToDegrees);
            // An arc with a > b runs through zero, so b is taken a turn on and the sweep is b − a.
            // The result is a polygon only when that is exactly 360, meaning a full ellipse.
            if (a > b)
            {
                b += 360;
            }


            var angel = GetSweepAngle(a, b);
            double v = 1;
            // With precision set, the step is sweep/precision; precision 36 over a sweep of 360
            // samples every 10 degrees.
            if (precision != null)
                v = angel / precision.Value;

            // Samples run from a up to but not including b. For example, a = 90 and b = 180 give a
            // sweep of 90 and samples at 90, 91, ... 179 degrees, returned as a line string.
            var start = (double)a;
            while (start < b)
            {
                var p = dxfObj.GetPoint(start * MathUtil.DegreesToRadians);
                pts.Add(new Coordinate(p.X, p.Y));
                start += v;
            }

            // With two or more samples, the list is closed when the sweep is a full turn and then
            // simplified. The raw samples are used when simplification leaves under 36 points, as
            // in the circle and arc converters.
            if (pts.Count > 1)
            {
                if (angel == 360)
                {
                    pts.Add(new Coordinate(pts[0].X, pts[0].Y));
                }
                var ps = Simplify(pts);
                if (ps == null||ps.Length<36)
                    ps = pts.ToArray();
                if (angel == 360)
                    return new Polygon(new LinearRing(ps));
                else
                    return new LineString(ps);
            }

            // Fewer than two samples means the sweep covered at most one step. The start and end
            // parameter points, passed to GetPoint in radians unchanged, are appended to the at
            // most one sample already in the list.
            var point = dxfObj.GetPoint(dxfObj.StartParameter);
            pts.Add(new Coordinate(point.X, point.Y));
            point = dxfObj.GetPoint(dxfObj.EndParameter);
            pts.Add(new Coordinate(point.X, point.Y));
            return new LineString(pts.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static double GetSweepAngle(double start, double end)
        {
            // Returns end − start, adding 360 when negative; for example 350 to 10 gives 20.
            // ConvertEllipse has already raised b past a, so there the result is simply b − a.
            var vps = end - start;
            if (vps < 0)
                vps += 360;
            return vps;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LineString ConvertArc(DxfArc dxfObj, bool isClock = true, int precision = 0)
        {
            // Angles are radians here, as the RadiansToDegrees conversion below shows, and samples
            // are taken with increasing angle, counter-clockwise. Negative angles are moved into
            // 0..2π by adding 2π.
            double startAngle = dxfObj.StartAngle;
            double endAngle = dxfObj.EndAngle;
            if (startAngle < 0)
            {
                startAngle = 2 * Math.PI + startAngle;
            }
            if (endAngle < 0)
            {
                endAngle = 2 * Math.PI + endAngle;
            }
            // When isClock is false the two angles are swapped here and the finished point list is
            // reversed below. Sampling itself still runs with increasing angle from the new start.
            if (!isClock)
            {
                double angle = startAngle;
                startAngle = endAngle;
                endAngle = angle;
            }
            if (precision < 2)
            {
                // One segment per degree and at least 10, so an arc under a degree still gives a
                // line. When the arc crosses 0 the span wraps. For example, start 350° and end
                // 10° give |10 − 350| = 340, then 360 − 340 = 20 segments and 21 points.
                precision = (int)Math.Abs(endAngle * MathUtil.RadiansToDegrees - startAngle * MathUtil.RadiansToDegrees);
                if (precision < 10)
                    precision = 10;
                if (startAngle > endAngle)
                {
                    precision = 360 - precision;
                }
            }
            List<Coordinate> Coords = new List<Coordinate>();
            double si;
            // The step si spreads the sweep evenly over precision segments, adding 2π when the
            // sweep passes 0. The inclusive loop bound gives precision + 1 points, from the start
            // angle to the end angle. For example, a 5° arc gets precision 10, a step of 0.5° and
            // 11 points.
            if (startAngle <= endAngle)
            {
                si = (endAngle - startAngle) / precision;
            }
            else
            {
                si = (2 * Math.PI + (endAngle - startAngle)) / precision;
            }
            for (int i = 0; i <= precision; i++)
            {
                var y = dxfObj.Radius * Math.Sin(startAngle + si * i);
                var x = dxfObj.Radius * Math.Cos(startAngle + si * i);
                Coords.Add(new Coordinate(x + dxfObj.Center.X, y + dxfObj.Center.Y));
            }
            if (!isClock)
            {
                Coords.Reverse();
            }
            // Same fallback as ConvertCircle: a simplified list shorter than 36 points is replaced
            // by all the samples, so short arcs keep every sampled point.
            var pts = this.Simplify(Coords);
            if (pts == null || pts.Length < 36)
                pts = Coords.ToArray();

            return new LineString(pts);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertPolyline2D(DxfPolyline2D dxfObj)
        {
            // Only vertex X and Y are read, and vertices are joined by straight segments. A closed
            // polyline needs more than two vertices to become a polygon, which is closed by
            // repeating the first coordinate.
            List<Coordinate> coords = new List<Coordinate>();
            foreach (DxfVertex2D v in dxfObj.Vertices)
            {
                coords.Add(new Coordinate(v.X, v.Y));
            }
            if (coords.Count > 2 && dxfObj.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertPolyline2DSpline(DxfPolyline2DSpline dxfObj)
        {
            // Builds the same line string or polygon as ConvertPolyline2D, but from
            // ApproximationPoints instead of Vertices.
            List<Coordinate> coords = new List<Coordinate>();
            foreach (DxfVertex2D v in dxfObj.ApproximationPoints)
            {
                coords.Add(new Coordinate(v.X, v.Y));
            }
            if (coords.Count > 2 && dxfObj.Closed)
            {
                coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                return new Polygon(new LinearRing(coords.ToArray()));
            }
            return new LineString(coords.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertPolyline3D(DxfPolyline3D dxfObj)
        {
            // 3D counterpart of ConvertPolyline2D that keeps each vertex's Z.
            List<Coordinate> pathPoints = new List<Coordinate>();
            foreach (DxfVertex3D v in dxfObj.Vertices)
            {
                pathPoints.Add(new CoordinateZ(v.X, v.Y, v.Z));
            }
            if (pathPoints.Count > 2 && dxfObj.Closed)
            {
                pathPoints.Add(new CoordinateZ(pathPoints[0].X, pathPoints[0].Y, pathPoints[0].Z));
                return new Polygon(new LinearRing(pathPoints.ToArray()));
            }
            return new LineString(pathPoints.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertPolyline3DSpline(DxfPolyline3DSpline dxfObj)
        {
            // Reads ApproximationPoints like the 2D spline variant. Despite the 3D vertices, only
            // X and Y go into the coordinates.
            List<Coordinate> pathPoints = new List<Coordinate>();
            foreach (DxfVertex3D v in dxfObj.ApproximationPoints)
            {
                pathPoints.Add(new Coordinate(v.X, v.Y));
            }
            if (pathPoints.Count > 2 && dxfObj.Closed)
            {
                pathPoints.Add(new CoordinateZ(pathPoints[0].X, pathPoints[0].Y, pathPoints[0].Z));
                return new Polygon(new LinearRing(pathPoints.ToArray()));
            }
            return new LineString(pathPoints.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Geometry ConvertLwPolyline(DxfLwPolyline dxfObj)
        {
            // The polyline is exploded into lines and arcs, and their coordinates are appended in
            // order. Each joint therefore appears twice: once as the end of one piece and once as
            // the start of the next. Pieces of any other type are skipped.
            List<Coordinate> pathPoints = new List<Coordinate>();
            var Entities = dxfObj.ExplodeIntoLinesAndArcs();
            for (int i = 0; i < Entities.Count; i++)
            {
                DxfEntity entity = Entities[i];
                if (entity is DxfLine)
                {
                    LineString lineString = this.ConvertLine(entity as DxfLine);
                    pathPoints.AddRange(lineString.Coordinates);
                    continue;
                }

                if (entity is DxfArc)
                {
                    // Piece i of the exploded list is matched to vertex i, and the arc direction
                    // comes from that vertex's bulge sign. A positive bulge keeps ConvertArc's
                    // default order; zero or negative makes it swap the angles and reverse the
                    // points.
                    var _vertices = dxfObj.InteractionControlPoints as DxfLwPolyline.VertexCollection;
                    var isClock = true;
                    if (_vertices[i].Bulge > 0)
                        isClock = true;
                    else
                        isClock = false;

                    var s = this.ConvertArc(entity as DxfArc, isClock);
                    pathPoints.AddRange(s.Coordinates);
                }
            }
            if (pathPoints.Count > 2 && dxfObj.Closed)
            {
                pathPoints.Add(new CoordinateZ(pathPoints[0].X, pathPoints[0].Y, pathPoints[0].Z));
                return new Polygon(new LinearRing(pathPoints.ToArray()));
            }
            return new LineString(pathPoints.ToArray());
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LineString ConvertSpline(DxfSpline dxfObj)
        {
            // The fit points feed the curve, or the control points when there are no fit points.
            // The spline's knots are not used.
            var points = dxfObj.FitPoints.Count > 0 ? dxfObj.FitPoints : dxfObj.ControlPoints;
            // Each fit or control point becomes a NurbsVertex from its X and Y only, so the
            // resulting curve is planar.
            var coords = new List<VeldaVia.IO.NurbsVertex>();
            foreach (var v in points)
            {
                coords.Add(new VeldaVia.IO.NurbsVertex(v.X, v.Y, -1));
            }
            // The degree is capped at the number of points. For example, two fit points give
            // degree 2.
            var degree = 3;
            if (coords.Count < degree)
                degree = coords.Count;

            var curve = new VeldaVia.IO.NurbsCurve(coords, degree);
            // The length is measured along straight segments through the input points, not along
            // the fitted curve. The simplify-or-fallback step below is the same as for arcs and
            // circles.
            var length = this.GetLength(points);
            // The segment count comes from the length of the polyline through those points; see
            // GetSegmentCount.
            var pts = curve.PolygonalVertexes((int)this.GetSegmentCount(length));
            var ps = Simplify(pts);
            if (ps == null || ps.Length < 36)
                ps = pts.ToArray();

            return new LineString(ps);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<Feature> ConvertInsert(DxfInsert dxfObj)
        {
            // Converts the block definition's entities afresh for each insert, then moves their
            // coordinates from block space into drawing space in place. Nested inserts inside the
            // block have already been placed in this block's space by the recursive call, so the
            // transforms compose outward.
            var featureList = new List<Feature>();
            // 图块的块对象
            ActiveList<DxfEntity> blkEntities = dxfObj.Block.Entities;

            // 递归块修改数组
            var bkfs = this.ConvertEntities(blkEntities);
            foreach (var bkf in bkfs)
            {
                // 改变要素的坐标: scaled about the block's base point, then turned counter-clockwise
                // by Rotation (radians) about the insertion point.
                foreach (var coord in bkf.Geometry.Coordinates)
                {
                    // Example: base point (0,0), scale (2,2), rotation π/2 and insertion point
                    // (10,0). A block point (1,0) gives x = 2, y = 0, then (10 + 2·cos π/2, 2·sin
                    // π/2) = (10,2). Only X and Y change, so Z is left as stored.
                    var x = (coord.X - dxfObj.Block.BasePoint.X) * dxfObj.ScaleFactor.X;
                    var y = (coord.Y - dxfObj.Block.BasePoint.Y) * dxfObj.ScaleFactor.Y;
                    coord.X = dxfObj.InsertionPoint.X + x * Math.Cos(dxfObj.Rotation) - y * Math.Sin(dxfObj.Rotation);
                    coord.Y = dxfObj.InsertionPoint.Y + x * Math.Sin(dxfObj.Rotation) + y * Math.Cos(dxfObj.Rotation);
                }
            }
            featureList.AddRange(bkfs); // 添加块内对象

            // 文本属性
            var attributes = new ActiveList<DxfEntity>();
            // Attribute entities are copied into an ActiveList and converted separately. Unlike
            // the block content, their coordinates are not transformed, so they keep the positions
            // the attributes themselves hold.
            foreach(var attribute in dxfObj.Attributes)
                attributes.Add(attribute);
            if (attributes.Count > 0)
            {
                // 递归块属性转换
                var attfs = this.ConvertEntities(attributes);
                featureList.AddRange(attfs);
            }
            return featureList;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private List<Geometry> ConvertHatch(DxfHatch dxfObj)
        {
            var geometies = new List<Geometry>();
            // Each boundary path gives one geometry. A path with several objects is joined end to
            // end, each object turned round when its far end lies nearer the last point, into one
            // ring closed by repeating the first coordinate.
            foreach (var boundaryPath in dxfObj.BoundaryPaths)
            {
                // Each boundary object becomes geometry through GetGeometries; an object type
                // GetGeometry does not handle contributes nothing to the path.
                var geos = this.GetGeometries(boundaryPath.BoundaryObjects);
                if (geos.Count > 0)
                {
                    // Several objects are stitched into one ring. A single object is kept as the
                    // geometry its own converter built, which may be a line string rather than a
                    // polygon, as for a lone arc.
                    if (geos.Count > 1)
                    {
                        var coords = new List<Coordinate>(geos[0].Coordinates);
                        for (int i = 1; i < geos.Count; i++)
                        {
                            var next = geos[i].Coordinates;
                            var last = coords[coords.Count - 1];
                            // For example, with the ring ending at (5,0) and the next object
                            // running (5,10) to (5,0), the far end is 0 away and the near end 10.
                            // The object is appended reversed as (5,0), (5,10). The first object
                            // always keeps its own direction.
                            coords.AddRange(last.Distance(next[0]) > last.Distance(next[next.Length - 1]) ? Enumerable.Reverse(next) : next);
                        }
                        coords.Add(new CoordinateZ(coords[0].X, coords[0].Y, coords[0].Z));
                        var lineLoop = new LinearRing(coords.ToArray());
                        geometies.Add(new Polygon(lineLoop));
                    }
                    else
                    {
                        geometies.AddRange(geos);
                    }
                }
            }
            return geometies;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Polygon ConvertSolid(DxfSolid dxfObj)
        {
            var pts = new List<Coordinate>();
            foreach (var p in dxfObj.Points)
            {
                pts.Add(new CoordinateZ(p.X, p.Y, p.Z));
            }
            // A solid's third and fourth corners are stored crosswise, so the ring runs 1, 2, 4, 3.
            if (pts.Count == 4)
                pts.Reverse(2, 2);
            // Fewer than three corners yields null instead of a geometry. Otherwise the ring is
            // closed by repeating the first corner unless it already ends there, and that closing
            // point has no Z.
            if (pts.Count < 3)
                return null;

            if (!pts[0].Equals(pts[pts.Count - 1]))
            {
                pts.Add(new Coordinate(pts[0].X, pts[0].Y));
            }
            return new Polygon(new LinearRing(pts.ToArray()));
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Polygon Convert3DFace(Dxf3DFace dxf3DFace)
        {
            // Corners are taken in stored order, without the swap ConvertSolid makes. The same
            // fewer-than-three and closing rules apply.
            var coords = new List<Coordinate>();
            foreach (var p in dxf3DFace.Points)
            {
                coords.Add(new CoordinateZ(p.X, p.Y, p.Z));
            }
            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
            {
                coords.Add(new Coordinate(coords[0].X, coords[0].Y));
            }
            return new Polygon(new LinearRing(coords.ToArray()));
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Polygon ConvertPolyfaceMesh(DxfPolyfaceMesh dxfObj)
        {
            // Every entry of Vertices, in stored order, forms one outline ring; nothing here
            // splits the mesh into separate faces.
            var coords = new List<Coordinate>();
            foreach (DxfVertex3D p in dxfObj.Vertices)
            {
                coords.Add(new CoordinateZ(p.X, p.Y, p.Z));
            }
            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
            {
                coords.Add(new Coordinate(coords[0].X, coords[0].Y));
            }
            return new Polygon(new LinearRing(coords.ToArray()));
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Polygon ConvertPolygonMesh(DxfPolygonMesh dxfObj)
        {
            // The two-dimensional vertex array is walked row by row, from each dimension's lower
            // bound to its upper bound inclusive, and the whole grid becomes one ring. A 2 by 3
            // mesh gives six vertices, plus a closing point unless the last equals the first.
            var coords = new List<Coordinate>();
            var vs = dxfObj.Vertices;
            var dim1 = vs.GetUpperBound(0);
            var dim2 = vs.GetUpperBound(1);
            for (var i = vs.GetLowerBound(0); i <= dim1; i++)
            {
                for (var j = vs.GetLowerBound(1); j <= dim2; j++)
                {
                    var vertex = vs[i, j];
                    coords.Add(new CoordinateZ(vertex.X, vertex.Y, vertex.Z));
                }
            }
            if (coords.Count < 3)
                return null;

            if (!coords[0].Equals(coords[coords.Count - 1]))
            {
                coords.Add(new Coordinate(coords[0].X, coords[0].Y));
            }
            return new Polygon(new LinearRing(coords.ToArray()));
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NetTopologySuite.Geometries.Point ConvertText(DxfText dxfObj)
        {
            // Texts become points at AlignmentPoint1; the string itself is carried in the TEXT
            // attribute by GetAttributes.
            return new NetTopologySuite.Geometries.Point(dxfObj.AlignmentPoint1.X, dxfObj.AlignmentPoint1.Y, dxfObj.AlignmentPoint1.Z);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NetTopologySuite.Geometries.Point ConvertMText(DxfMText dxfObj)
        {
            // MText uses its InsertionPoint; its text likewise goes to the TEXT attribute.
            return new NetTopologySuite.Geometries.Point(dxfObj.InsertionPoint.X, dxfObj.InsertionPoint.Y, dxfObj.InsertionPoint.Z);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateFields(VeldaVia.IO.FeatureLayer featureLayer, IAttributesTable atts)
        {
            // 将属性字段添加到featurelayer中，但注意如果FeatureLayer中存储的字段类型与现在的字段类型不一致时需要进行更新
            if (featureLayer == null || atts == null)
                return;
            
            // 判断字段是否已存在
            for (int i = 0; i < atts.Count; i++)
            {
                // Names and values are taken by the same index from GetNames and GetValues, so
                // their orders must match. Fields are matched by exact, case-sensitive name. When
                // an existing field's Type differs from the value's type, a second field is added,
                // named with an underscore and the first three letters of the type name. For
                // example, HEIGHT with a Double value gives HEIGHT_Dou. The feature's attribute
                // itself keeps the name HEIGHT.
                string name = atts.GetNames()[i];
                var value = (atts.GetValues())[i];
                // 获取字段值对应的类类型
                var type = value.GetType();
                // 判断FeatureLayer字段集中是否存在此字段名称
                var field = featureLayer.Fields.FirstOrDefault(m => m.Name.Equals(name));
                if (field == null)
                {
                    field = DbaseFieldDescriptor.GetDbaseField(name, type);
                    featureLayer.AddField(field);
                }
                else if (!field.Type.Equals(type))
                {
                    name = name+ "_"+ type.Name.Substring(0,3);
                    if (!featureLayer.Fields.Any(m => m.Name.Equals(name)))
                    {
                        field = DbaseFieldDescriptor.GetDbaseField(name, type);
                        featureLayer.AddField(field);
                    }
                }
            }
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Coordinate[] Simplify(List<Coordinate> points)
        {
            // Only the list's first and last points decide the tolerance (see GetTolerance). The
            // list is copied to an array for the simplifier and is not changed.
            var s = this.GetTolerance(points.First(), points.Last());
            var ps1 = DouglasPeuckerLineSimplifier.Simplify(points.ToArray(), s);
            return ps1;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetSegmentCount(double length)
        {
            // Lengths up to 50 use a step of 1, longer ones a step of 5, and ComputeSegmentCount
            // then applies its own ten-step test. Traced: length 8 gives 100 segments, 30 gives
            // 30, 50 gives 50, 51 gives Convert.ToInt32(10.2) = 10 and 200 gives 40.
            double deltaL = 5;
            if (length <= deltaL * 10)
                deltaL = 1;

            return this.ComputeSegmentCount(length, deltaL);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ComputeSegmentCount(double length, double deltaL)
        {
            // A length of at most ten steps returns a flat 100 segments. Otherwise the count is
            // length divided by the step, rounded by Convert.ToInt32, which sends halves to the
            // even number (12.5 becomes 12).
            if (length <= deltaL * 10)
            {
                return 100;
            }
            return Convert.ToInt32(length / deltaL);
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private double GetLength(List<Point3D> points)
        {
            // Builds a temporary line string through the points and returns its length, a sum of
            // straight segment lengths.
            var coords = new List<Coordinate>();
            points.ForEach(delegate(Point3D p)
            {
                coords.Add(new CoordinateZ(p.X, p.Y, p.Z));
            });
            return new LineString(coords.ToArray()).Length;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsGeographic(Coordinate coord)
        {
            // True when the point fits longitude/latitude ranges in either axis order. Taken
            // together, this accepts any point with both |x| and |y| at most 180 and at least one
            // of them at most 90. For example, (100,50) passes and (100,100) fails.
            var x = coord.X;
            var y = coord.Y;
            // 经度，纬度
            var conditon1 = (x >= -180) && (x <= 180) && (y >= -90) && (y <= 90);
            // 纬度，经度
            var condition2 = (x >= -90) && (x <= 90) && (y >= -180) && (y <= 180);
            return conditon1 || condition2;
        }

		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private double GetTolerance(Coordinate start, Coordinate end)
        {
            // Both ends must pass IsGeographic to get the finer 0.0004 tolerance; if either fails,
            // 0.04 is used. A projected drawing near the origin, such as a circle around (10,10),
            // therefore also gets 0.0004.
            var pt1 = this.IsGeographic(new Coordinate(start.X, start.Y));
            var pt2 = this.IsGeographic(new Coordinate(end.X, end.Y));
            var result = 0.0004;
            if (!pt1 || !pt2)
                result = 0.04;

            return result;
        }
        #endregion
    }
}
