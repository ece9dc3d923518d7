/*
 * Reads SQL Server tables as feature layers through an IDataClassHelper from SqlHelperFactory.
 * Read makes two passes: the first counts the rows of every table that has a geometry column or
 * X/Y columns, to give a progress total. The second rebuilds each such table, with fields from its
 * non-geometry columns and features whose geometry is parsed from WKT text or built as a point
 * from X/Y. Failures for a field, a feature or a whole table are logged to _logs and the run
 * continues. The other methods list tables and databases, report a geometry type and row count per
 * table, and test a connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VeldaVia.IO.DataBase;
using GeoAPI.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace VeldaVia.IO
{
    /// <summary>
    /// 数据库读操作类
    /// </summary>
    public class SqlServerReader : DatabaseReader
    {
        /// <summary>
        /// 读进度
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 读数据库数据
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <param name="layerNames">图层名集合</param>
        /// <returns>图层数据集合</returns>
        public override FeatureLayerCollection Read(string connStr,List<string> layerNames =null)
        {
            // The collection is named after the connection's database, which ReadDatabaseName gets
            // by opening and closing its own connection.
            FeatureLayerCollection fc = new FeatureLayerCollection(ReadDatabaseName(connStr));

            IDataClassHelper sqlHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SqlServer, connStr);

            // When no names are given, every table is read.
            if (layerNames == null)
                layerNames = sqlHelper.GetTableNames();

            // allCount is the progress denominator and nowcount the running row count. With tables
            // of 100 and 300 rows, the 50th row of the second table gives 150 / 400 = 0.375.
            float nowcount = 0f, allCount = 0f;

            foreach (var layerName in layerNames)
            {
                List<Column> dbcolumns = sqlHelper.GetColumnsFromTable(layerName);
                if (dbcolumns.Any(m => m.TypeName == "geometry") || Common.IsGeometryLayer(dbcolumns,out _,out _))
                {
                    QueryPageFilter query = QueryPageFilter.Create(layerName);
                    query.IsReturnCount = true;
                    QueryFilterResult qfr = sqlHelper.GetQueryResult(query);
                    allCount += qfr.TotalCount;
                }
            }

            // One WKT reader is shared by all tables.
            WKTReader reader = new WKTReader();
            foreach (var layerName in layerNames)
            {
                _logs.AddLog("开始导入数据: " + layerName, LogLevel.Message);
                // Any exception while a table is read is caught at the end of this block, and the
                // loop moves on to the next table.
                try
                {
                    List<Column> dbcolumns = sqlHelper.GetColumnsFromTable(layerName);
                    Column dbcolumn = null;

                    //如果有多个几何字段则优先取Shape字段
                    if (dbcolumns.Count(m => m.TypeName == "geometry") > 1)
                        dbcolumn = dbcolumns.FirstOrDefault(m => m.TypeName == "geometry" && m.ColumnName.Equals("shape", StringComparison.OrdinalIgnoreCase));

                    if (dbcolumn == null)
                        dbcolumn = dbcolumns.FirstOrDefault(m => m.TypeName == "geometry");
                    

                    bool isGeometryLayer = Common.IsGeometryLayer(dbcolumns, out var xColumn, out var yColumn);

                    //存在几何字段,或者XY坐标
                    if (dbcolumn != null || isGeometryLayer)
                    {
                        FeatureLayer layer = new FeatureLayer(layerName);
                        //设置属性结构
                        foreach (var dbcolumn1 in dbcolumns)
                        {
                            // Geometry columns are not stored as attributes, because they become
                            // the feature geometry.
                            if (dbcolumn1.TypeName == "geometry")
                            {
                                continue;
                            }
                            try
                            {
                                DbaseFieldDescriptor dbasefield = DbaseFieldDescriptor.GetDbaseField(dbcolumn1.ColumnName,
                                    Type.GetType(Common.ChangeToCSharpType(dbcolumn1.TypeName)));

                                dbasefield.IsPrimaryKey = dbcolumn1.IsPrimaryKey;
                                layer.AddField(dbasefield);

                            }
                            catch (Exception e)
                            {
                                _logs.AddLog("添加属性失败: ", e, LogLevel.Warn);
                            }
                        }
                        //图层填充数据
                        var featDs = sqlHelper.GetQueryResultN(QueryPageFilter.Create(layerName));

                        foreach (var feat in featDs)
                        {
                            nowcount += 1;
                            Progress?.Invoke(layerName, new ProgressEventArgs(nowcount / allCount));


                            IGeometry geom = null;

                            // The X/Y branch is taken only when the table has no geometry column,
                            // or the row has no entry for it.
                            if (dbcolumn != null && feat.ContainsKey(dbcolumn.ColumnName))
                            {
                                try
                                {
                                    // The value is turned into text and parsed as WKT. A parse
                                    // failure is swallowed, leaving geom null, so the row is
                                    // dropped.
                                    geom = reader.Read(feat[dbcolumn.ColumnName].ToString());
                                }
                                catch
                                {
                                }
                            }
                            else if (isGeometryLayer)
                            {
                                // Any numeric value is converted to double; a null X or Y
                                // leaves geom null, so the row is dropped.
                                if (feat[xColumn] != null && !(feat[xColumn] is DBNull) && feat[yColumn] != null && !(feat[yColumn] is DBNull))
                                {
                                    double x = Convert.ToDouble(feat[xColumn]);
                                    double y = Convert.ToDouble(feat[yColumn]);
                                    geom = new Point(x, y);
                                }
                            }


                            // Rows without a geometry produce no feature.
                            if (geom == null)
                            {
                                continue;
                            }

                            IAttributesTable attributesTable = new AttributesTable();
                            // Values are looked up by field name. A lookup or add that throws is
                            // logged, and the feature is still added with the other attributes.
                            foreach (DbaseFieldDescriptor field in layer.Fields)
                            {
                                try
                                {
                                    attributesTable.AddAttribute(field.Name, feat[field.Name]);
                                }
                                catch (Exception e)
                                {
                                    _logs.AddLog("添加属性失败: ", e, LogLevel.Warn);
                                }
                            }

                            try
                            {
                                layer.AddFeature(new Feature(geom, attributesTable));
                            }
                            catch (Exception e)
                            {
                                _logs.AddLog("添加Feature失败: ", e, LogLevel.Warn);
                            }
                        }

                        // The layer is added even if no row produced a feature.
                        fc.FeatureLayers.Add(layer);

                        // The layers held in the layer's OtherGeometryTypeFeatureLayers are
                        // appended right after it.
                        fc.FeatureLayers.AddRange(layer.OtherGeometryTypeFeatureLayers);

                    }
                    else
                    {
                        _logs.AddLog(layerName + "不存在坐标信息，已跳过", LogLevel.Warn);
                    }
                }
                catch (Exception e)
                {
                    _logs.AddLog("导入图层: " + layerName + "失败，已跳过", e, LogLevel.Warn);
                }

                _logs.AddLog("导入图层成功: " + layerName, LogLevel.Message);
            }

            return fc;
        }
        /// <summary>
        /// 从数据库读图层名
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <returns>图层名集合</returns>
        public override List<string> ReadLayerNames(string connStr)
        {
            // All table names are returned, whether or not they hold coordinates.
            IDataClassHelper sqlHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SqlServer, connStr);

            List<string> tableNames = sqlHelper.GetTableNames();

            return tableNames;
        }
        /// <summary>
        /// 从数据库读图层信息
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <param name="layerNames">图层名集合</param>
        /// <returns>图层名为key,图层(几何类型,要素数)这种类型为value的字典,key是图层名,value包括几何类型和要素数量</returns>
        public override Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            // Each value pairs a geometry type label with the table's row count.
            Dictionary<string, KeyValuePair<string, int>> dict = new Dictionary<string, KeyValuePair<string, int>>();

            IDataClassHelper sqlHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SqlServer, connStr);
            ShapefileDataWriter shapefileDataWriter = new ShapefileDataWriter(Path.GetTempFileName(), new GeometryFactory(), Encoding.Default);

            WKTReader reader = new WKTReader();
            foreach (var layerName in layerNames)
            {
                // The row count is queried for every listed table, including those without a
                // geometry column.
                QueryPageFilter query = QueryPageFilter.Create(layerName);
                query.IsReturnCount = true;
                QueryFilterResult qfr = sqlHelper.GetQueryResult(query);
                int allCount = qfr.TotalCount;

                List<Column> dbcolumns = sqlHelper.GetColumnsFromTable(layerName);
                // Only the first geometry column is checked, with no preference for Shape as in
                // Read. Tables that have only X/Y columns therefore get the no-coordinate label.
                Column dbcolumn = dbcolumns.FirstOrDefault(m => m.TypeName == "geometry");

                if(dbcolumn !=null)
                {
                    // This label is kept when the table is empty or its first row has no parseable
                    // geometry.
                    string geometryType = "点线面";

                    query = QueryPageFilter.Create(layerName);
                    // Only the first row is fetched, and its geometry type stands for the whole
                    // table. For example, a first row holding "POINT (1 2)" gives "Point".
                    query.IsReturnFirst = true;
                    Dictionary<string, object>[] featDs = sqlHelper.GetQueryResultN(query);
                    if (featDs.Length == 1)
                    {
                        Dictionary<string, object> feat = featDs[0];
                        if (feat.ContainsKey(dbcolumn.ColumnName))
                        {
                            // As in Read, a parse failure here is caught and the default label is
                            // kept.
                            IGeometry geom = null;
                            try
                            {
                                geom = reader.Read(feat[dbcolumn.ColumnName].ToString());
                            }
                            catch
                            {
                            }
                            if (geom != null)
                            {
                                geometryType = geom.GeometryType;
                            }
                        }
                    }

                    // Dictionary.Add throws ArgumentException if a name appears twice in
                    // layerNames.
                    dict.Add(layerName, new KeyValuePair<string, int>(geometryType, allCount));
                }
                else
                    dict.Add(layerName, new KeyValuePair<string,int>("没有坐标列", allCount));
            }

            return dict;
        }
        /// <summary>
        /// 从数据库读数据库名
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <returns>数据库名集合</returns>
        public override List<string> ReadDatabaseNames(string connStr)
        {
            // Database names come from the helper built for the given connection string.
            IDataClassHelper sqlHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SqlServer, connStr);
            return sqlHelper.GetDBNames();
        }
        /// <summary>
        /// 从数据库读数据库名
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <returns>数据库名</returns>
        public override string ReadDatabaseName(string connStr)
        {
            // Any exception from opening the connection reaches the caller. The connection is used
            // only to read its Database property.
            var connection = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.SqlServer));

            string dbName = connection.Database;

            connection.Close();
           
            return dbName;
        }

        /// <summary>
        /// 测试连接是否有效
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <param name="errMsg">错误信息</param>
        /// <returns>bool</returns>
        public override bool TestConnection(string connStr,out string errMsg)
        {
            try
            {
                // Success only means a connection could be opened. Any exception becomes false,
                // with its message in errMsg, and errMsg is empty on success.
                var connection = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.SqlServer));

                connection.Close();

                errMsg = "";
                return true;
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                return false;
            }
        }
    }
}
