/*
 * Flattens each layer of a feature collection into an Excel sheet with one row per vertex. Write
 * picks the output path, transforms coordinates, and builds a DataTable for each layer. Each
 * geometry type is expanded into rows by its With* helper. Every row ends in AddToRow, which fills
 * only the columns that already exist. Rows of NaN separate consecutive features, and Progress is
 * raised once per feature.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using System.Data.OleDb;
using VeldaVia.Coord;
using Point = NetTopologySuite.Geometries.Point;

namespace VeldaVia.IO
{
    /// <summary>
    /// Excel表格输出器
    /// </summary>
    public class ExcelWriter : SingleLayerWriter
    {
        /// <summary>
        /// 保存的文件是Excel2003格式
        /// </summary>
        private bool readwfffs;
        /// <summary>
        /// 初始化 VeldaVia.IO.ExcelWriter 新实例
        /// </summary>
        /// <param name="isExcel2003"></param>
        public ExcelWriter(bool isExcel2003 = false)
        {
            // When true, Write gives each layer file a .xls extension instead of .xlsx.
            readwfffs = isExcel2003;
        }

        /// <summary>
        /// 存储文件的进程通知事件
        /// </summary>
        public override event ProgressEventHandler Progress;


        /// <summary>
        /// 通过要素图层构造器 写入要素
        /// </summary>
        /// <param name="filePath">要素保存目录</param>
        /// <param name="featureLayerCollection">要素图层构造器</param>
        /// <param name="coordTrans">坐标变换器</param>
        /// <returns>写入后的要素图层集合</returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, VeldaVia.Coord.CoordTrans coordTrans = null)
        {

            base.Write(filePath, featureLayerCollection, coordTrans);
            // When filePath is an existing directory and the collection has a name, output goes
            // into a subdirectory with that name, which is created if missing.
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath = filePath + "/" + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }
            featureLayerCollection.SavePath = filePath;
            //进度处理器中需要的参数
            float total = 0;
            float current = 0;
            int layer_index = 0;
            int layer_total = 0;

            // The total is taken before TransCoord and is used only as the denominator of the
            // progress fraction.
            total = GetTotalCount(featureLayerCollection);

            layer_total = featureLayerCollection.FeatureLayers.Count;


            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            foreach (FeatureLayer layer in featureLayerCollection.FeatureLayers)
            {
                layer_index++;
                // Layers without a geometry type are logged and skipped and add nothing to
                // current.
                if (!layer.GeometryType.HasValue)
                {
                    _logs.AddLog("层" + layer.LayerName + "无法读取", LogLevel.Warning);
                    continue;
                }
                string currentName = layer.LayerName;
                string file_path = null;
                //文件夹路径
                if (Directory.Exists(filePath))
                {
                    // In directory mode each layer gets its own file named after the layer.
                    // Otherwise every layer is written to the same filePath.
                    file_path = filePath + "/" + currentName + ".xlsx";
                    if (readwfffs)
                        file_path = filePath + "/" + currentName + ".xls";
                }
                else
                {
                    file_path = filePath;
                }

                _logs.AddLog("输出文件," + file_path, LogLevel.Info);

                //标题列
                DataTable table = new DataTable(currentName);
                // The four fixed columns NO, X, Y and Z come first, and the layer's fields follow.
                table.Columns.Add(new DataColumn("NO", Type.GetType("System.Double")));
                table.Columns.Add(new DataColumn("X", Type.GetType("System.Double")));
                table.Columns.Add(new DataColumn("Y", Type.GetType("System.Double")));
                table.Columns.Add(new DataColumn("Z", Type.GetType("System.Double")));
                //首个属性字段是否为默认属性
                var field = layer.Fields.FirstOrDefault(m => m.Name == "FID");
                // Dropping FID from the layer keeps it out of the columns, so AddToRow also
                // ignores any FID attribute.
                if (field != null)
                    layer.RemoveField(field);
                foreach (var f in layer.Fields)
                {
                    table.Columns.Add(new DataColumn(f.Name, f.Type));
                }
                //要素
                float layerStart = current;
                foreach (IFeature item in layer.Features)
                {
                    current++;
                    if (Progress != null)
                        Progress(file_path, new ProgressEventArgs(current / total, layer_index, layer_total));

                    try
                    {

                    
                    switch (item.Geometry.OgcGeometryType)
                    {
                        case OgcGeometryType.Point:
                            // A lone point is numbered by the running feature count across all
                            // layers, for example "7", unless the point carries its own NO.
                            WithPoint(table, item.Geometry as Point, current.ToString(), item, layer.Fields);
                            break;
                        case OgcGeometryType.MultiPoint:
                            WithMultiPoint(table, item, layer.Fields);
                            // A separator row follows the feature unless it is this layer's last.
                            if (layer.Features.Length != current - layerStart)
                                WithEmpty(table);
                            break;
                        case OgcGeometryType.LineString:
                            WithLineString(table, item.Geometry as LineString, item, layer.Fields);
                            if (layer.Features.Length != current - layerStart)
                                WithEmpty(table);
                            break;
                        case OgcGeometryType.MultiLineString:
                            WithMultiLineString(table, item, layer.Fields);
                            // This case adds a separator unconditionally, including after the
                            // layer's last feature.
                            WithEmpty(table);
                            break;
                        case OgcGeometryType.Polygon:
                            WithPolygon(table, item.Geometry as Polygon, item, layer.Fields);
                            if (layer.Features.Length != current - layerStart)
                                WithEmpty(table);
                            break;
                        case OgcGeometryType.MultiPolygon:
                            WithMultiPolygon(table, item, layer.Fields);
                            if (layer.Features.Length != current - layerStart)
                                WithEmpty(table);
                            break;
                    }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while expanding a feature is logged with its ID, and the
                        // loop moves on. Rows already added for that feature stay in the table.
                        string eID = GetFeatureID(item);                        
                        _logs.AddLog(layer.LayerName,eID,"转换出错", ex,LogLevel.Warning);
                    }
                }
                // The layer records where it was saved before the table is written.
                layer.SavePath = file_path;
                //写入
                using (ExcelHelper h = new ExcelHelper(file_path))
                {
                    // The table name, which is the layer name, becomes the sheet name.
                    h.DataTableToExcel(table, table.TableName, true);
                }
                _logs.AddLog("输出文件," + file_path, LogLevel.Info);
            }
            return featureLayerCollection;
        }


        /// <summary>
        /// 点要素输出表格
        /// </summary>
        private void WithPoint(DataTable table, Point geometry, string no, IFeature attr, NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            if (geometry == null) return;

            //设置点的唯一编号为要素的最原始属性值
            Point pt = geometry as Point;
            if (pt != null)
            {
                // A non-empty NO on the point replaces the number that was passed in.
                if (!string.IsNullOrWhiteSpace(pt.NO))
                    no = pt.NO;
            }
            //要素唯一ID与字段属性表
            WithAttributes(table, geometry, no, attr.Attributes);
        }

        /// <summary>
        /// 多个点要素输出表格
        /// </summary>
        private void WithMultiPoint(DataTable table, IFeature geometry, NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            //属于MultiPoint 点集
            MultiPoint mpts = geometry.Geometry as MultiPoint;
            //要素的唯一ID
            int ptNo = 0;
            if (mpts == null) return;
            // Parts are numbered 1..n in order, unless a part's own NO overrides its number.
            foreach (Point p in mpts.Geometries)
            {
                ptNo++;
                WithPoint(table, p, ptNo.ToString(), geometry, fields);
            }
        }
        private void WithLineString(DataTable table, LineString geometry, IFeature item, NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            if (geometry == null) return;
            //线节点号
            int ptNo = 0;
            //将线段拆分为节点
            foreach (Coordinate coor in geometry.Coordinates)
            {
                ptNo++;
                //要素唯一ID与字段属性表
                WithAttributes(table, coor, ptNo.ToString(), item.Attributes);
            }
        }
        private void WithMultiLineString(DataTable table, IFeature geometry, NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            //属于MultiLineString 线集
            MultiLineString mlis = geometry.Geometry as MultiLineString;
            if (mlis == null) return;
            // Each part restarts its numbering at 1, and no separator is placed between parts of
            // the same feature.
            foreach (LineString line in mlis.Geometries)
            {
                WithLineString(table, line, geometry, fields);
            }
        }
        private void WithPolygon(DataTable table, Polygon geometry, IFeature item, NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            if (geometry == null) return;
            int ptNo = 0;
            //将线段拆分为节点
            foreach (Coordinate coor in geometry.Coordinates)
            {
                ptNo++;
                //要素唯一ID与字段属性表
                WithAttributes(table, coor, ptNo.ToString(), item.Attributes);
            }
        }
        private void WithMultiPolygon(DataTable table, IFeature geometry, NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            //属于MultiPolygon 面集
            MultiPolygon mpgs = geometry.Geometry as MultiPolygon;
            if (mpgs == null) return;
            // Like lines, each polygon part is numbered from 1, and parts follow each other
            // without separator rows.
            foreach (Polygon polygon in mpgs.Geometries)
            {
                WithPolygon(table, polygon, geometry, fields);
            }
        }

        private void WithEmpty(DataTable table)
        {
            // The three values fill NO, X and Y with NaN. Z and the attribute columns stay unset.
            table.Rows.Add(new object[] { double.NaN, double.NaN, double.NaN });
        }
        
        /// <summary>
        /// 坐标转为表格
        /// </summary>
        private void WithAttributes(DataTable table, Coordinate geometry, string no, IAttributesTable atts)
        {
            // Each coordinate is wrapped in a Point so that both overloads share one row-building
            // path.
            WithAttributes(table, new Point(geometry.X, geometry.Y, geometry.Z), no, atts);
        }

        /// <summary>
        /// 点转为表格
        /// </summary>
        private void WithAttributes(DataTable table, Point geometry, string no, IAttributesTable atts)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            // Dictionary.Add throws on a duplicate key, so an attribute named NO, X, Y or Z raises
            // an exception, which the per-feature catch in Write logs.
            parms.Add("NO", no);
            parms.Add("X", geometry.X);
            parms.Add("Y", geometry.Y);
            //三维转二维
            parms.Add("Z", double.IsNaN(geometry.Z) ? 0 : geometry.Z);

            foreach (string name in atts.GetNames())
            {
                // All attribute names are added here. Names with no matching column are simply
                // never read by AddToRow.
                parms.Add(name, atts[name]);
            }
            AddToRow(table, parms);
        }

        private void AddToRow(DataTable table, Dictionary<string, object> param)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                try
                {
                    string columnName = table.Columns[i].ColumnName;
                    // A value that cannot be stored in the column's type throws, the exception is
                    // swallowed, and the cell is left empty. The row is still added.
                    if (param.ContainsKey(columnName)) row[columnName] = param[columnName];
                }
                catch
                { }
            }
            table.Rows.Add(row);
        }
    }
}
