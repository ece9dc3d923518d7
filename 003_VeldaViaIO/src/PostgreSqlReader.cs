/*
 * Reads tables of a PostgreSQL database into feature layers and answers catalogue questions about
 * that database. Each method gets a PostgreSqlDataClassHelper from the factory and, if SchemaName
 * is set, points it at that schema. Read makes two passes over the layer names. The first pass
 * sums row counts of the spatial tables so progress can be reported as a fraction. The second pass
 * selects each such table with its geometry as EWKT text, or builds points from X and Y columns,
 * and copies the mapped attribute columns into features. The other methods list tables, schemas
 * and databases, summarise layers or test a connection.
 */
using System.Collections.Generic;
using VeldaVia.IO.DataBase;
using System.IO;
using GeoAPI.CoordinateSystems;
using GeoAPI.Geometries;
using Newtonsoft.Json.Linq;
using Ogr = OSGeo.OGR.Ogr;
using Layer = OSGeo.OGR.Layer;
using System.Linq;
using System;
using Newtonsoft.Json;
using SharpKml.Base;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;

namespace VeldaVia.IO
{
    public class PostgreSqlReader : DatabaseReader
    {
        /// <summary>
        /// Raised once per row read in Read, with the layer name as sender and the fraction of all
        /// counted rows reached so far.
        /// </summary>
        public override event ProgressEventHandler Progress;

        public PostgreSqlReader()
        {

        }

        public PostgreSqlReader(string schemaName)
        {
            SchemaName = schemaName;
        }

        /// <summary>
        /// Backing field for SchemaName; when null or blank, the helpers keep their own default
        /// schema.
        /// </summary>
        string db;
        /// <summary>
        /// scheme name, dbo
        /// 数据库方案名称，dbo
        /// </summary>
        public string SchemaName
        {
            get { return db; }
            set { db = value; }
        }
        /// <summary>
        /// When layerNames is null, every table the helper reports is read. Tables with neither a
        /// geometry column nor X/Y columns are logged and skipped, and a layer whose processing
        /// throws is left out of the result.
        /// </summary>
        public override FeatureLayerCollection Read(string connStr, List<string> layerNames = null)
        {
            // The collection is named after the connection's database, which ReadDatabaseName gets
            // by opening a separate connection.
            FeatureLayerCollection featureLayerSet = new FeatureLayerCollection(ReadDatabaseName(connStr));

            // One WKT reader is shared by every row of every layer.
            NetTopologySuite.IO.WKTReader reader = new NetTopologySuite.IO.WKTReader();
            PostgreSqlDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSQL, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                helper.SchemaName = SchemaName;

            if (layerNames == null)
                layerNames = helper.GetTableNames();

            //Calculate the total number of records
            //计算记录总数
            float progressValue = 0;
            float totalCount = 0;
            foreach (var layerName in layerNames)
            {
                var columns = helper.GetColumnsFromTable(layerName);
                // Uses the same test as the second pass, so totalCount covers exactly the rows the
                // second pass will step through. For example, 30 rows in one layer and 70 in
                // another give 100.
                if (columns.Any(m => m.TypeName == "geometry") || Common.IsGeometryLayer(columns, out string xName, out string yName))
                {
                    var pageFilter = QueryPageFilter.Create(layerName);
                    pageFilter.IsReturnCount = true;
                    var queryResult = helper.GetQueryResult(pageFilter);
                    totalCount += queryResult.TotalCount;
                }
            }

            //Reading layers 
            //读取图层
            foreach (var layerName in layerNames)
            {
                //Read attributes
                //读取属性
                _logs.AddLog("正在处理图层：" + layerName, LogLevel.Info);
                try
                {
                    var columns = helper.GetColumnsFromTable(layerName);
                    Column geometryColumn = null;
                    // With several geometry columns, the one named geom (any case) is preferred,
                    // otherwise the first. For example, columns the_geom and geom give geom, and
                    // columns a and b give a.
                    if (columns.Count(g => g.TypeName == "geometry") > 1)
                        geometryColumn = columns.FirstOrDefault(g => g.TypeName == "geometry" && g.ColumnName.Equals("geom", StringComparison.OrdinalIgnoreCase));
                    if (geometryColumn == null)
                        geometryColumn = columns.FirstOrDefault(g => g.TypeName == "geometry");
                    //检查是否有X和Y坐标字段
                    var isGeometryLayer = Common.IsGeometryLayer(columns, out string xName, out string yName);

                    // Either source of geometry qualifies the table; otherwise the else branch
                    // logs a warning and the layer is not added.
                    if (geometryColumn != null || isGeometryLayer)
                    {
                        List<string> returnFileds = new List<string>();
                        FeatureLayer outFeatureLayer = new FeatureLayer(layerName);
                        foreach (var item in columns)
                        {
                            // Geometry columns are selected as ST_AsEWKT text of the chosen
                            // geometry column, aliased to that column's name, so the row key
                            // matches the lookup by geometryColumn.ColumnName below. They get no
                            // attribute field.
                            if (item.TypeName == "geometry")
                            {
                                //geometry to wkt
                                returnFileds.Add(string.Format("ST_AsEWKT(\"{0}\") as \"{0}\"", geometryColumn.ColumnName, geometryColumn.ColumnName));
                            }
                            else
                            {
                                try
                                {
                                    // The name is quoted so mixed-case or reserved column names
                                    // still resolve. Because it is added before the field is
                                    // built, a column whose field creation throws is still
                                    // selected but never copied into attributes.
                                    returnFileds.Add("\"" + item.ColumnName + "\"");
                                    var field = DbaseFieldDescriptor.GetDbaseField(item.ColumnName, Type.GetType(Common.ChangeToCSharpType(item.TypeName)));
                                    field.IsPrimaryKey = item.IsPrimaryKey;
                                    outFeatureLayer.AddField(field);
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("无法添加属性定义：" + ex.Message, ex, LogLevel.Warning);
                                }
                            }
                        }
                        var pageFilter = QueryPageFilter.Create(layerName);
                        pageFilter.ReturnFieldNames = returnFileds.ToArray();
                        // Each result row is a dictionary keyed by selected column name or alias.
                        var items = helper.GetQueryResultN(pageFilter);
                        foreach (var item in items)
                        {
                            // Incremented before the geometry check, so rows skipped for lacking
                            // geometry still advance progress. With 100 counted rows, the 45th row
                            // reports 0.45.
                            progressValue++;
                            Progress?.Invoke(layerName, new ProgressEventArgs(progressValue / totalCount));
                            IGeometry geometry = null;

                            if (geometryColumn != null && item.ContainsKey(geometryColumn.ColumnName))
                            {
                                //Parse features
                                //解析要素
                                try
                                {
                                    // A value that fails to parse leaves geometry null, and the
                                    // row is dropped below.
                                    geometry = reader.Read(item[geometryColumn.ColumnName].ToString());
                                }
                                catch
                                {

                                }
                            }
                            else if (isGeometryLayer)
                            {
                                // Point layers read coordinates from the X and Y fields found by
                                // IsGeometryLayer. Any numeric value is converted to double; a
                                // row with a null coordinate gets no geometry.
                                var oX = item[xName];
                                var oY = item[yName];
                                if (oX != null && oX != DBNull.Value && oY != null && oY != DBNull.Value)
                                {
                                    var vX = Convert.ToDouble(oX);
                                    var vY = Convert.ToDouble(oY);
                                    geometry = new Point(vX, vY);
                                }
                            }
                            // Rows without geometry are dropped entirely, attributes included.
                            if (geometry == null)
                            {
                                continue;
                            }
                            //Read attributes
                            //读取属性
                            var att = new AttributesTable();
                            // Only fields successfully added to the layer are copied. A missing
                            // key or a rejected value logs a warning for that value, and the
                            // feature is still added.
                            foreach (var f in outFeatureLayer.Fields)
                            {
                                try
                                {
                                    att.AddAttribute(f.Name, item[f.Name]);
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("无法添加属性值：" + ex.Message, ex, LogLevel.Warning);
                                }
                            }
                            //Add features
                            //添加要素
                            try
                            {
                                // Features that AddFeature rejects by throwing are logged and
                                // skipped, and the loop moves on to the next row.
                                outFeatureLayer.AddFeature(new Feature(geometry, att));
                            }
                            catch (Exception ex)
                            {
                                _logs.AddLog("无法添加要素：" + ex.Message, ex, LogLevel.Warning);
                            }
                        }
                        // The layer is added even when no row produced a feature. Its
                        // OtherGeometryTypeFeatureLayers are appended right after it.
                        featureLayerSet.FeatureLayers.Add(outFeatureLayer);
                        featureLayerSet.FeatureLayers.AddRange(outFeatureLayer.OtherGeometryTypeFeatureLayers);
                    }
                    else
                    {
                        _logs.AddLog(layerName + "不是几何图层，回跳过此图层处理", LogLevel.Warning);
                    }

                }
                catch (Exception ex)
                {
                    // Any failure in one layer is logged and the loop continues with the next
                    // layer, so one bad table does not stop the read.
                    _logs.AddLog("处理图层：" + layerName + "出现异常，将跳过此图层", ex, LogLevel.Warning);
                }
                // Logged for every layer, whether it was read, skipped or failed.
                _logs.AddLog("处理完成图层：" + layerName, LogLevel.Info);

            }

            return featureLayerSet;
        }


        /// <summary>
        /// read layer names
        /// 读取图层名称
        /// </summary>
        /// <param name="connStr">connect string 连接字符串</param>
        /// <returns>layer names 图层名称</returns>
        public override List<string> ReadLayerNames(string connStr)
        {
            // Names come from the helper after SchemaName is applied, so they match the tables
            // Read would open by default.
            PostgreSqlDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSQL, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                helper.SchemaName = SchemaName;

            List<string> layerNames = helper.GetTableNames(); ;
            return layerNames;
        }
        /// <summary>
        /// read layer infos
        /// 读取图层概述
        /// </summary>
        /// <param name="connStr">connect string 连接字符串</param>
        /// <param name="layerNames">layer names 图层名</param>
        /// <returns>key - layer name 图层名；value - geometry type and record count 图层几何类型和记录数</returns>
        public override Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            // Keyed by layer name; a name repeated in layerNames makes Add throw.
            Dictionary<string, KeyValuePair<string, int>> layerInfo = new Dictionary<string, KeyValuePair<string, int>>();
            PostgreSqlDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSQL, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                helper.SchemaName = SchemaName;
            NetTopologySuite.IO.WKTReader reader = new NetTopologySuite.IO.WKTReader();
            foreach (var layerName in layerNames)
            {
                var pageFilter = QueryPageFilter.Create(layerName);
                pageFilter.IsReturnCount = true;

                // The count is taken for every table, including those without geometry.
                var queryResult = helper.GetQueryResult(pageFilter);
                var totalCount = queryResult.TotalCount;

                var columns = helper.GetColumnsFromTable(layerName);
                // Unlike Read, this takes the first geometry column without preferring geom and
                // ignores X/Y columns. Tables with only coordinate columns are therefore reported
                // as having no geometry.
                var geometryColumn = columns.FirstOrDefault(m => m.TypeName == "geometry");

                if (geometryColumn != null)
                {
                    List<string> returnFileds = new List<string>();

                    foreach (var item in columns)
                    {
                        if (item.TypeName == "geometry")
                        {
                            returnFileds.Add(string.Format("ST_AsEWKT(\"{0}\") as \"{0}\"", geometryColumn.ColumnName, geometryColumn.ColumnName));
                        }
                        else
                            returnFileds.Add("\"" + item.ColumnName + "\"");
                    }

                    string geoType = "unknown";

                    pageFilter = QueryPageFilter.Create(layerName);
                    // Only the first row is fetched; its geometry alone decides the reported type.
                    pageFilter.IsReturnFirst = true;
                    pageFilter.ReturnFieldNames = returnFileds.ToArray();
                    var items = helper.GetQueryResultN(pageFilter);
                    // An empty table keeps the type "unknown" while still reporting its count of
                    // zero.
                    if (items.Length == 1)
                    {
                        var item = items[0];
                        if (item.ContainsKey(geometryColumn.ColumnName))
                        {
                            // As in Read, a parse error here is caught and "unknown" is kept.
                            IGeometry geometry = null;
                            try
                            {
                                geometry = reader.Read(item[geometryColumn.ColumnName].ToString());
                            }
                            catch
                            {
                            }
                            if (geometry != null)
                            {
                                // Gives the NetTopologySuite type name of that one row, such as
                                // Point or MultiPolygon. Mixed-type tables are not detected.
                                geoType = geometry.GeometryType;
                            }
                        }
                    }

                    layerInfo.Add(layerName, new KeyValuePair<string, int>(geoType, totalCount));
                }
                else
                    layerInfo.Add(layerName, new KeyValuePair<string, int>("无几何对象", totalCount));
            }
            return layerInfo;
        }

        /// <summary>
        /// read database names
        /// 读取数据库名称
        /// </summary>
        /// <param name="connStr">connect string 连接字符串</param>
        /// <returns>database name 数据库名称</returns>
        public override List<string> ReadDatabaseNames(string connStr)
        {
            // Uses the plain IDataClassHelper interface, and SchemaName is not applied here.
            IDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSQL, connStr, "");
            return helper.GetDBNames();
        }

        /// <summary>
        /// read database name
        /// 读取数据库名称
        /// </summary>
        /// <param name="connStr">connect string 连接字符串</param>
        /// <returns>database name 数据库名称</returns>
        public override string ReadDatabaseName(string connStr)
        {
            // Opens a connection only to read its Database property. An exception from opening
            // reaches the caller.
            var conn = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.PostgreSQL));
            var dbName = conn.Database;
            conn.Close();
            return dbName;
        }

        /// <summary>
        /// read scheme names
        /// 读取方案名
        /// </summary>
        /// <param name="connStr">connect string 连接字符串</param>
        /// <returns>scheme names 方案名</returns>
        public List<string> ReadSchemaNames(string connStr)
        {
            // SchemaName is not applied, since this lists the schemas to choose from.
            PostgreSqlDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSQL, connStr, "") as PostgreSqlDataClassHelper;
            return helper.GetSchemaNames();
        }
        /// <summary>
        /// test connection
        /// 测试连接
        /// </summary>
        /// <param name="connStr">connect string 连接字符串</param>
        /// <param name="errMsg">error message 错误信息</param>
        /// <returns>yes or no 是否</returns>
        public override bool TestConnection(string connStr, out string errMsg)
        {
            // Success only means a connection could be opened and closed. errMsg is empty on
            // success and holds the exception message otherwise.
            try
            {
                var conn = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.PostgreSQL));
                conn.Close();
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }
    }
}
