/*
 * Reads a geodatabase file over OLE DB into a FeatureLayerCollection, with one FeatureLayer per
 * entry of the GDB_GeomColumns catalogue. Read makes two passes over that catalogue. The first
 * totals row counts for progress reporting and picks the spatial reference that GetGDBInfo turns
 * into _info. The second reads each table's columns through ReadSchema and decodes its shape blobs
 * with NetTopologySuite's GDBReader. Most failures for a layer, row, field or feature are written
 * to _logs and skipped rather than thrown. OleDbHelper.SetConnString must run before
 * OleDbHelper.ConnString is used, since every connection and helper call reads that shared value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using ProjNet.CoordinateSystems;
using NetTopologySuite.Geometries;
using Microsoft.SqlServer.Types;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using NetTopologySuite.Operation.Union;

namespace VeldaVia.IO
{
    /// <summary>
    /// 文件地理数据库格式（GDB）文件读取器
    /// </summary>
    public class GDBReader : ReaderBase
    {
        /// <summary>
        /// 进度报告事件
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 使用此文件读取器读取GDB文件
        /// </summary>
        /// <param name="filePath">GDB名</param>
        /// <returns>读取的要素图层集合</returns>
        public override FeatureLayerCollection Read(string filePath)
        {
            // Missing files fail before any state changes, so _logs still holds the previous
            // read's entries in that case.
            if (!File.Exists(filePath)) throw new FileNotFoundException("shp文件不存在", filePath);
            // _logs is cleared per call, so after Read it holds only the messages of this file.
            _logs.Clear();

            // The collection is named after the file without its extension, e.g. "parcels.gdb"
            // gives "parcels".
            var result = new FeatureLayerCollection(Path.GetFileNameWithoutExtension(filePath));
            // One geometry decoder is shared by every layer and row of this read.
            var reader = new NetTopologySuite.IO.GDBReader();
            // Sets the shared connection string that the connection below and the table listing
            // after it both use.
            OleDbHelper.SetConnString(filePath);

            using (var conn = new OleDbConnection(OleDbHelper.ConnString))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception exp)
                {
                    throw new Exception("无法打开指定文件:" + OleDbHelper.ConnString + ",检查是否存在此文件，以及是否为gdb文件", exp);
                }

                var sqlAllFeature = string.Empty;
                // Each catalogue row names one feature table together with its object id column,
                // shape column, geometry type code and spatial reference code.
                sqlAllFeature = "SELECT [Name], [ObjectIDField], [ShapeField], [FeatureType], [GeometryType], " +
                                "[SpatialReference] FROM GDB_GeomColumns ORDER BY [Name]";
                OleDbDataReader reader_all = null;
                try
                {
                    reader_all = OleDbHelper.ExecuteReader(conn, CommandType.Text, sqlAllFeature);
                }
                catch (Exception exp)
                {
                    throw new Exception("读取要素类失败，检查是否存在GDB_GeomColumns表", exp);
                }

                // A null reader makes Read return null instead of an empty collection, so callers
                // must handle both.
                if (reader_all == null) return null;
                float allCount = 0;
                float currentCount = 0;
                // Stays 0 until a row with a non-zero SpatialReference is seen, so the first
                // non-zero code among the rows read is the one kept.
                int sr = 0;
                while (reader_all.Read())
                {
                    try
                    {
                        string geoTableName = reader_all["Name"].ToString();
                        if(sr == 0) sr = (int)reader_all["SpatialReference"]; //第一项的空间参考，作为本文件的的空间参考
                        sqlAllFeature = "SELECT COUNT(*) FROM " + QuoteTableName(geoTableName) + "";
                        // A table whose count fails is logged and left out of allCount, so
                        // progress can pass 1 when its rows are read later.
                        allCount += (int)OleDbHelper.ExecuteScalar(conn, CommandType.Text, sqlAllFeature);
                    }
                    catch (Exception exp)
                    {
                        _logs.AddLog("统计数量：", exp, LogLevel.Error);
                    }
                }
                // Runs after the counting pass so the chosen spatial reference is known; a null
                // result leaves _info null.
                _info = GetGDBInfo(conn,sr);
                
                sqlAllFeature =
                    "SELECT [Name], [ObjectIDField], [ShapeField], [FeatureType], [GeometryType], " +
                    "[SpatialReference] FROM GDB_GeomColumns ORDER BY [Name]";
                // The catalogue is queried again because the first reader has been read to its
                // end.
                reader_all = OleDbHelper.ExecuteReader(conn, CommandType.Text, sqlAllFeature);
                while (reader_all.Read())
                {
                    var geoTableName = reader_all["Name"].ToString();
                    _logs.AddLog("加载图层数据：" + geoTableName, LogLevel.Info);
                    try
                    {
                        var layerName = geoTableName;
                        var layer = new FeatureLayer(layerName);

                        string primaryField = "";
                        // The primary key schema covers all tables, so it is filtered by
                        // TABLE_NAME below, and only the first matching key column is used.
                        var dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, null);
                        foreach (DataRow item in dt.Rows)
                        {
                            if (geoTableName != item["TABLE_NAME"].ToString()) continue;
                            primaryField = item["COLUMN_NAME"].ToString();
                            break;
                        }

                        // The GDB geometry code is mapped to an OGC type only to decide whether
                        // polygon blobs in a binary "Shape" column are reduced to centroids.
                        var geomType = Convert.ToInt32(reader_all["GeometryType"]);
                        var ogeomType = GDBGeomTypToOgcGeometryType(geomType);
                        var shapeField = reader_all["ShapeField"].ToString();
                        sqlAllFeature = "select * from " + QuoteTableName(geoTableName) + "";
                        var reader_feature = OleDbHelper.ExecuteReader(conn, CommandType.Text, sqlAllFeature);
                        var dicFields = new Dictionary<string, Type>();
                        try
                        {
                            // dicFields is filled here as a side effect and read by
                            // TableHasShapeField; if schema reading throws, the layer keeps going
                            // with whatever fields were added.
                            var fieldCol = ReadSchema(reader_feature, primaryField, shapeField, dicFields);
                            if (fieldCol != null && fieldCol.Count > 0) fieldCol.ForEach(field => layer.AddField(field));
                        }
                        catch (Exception exp)
                        {
                            _logs.AddLog("初始化要素字段错误", exp, LogLevel.Error);
                        }

                        var isShapeType = TableHasShapeField(dicFields, ogeomType);

                        // currentCount is not reset between layers, so progress runs across the
                        // whole file rather than per layer.
                        while (reader_feature.Read())
                        {
                            currentCount++;
                            // Float division gives the fraction done, e.g. 50 rows read out of 200
                            // counted reports 0.25.
                            Progress?.Invoke(filePath, new ProgressEventArgs(currentCount / allCount));

                            Geometry geometry = null;
                            try
                            {
                                var objs = reader_feature[shapeField];
                                if (!(objs is DBNull))
                                {
                                    // Shape values that are DBNull are skipped, and the row is
                                    // then dropped at the geometry null check below.
                                    var bytes = (byte[])reader_feature[shapeField];
                                    geometry = reader.Read(bytes);
                                    // For polygon tables that have a binary "Shape" column, each
                                    // MultiPolygon is replaced by its centroid point.
                                    if (geometry is MultiPolygon && isShapeType && geometry != null)
                                        geometry = ((geometry as MultiPolygon).Centroid);
                                }
                            }
                            catch (Exception exp)
                            {
                                var objectId = -1;
                                // The object id column is the one GDB_GeomColumns names for this table.
                                var objectIdField = reader_all["ObjectIDField"].ToString();
                                // The object id is only used to make the log message point at the
                                // bad row; -1 means it could not be parsed.
                                if (reader_feature[objectIdField] != null)
                                {
                                    int.TryParse(reader_feature[objectIdField].ToString(), out objectId);
                                }

                                if (objectId > -1)
                                    _logs.AddLog("解析要素对象几何图形时出错，要素的OBJECTID为：" + objectId + "，" +
                                                 "检查数据库中是否存在图形错误", exp, LogLevel.Error);
                                else
                                    _logs.AddLog("解析要素对象几何图形时出错，检查数据库中是否存在图形错误", exp, LogLevel.Error);
                            }


                            // Rows without a geometry are not added, so a layer can hold fewer
                            // features than its table has rows.
                            if (geometry == null) continue;
                            var attributes = new AttributesTable();
                            // Attributes come only from the fields ReadSchema produced, so the
                            // shape column and a binary "Shape" column are never copied.
                            foreach (var fd in layer.Fields)
                            {
                                try
                                {
                                    attributes.AddAttribute(fd.Name, reader_feature[fd.Name]);
                                }
                                catch (Exception exp)
                                {
                                    _logs.AddLog("解析属性出错：", exp, LogLevel.Error);
                                }
                            }

                            try
                            {
                                // A feature that the layer rejects is logged and skipped, and the
                                // rest of the layer still loads.
                                layer.AddFeature(new Feature(geometry, attributes));
                            }
                            catch (Exception exp)
                            {
                                _logs.AddLog("添加要素到集合出错：", exp, LogLevel.Error);
                            }
                        }

                        // A layer is added even when none of its rows produced a feature.
                        result.FeatureLayers.Add(layer);
                    }
                    catch (Exception exp)
                    {
                        _logs.AddLog("读取图层" + geoTableName + "错误，图层已跳过。", exp, LogLevel.Error);
                    }

                    _logs.AddLog("加载图层数据：" + geoTableName, LogLevel.Info);
                }

                // Closing here ends the connection before the table listing below opens its own
                // from the same connection string.
                conn.Close();
            }

            // Tables that are not feature layers are loaded as plain DataTables.
            var excelDT = OleDbHelper.GetExcelTables(OleDbHelper.ConnString);
            foreach (DataRow dr in excelDT.Rows)
            {
                var tableName = dr["TABLE_NAME"].ToString();
                // Tables whose names start with "GDB" or end with "_MF" are skipped, as are tables
                // already read as feature layers.
                if (tableName.StartsWith("GDB", StringComparison.OrdinalIgnoreCase) ||
                    tableName.EndsWith("_MF", StringComparison.OrdinalIgnoreCase))
                    continue;
                var contains = result.FeatureLayers.Any(m =>
                    m.LayerName.Equals(tableName, StringComparison.OrdinalIgnoreCase));
                if (contains) continue;
                // The name is bracket-quoted so names with spaces or brackets still form a valid
                // query.
                var dataTable = OleDbHelper.FillDataTable(OleDbHelper.ConnString, $"select * from {QuoteTableName(tableName)}");
                dataTable.TableName = tableName;
                result.DataTables.Add(dataTable);
            }

            return result;
        }

        /// <summary>
        /// 读取文件基本信息
        /// </summary>
        /// <param name="filePath">GDB文件名</param>
        public override void ReadInfo(string filePath)
        {
            // Fills only _info, reading the spatial reference without loading any features.
            if (!File.Exists(filePath))
                throw new FileNotFoundException("指定的GDB文件不存在：", filePath);

            OleDbHelper.SetConnString(filePath);

            using (var conn = new OleDbConnection(OleDbHelper.ConnString))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception exp)
                {
                    throw new Exception(
                        "无法打开指定文件:" + OleDbHelper.ConnString + ",检查是否存在此文件或文件是否损坏",
                        exp);
                }

                // Grouping returns each distinct spatial reference code once.
                var sqlAllFeature = "SELECT [SpatialReference] FROM GDB_GeomColumns GROUP BY [SpatialReference]";
                OleDbDataReader reader = null;
                try
                {
                    reader = OleDbHelper.ExecuteReader(conn, CommandType.Text, sqlAllFeature);
                }
                catch (Exception exp)
                {
                    throw new Exception("读取要素类失败，检查是否存在GDB_GeomColumns表", exp);
                }

                if (reader == null) return;
                var sr = 0;
                // Takes the first non-zero code; if all codes are zero, or a value cannot be cast
                // to int, sr ends at 0 or its last value and GetGDBInfo may return null.
                while (reader.Read())
                {
                    try
                    {
                        sr = (int)reader["SpatialReference"]; //第一项的空间参考，作为本文件的的空间参考
                        if (sr != 0) break; //如果空间参考为某个值，则直接跳出循环
                    }
                    catch
                    {
                        break;
                    }
                }

                _info = GetGDBInfo(conn, sr);
            }
        }

        /// <summary>
        /// 获取gdb文件基本信息
        /// </summary>
        /// <param name="conn">文件连接</param>
        /// <param name="sr">空间参考编码</param>
        private IInfo GetGDBInfo(OleDbConnection conn, int sr)
        {
            // Codes of zero or below skip the lookup and give null.
            if (sr > 0)
            {
                // The code is matched against AuthWKID, and the srtext of the first matching row
                // is taken as ESRI WKT.
                var sqlInfo = "select srtext from GDB_SpatialRefs WHERE [AuthWKID]=" + sr.ToString();
                var obj = OleDbHelper.ExecuteScalar(conn, CommandType.Text, sqlInfo);
                if (obj != null)
                {
                    var sqlEsri = obj.ToString();
                    try
                    {
                        // Common.DealWKT rewrites the text before parsing; a null from it ends the
                        // lookup with null.
                        sqlEsri = Common.DealWKT(sqlEsri);
                        if (sqlEsri == null) return null;
                        // The parsed coordinate system is cast with as, so a result that is not
                        // IInfo also yields null.
                        return ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(sqlEsri) as ProjNet.CoordinateSystems.IInfo;
                    }
                    catch (Exception exp)
                    {
                        _logs.AddLog("解析ESRI WKT:[" + sqlEsri + "]时出错，请检查ESRI SRText是否正确", exp, LogLevel.Error);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 读取数据表架构
        /// </summary>
        /// <param name="dataReader">Oledb数据读取器对象</param>
        /// <param name="primaryField">主键字段，如果设置为空字符串，则不设置</param>
        /// <param name="shapeField">图形字段</param>
        /// <param name="dicFields">字段名称</param>
        /// <returns>返回DbaseFieldDescriptor列表对象</returns>
        private List<DbaseFieldDescriptor> ReadSchema(OleDbDataReader dataReader, string primaryField,
            string shapeField, Dictionary<string, Type> dicFields)
        {
            var fieldCol = new List<DbaseFieldDescriptor>();
            // Only visible columns are considered, and the order of the result follows the column
            // order of the query.
            for (var i = 0; i < dataReader.VisibleFieldCount; i++)
            {
                var name = dataReader.GetName(i);
                // The shape column named in the catalogue becomes neither a field nor a dicFields
                // entry.
                if (name.Equals(shapeField, StringComparison.OrdinalIgnoreCase))
                    continue; //如果包含图形字段，则跳过

                var type = dataReader.GetFieldType(i);
                // Dictionary.Add throws on a repeated column name, which ends the whole method and
                // is logged by the caller.
                dicFields.Add(name, type);

                // A binary "Shape" column is kept in dicFields for TableHasShapeField but is not
                // turned into an attribute field.
                if (name.Equals("Shape", StringComparison.OrdinalIgnoreCase) && type.Equals(typeof(byte[])))
                    continue;

                try
                {
                    var field = DbaseFieldDescriptor.GetDbaseField(name, type);
                    if (field != null)
                    {
                        // The primary key is matched without regard to case, and an empty or
                        // whitespace name marks no field.
                        if (!string.IsNullOrWhiteSpace(primaryField) &&
                            name.Equals(primaryField, StringComparison.OrdinalIgnoreCase))
                            field.IsPrimaryKey = true;

                        fieldCol.Add(field);
                    }
                }
                catch (Exception exp)
                {
                    _logs.AddLog("创建字段：" + name + "，类型为：" + type + "出错，检查要素类是否存在此字段", exp, LogLevel.Error);
                }
            }

            return fieldCol;
        }

        /// <summary>
        /// 数据表中是否包含二进制构成的shape字段
        /// </summary>
        /// <param name="dicFields">字段名称和类型字典</param>
        /// <param name="geomType">几何类型</param>
        /// <returns>是否包含</returns>
        private bool TableHasShapeField(Dictionary<string, Type> dicFields, OgcGeometryType? geomType)
        {
            var isShapeType = false;
            // Only a Polygon type with a "Shape" column of byte[] counts; the key lookup is
            // case-sensitive, unlike the checks in ReadSchema.
            if (geomType.HasValue && geomType.Value == OgcGeometryType.Polygon)
            {
                if (dicFields.ContainsKey("Shape") && dicFields["Shape"].Equals(typeof(byte[])))
                {
                    isShapeType = true;
                }
            }

            return isShapeType;
        }

        /// <summary>
        /// 将GDB的几何图形类型转换为OCG几何类型
        /// </summary>
        /// <param name="geomType">GDB的几何类型</param>
        /// <returns>OCG几何类型</returns>
        private OgcGeometryType? GDBGeomTypToOgcGeometryType(int geomType)
        {
            // Codes 1, 3 and 4 map to Point, LineString and Polygon, and any other code gives
            // null.
            switch (geomType)
            {
                case 1:
                    return OgcGeometryType.Point;
                case 3:
                    return OgcGeometryType.LineString;
                case 4:
                    return OgcGeometryType.Polygon;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 将表名转义为SQL语句中可用的标识符
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>转义后的表名</returns>
        private static string QuoteTableName(string tableName)
        {
            // Closing brackets are doubled inside the brackets, e.g. "a]b" becomes "[a]]b]".
            return "[" + tableName.Replace("]", "]]") + "]";
        }
    }
}
