/*
 * Exports each feature layer of a collection to its own Excel sheet, with one row per vertex or
 * point: a point number, x, y and z, then the layer's attribute columns. Write decides the output
 * paths, transforms coordinates, builds a DataTable per layer, and sends each feature by geometry
 * type to a Write* method. The Write* methods flatten a geometry into coordinates and pass them to
 * the AddRow overloads, which fill only the columns the table has. Blank rows separate features,
 * and ExcelHelper saves the finished table.
 */
using GeoAPI.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace VeldaVia.IO
{
    /// <summary>
    /// Base Write is called first, and the _logs from it collect progress and per-feature errors.
    /// </summary>
    public class ExcelWriter : SingleLayerWriter
    {
        /// <summary>
        /// Chooses the .xls extension over .xlsx when the target is a directory. It has no effect
        /// when filePath names a file.
        /// </summary>
        private bool _isExcel2003;

        public ExcelWriter(bool isExcel2003 = false)
        {
            _isExcel2003 = isExcel2003;
        }

        public override event ProgressEventHandler Progress;

        /// <summary>
        /// Returns the coordinate-transformed collection. Its SavePath and each written layer's
        /// SavePath are set to the paths actually used.
        /// </summary>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, VeldaVia.Coord.CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            // If the target is an existing directory and the collection has a non-blank name,
            // output goes into a subfolder with that name, which is created if needed.
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {

                    filePath += "\\" + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }
            featureLayerCollection.SavePath = filePath;

            // featureIndex counts across all layers, so progress runs from 0 to 1 over the whole
            // collection. The float type makes the progress division fractional.
            float featureIndex = 0;
            float totalFeatureCount = 0;
            int layerIndex = 0;
            int totalLayerCount = 0;

            totalFeatureCount = GetTotalCount(featureLayerCollection);
            totalLayerCount = featureLayerCollection.FeatureLayers.Count;

            // Reassigns the collection, so the loop and the return value use the transformed
            // layers.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            foreach (var layer in featureLayerCollection.FeatureLayers)
            {
                layerIndex++;
                // A layer with no geometry type is logged as empty and gets no file.
                if (!layer.GeometryType.HasValue)
                {
                    _logs.AddLog("要素类 " + layer.LayerName + " 的要素为空,该要素类将被忽略", LogLevel.Error);
                    continue;
                }
                var layerName = layer.LayerName;
                string outPath = null;
                // For a directory, each layer gets its own file named after the layer. Otherwise
                // every layer is written to filePath itself.
                if (Directory.Exists(filePath))
                {
                    outPath = filePath + "\\" + layerName + ".xlsx";
                    if (_isExcel2003)
                        outPath = filePath + "\\" + layerName + ".xls";
                }
                else
                {
                    outPath = filePath;
                }
                _logs.AddLog("开始导出Shapefile到Excel : " + outPath);

                DataTable dtData = new DataTable(layerName);
                dtData.Columns.Add(new DataColumn("点号", typeof(string)));
                dtData.Columns.Add(new DataColumn("x", typeof(double)));
                dtData.Columns.Add(new DataColumn("y", typeof(double)));
                dtData.Columns.Add(new DataColumn("z", typeof(double)));

                // Removes FID from the layer's own field list, not just from the table, so the
                // caller's layer loses it too.
                var geomField = layer.Fields.FirstOrDefault(m => m.Name == "FID");
                if (geomField != null)
                    layer.RemoveField(geomField);

                foreach (var f in layer.Fields)
                {
                    dtData.Columns.Add(new DataColumn(f.Name, f.Type));
                }


                // featureIndex - layerStartIndex is the 1-based position within this layer. For
                // example, with a start of 10 and 3 features, the third feature gives 13 - 10 = 3,
                // which equals Length, so no blank row follows it.
                var layerStartIndex = featureIndex;
                foreach (var feature in layer.Features)
                {
                    featureIndex++;
                    // Example: with 200 features in total, the 50th reports 50 / 200 = 0.25.
                    if (Progress != null)
                        Progress(outPath, new ProgressEventArgs(featureIndex / totalFeatureCount, layerIndex, totalLayerCount, null));

                    try
                    {
                        switch (feature.Geometry.OgcGeometryType)
                        {
                            case OgcGeometryType.Point:
                                // A single point gets the global running index as its number (for
                                // example "11"), unless WritePoint finds a non-blank NO.
                                WritePoint(dtData, feature.Geometry as IPoint, featureIndex.ToString(), feature, layer.Fields); break;
                            case OgcGeometryType.MultiPoint:
                                WriteMultiPoint(dtData, feature, layer.Fields);
                                if (layer.Features.Length != featureIndex - layerStartIndex)//不是最后要素就插入空行
                                    AddEmptyLine(dtData);
                                break;
                            case OgcGeometryType.LineString:
                                WriteLineString(dtData, feature.Geometry as ILineString, feature, layer.Fields);
                                if (layer.Features.Length != featureIndex - layerStartIndex)
                                    AddEmptyLine(dtData);
                                break;
                            case OgcGeometryType.MultiLineString:
                                WriteMultiLineString(dtData, feature, layer.Fields);
                                // The blank row is added after every MultiLineString feature, the
                                // layer's last one included.
                                AddEmptyLine(dtData);
                                break;
                            case OgcGeometryType.Polygon:
                                WritePolygon(dtData, feature.Geometry as IPolygon, feature, layer.Fields);
                                if (layer.Features.Length != featureIndex - layerStartIndex)
                                    AddEmptyLine(dtData);
                                break;
                            case OgcGeometryType.MultiPolygon:
                                WriteMultiPolygon(dtData, feature, layer.Fields);
                                if (layer.Features.Length != featureIndex - layerStartIndex)
                                    AddEmptyLine(dtData);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error drops only this feature, and any rows it added before failing
                        // stay in the table. The loop continues with the next feature.
                        var id = GetFeatureID(feature);
                        _logs.AddLog(layer.LayerName, id, "写入要素出错\n", ex, LogLevel.Error);
                    }
                }

                layer.SavePath = outPath;
                // The sheet name is the table name, which is the layer name.
                var excel = new ExcelHelper(outPath);
                excel.DataTableToExcel(dtData, dtData.TableName, true);
                excel.Dispose();
                _logs.AddLog("导出完毕 : " + outPath);
            }
            return featureLayerCollection;
        }

        private void WritePoint(DataTable dt, IPoint point, string pointNO, IFeature feature, DbaseFieldDescriptor[] fields)
        {
            if (point == null)
                return;
            // A missing Z is set to 0 on the geometry itself, so the caller's feature changes too.
            if (double.IsNaN(point.Z))
                point.Z = 0;
            // Only a NetTopologySuite Point exposes NO. When it is non-blank, it replaces the
            // number passed in.
            var nttPoint = point as NetTopologySuite.Geometries.Point;
            if (nttPoint != null)
            {
                if (!string.IsNullOrWhiteSpace(nttPoint.NO))
                    pointNO = nttPoint.NO;
            }
            AddRow(dt, point, pointNO, feature.Attributes);
        }

        private void WriteMultiPoint(DataTable dt, IFeature feature, DbaseFieldDescriptor[] fields)
        {
            var multiPoint = feature.Geometry as IMultiPoint;
            if (multiPoint == null)
                return;
            // Points are numbered 1..n within the feature. There are no blank rows between them.
            var index = 0;
            foreach (IPoint p in multiPoint.Geometries)
            {
                index++;
                WritePoint(dt, p, index.ToString(), feature, fields);
            }
        }

        /// <summary>
        /// Vertices are numbered from 1 for each line, so each part of a MultiLineString restarts
        /// at 1.
        /// </summary>
        private void WriteLineString(DataTable dt, ILineString lineString, IFeature feature, DbaseFieldDescriptor[] fields)
        {
            if (lineString == null)
                return;

            var index = 0;
            foreach (var p in lineString.Coordinates)
            {
                index++;

                // Sets Z to 0 on the line's own coordinate objects.
                if (double.IsNaN(p.Z))
                    p.Z = 0;

                AddRow(dt, p, index.ToString(), feature.Attributes);
            }
        }

        private void WriteMultiLineString(DataTable dt, IFeature feature, DbaseFieldDescriptor[] fields)
        {
            var multiLineString = feature.Geometry as IMultiLineString;
            if (multiLineString == null)
                return;
            foreach (ILineString l in multiLineString.Geometries)
            {
                WriteLineString(dt, l, feature, fields);
            }
        }

        private void WritePolygon(DataTable dt, IPolygon polygon, IFeature feature, DbaseFieldDescriptor[] fields)
        {
            if (polygon == null)
                return;

            int index = 0;
            // Coordinates holds the shell and then any holes, all in one run of numbers, including
            // each ring's repeated closing vertex.
            foreach (var p in polygon.Coordinates)
            {
                index++;

                if (double.IsNaN(p.Z))
                    p.Z = 0;

                AddRow(dt, p, index.ToString(), feature.Attributes);
            }
        }

        /// <summary>
        /// Each part's rings restart at 1, and no blank row separates parts of the same feature.
        /// </summary>
        private void WriteMultiPolygon(DataTable dt, IFeature feature, DbaseFieldDescriptor[] fields)
        {
            var multiPolygon = feature.Geometry as IMultiPolygon;
            if (multiPolygon == null)
                return;

            foreach (IPolygon p in multiPolygon.Geometries)
            {
                WritePolygon(dt, p, feature, fields);
            }
        }

        private void AddEmptyLine(DataTable dt)
        {
            // Fills the first three columns (point number, x, y) with NaN. The other columns are
            // left unset, so the row acts as a separator between features.
            dt.Rows.Add(new object[] { double.NaN, double.NaN, double.NaN });
        }

        /// <summary>
        /// Wraps the coordinate in a Point so both overloads share one row builder. Z is carried
        /// over.
        /// </summary>
        private void AddRow(DataTable dt, Coordinate point, string pointNO, IAttributesTable attributesTable)
        {
            AddRow(dt, new Point(point.X, point.Y, point.Z), pointNO, attributesTable);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so an attribute named 点号, x, y or z fails the
        /// whole feature. Write's catch then logs it.
        /// </summary>
        private void AddRow(DataTable dt, IPoint point, string pointNO, IAttributesTable attributesTable)
        {
            var param = new Dictionary<string, object>();
            param.Add("点号", pointNO);
            param.Add("x", point.X);
            param.Add("y", point.Y);
            param.Add("z", point.Z);

            foreach (var name in attributesTable.GetNames())
            {
                // NUL characters are removed, and the cleaned string is written back into the
                // feature's attributes.
                if (attributesTable[name] is string)
                    attributesTable[name] = attributesTable[name].ToString().Replace(((char)0).ToString(), "");
                param.Add(name, attributesTable[name]);
            }

            AddRow(dt, param);
        }

        /// <summary>
        /// Copies only keys that match a column name, so attributes without a column, such as a
        /// removed FID, are ignored.
        /// </summary>
        private void AddRow(DataTable dt, Dictionary<string, object> param)
        {
            var dr = dt.NewRow();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // A value the column type can't accept is swallowed. That cell stays empty, and
                // the rest of the row is still added.
                try
                {
                    var columnName = dt.Columns[i].ColumnName;

                    if (param.ContainsKey(columnName))
                        dr[columnName] = param[columnName];
                }
                catch
                {

                }
            }
            dt.Rows.Add(dr);
        }
    }
}
