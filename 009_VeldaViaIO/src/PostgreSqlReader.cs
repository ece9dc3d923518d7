/*
 * Reads PostgreSQL tables into NetTopologySuite feature layers, and also lists database, schema
 * and table names, reports each table's geometry type and row count, and tests connections. Read
 * makes two passes over the requested tables: the first adds up row counts so the Progress event
 * can report a fraction, and the second selects every row, turning WKT or X/Y columns into
 * geometries and the other columns into attributes. The optional SchemaName is copied into each
 * database helper only when it is not blank. Per-table and per-row failures are logged and skipped
 * rather than stopping the read.
 */
using VeldaVia.IO.DataBase;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace VeldaVia.IO
{
    /// <summary>
    /// 表示读取 PostgreSql 数据库的对象。
    /// </summary>
    public class PostgreSqlReader : DatabaseReader
    {
        #region 事件定义

        /// <summary>
        /// 进度发生改变的事件。
        /// </summary>
        public override event ProgressEventHandler Progress;

        #endregion 事件定义

        /// <summary>
        /// 创建一个 PostgreSqlReader 对象。
        /// </summary>
        public PostgreSqlReader()
        { }

        /// <summary>
        /// 创建一个 PostgreSqlReader 对象。
        /// </summary>
        /// <param name="schemaName"></param>
        public PostgreSqlReader(string schemaName)
        {
            // A blank or null schema name here leaves each helper's own default schema in place,
            // because the helpers only take SchemaName when it is not whitespace.
            this.SchemaName = schemaName;
        }

        /// <summary>
        /// 当前需要读取数据表所在的模式名称。
        /// </summary>
        public string SchemaName { get; set; }

        /// <summary>
        /// 从数据库中读取要素数据。
        /// </summary>
        /// <param name="connStr">用于连接数据库的连接字符串。</param>
        /// <param name="layerNames">要读取的要素数据表的名称数组。</param>
        /// <returns></returns>
        public override FeatureLayerCollection Read(string connStr, List<string> layerNames = null)
        {
            // The collection is named after the database the connection string opens;
            // ReadDatabaseName opens and closes its own connection to learn it.
            FeatureLayerCollection layers = new FeatureLayerCollection(ReadDatabaseName(connStr));

            // One WKT parser is shared by all tables and rows of this call.
            WKTReader reader = new WKTReader();

            PostgreSqlDataClassHelper db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                db.SchemaName = this.SchemaName;
            // When no names are given, every table the helper lists is read; a requested name not
            // in this list is skipped in both passes without a log entry.
            var tableNames = db.GetTableNames();
            if (layerNames == null)
                layerNames = tableNames;

            // curCount and totalCount are floats so that curCount / totalCount gives a fraction
            // rather than an integer division.
            float curCount = 0;

            float totalCount = 0;
            //统计总数量
            foreach (string curLayerName in layerNames)
            {
                if (tableNames.Contains(curLayerName))
                {
                    var columns = db.GetColumnsFromTable(curLayerName);
                    // The counting pass uses the same spatial test as the reading pass below (a
                    // geometry column, or X/Y columns found by Common.IsGeometryLayer), so only
                    // rows of tables that will be read are counted.
                    if (columns.Any(m => m.TypeName == "geometry") || Common.IsGeometryLayer(columns, out string xColName, out string yColName))
                    {
                        QueryPageFilter qf = QueryPageFilter.Create(curLayerName);
                        qf.IsReturnCount = true;
                        QueryFilterResult result = db.GetQueryResult(qf);

                        // For example, spatial tables of 300 and 700 rows give a totalCount of
                        // 1000.
                        totalCount += result.TotalCount;
                    }
                }
            }

            foreach (string curLayerName in layerNames)
            {
                if (tableNames.Contains(curLayerName))
                {
                    // Each table has its own try block, so an exception in one table is logged and
                    // the remaining tables are still read.
                    _logs.AddLog("开始读取要素图层 " + curLayerName, LogLevel.Info);
                    try
                    {
                        //获取属性字段的名称，数据类型等参数
                        List<Column> columns = db.GetColumnsFromTable(curLayerName);
                        //获取表格的几何字段
                        Column geomCol = null;
                        // With several geometry columns, the one named "geom" in any case is
                        // preferred, otherwise the first is taken; for columns "shape" and "GEOM"
                        // the result is GEOM, and with only "shape" it is shape.
                        if (columns.Count(m => m.TypeName == "geometry") > 1)
                            geomCol = columns.FirstOrDefault(m => m.TypeName == "geometry" && m.ColumnName.Equals("geom", StringComparison.OrdinalIgnoreCase));
                        if (geomCol == null)
                            geomCol = columns.FirstOrDefault(m => m.TypeName == "geometry");
                        //获取表格的XY坐标字段
                        bool isXY = Common.IsGeometryLayer(columns, out var xCol, out var yCol);
                        // A table with both a geometry column and X/Y columns is read through the
                        // geometry column, since that branch is tested first for each row.
                        if (geomCol != null || isXY)
                        {
                            // readCols becomes the SELECT list; names are double-quoted so
                            // PostgreSQL keeps their case instead of folding them to lower case.
                            List<string> readCols = new List<string>();
                            FeatureLayer layer = new FeatureLayer(curLayerName);
                            //为 layer 添加属性字段
                            foreach (Column curCol in columns)
                            {
                                if (curCol.TypeName == "geometry")
                                {
                                    // Geometry comes back as WKT text, aliased to the chosen
                                    // geometry column's name so the record key matches
                                    // geomCol.ColumnName at the lookup below.
                                    readCols.Add(string.Format("St_AsText(\"{0}\") as \"{0}\"", geomCol.ColumnName));
                                    // Geometry columns are never added as attribute fields.
                                    continue;
                                }

                                try
                                {
                                    // The column is added to the SELECT list before its type is
                                    // mapped, so a column whose type cannot be mapped is still
                                    // queried but gets no attribute field.
                                    readCols.Add("\"" + curCol.ColumnName + "\"");

                                    // The PostgreSQL type name is mapped to a C# type name, then
                                    // resolved with Type.GetType; any failure in this step is
                                    // caught and logged at Debug level.
                                    DbaseFieldDescriptor field = DbaseFieldDescriptor.GetDbaseField(curCol.ColumnName, Type.GetType(Common.ChangeToCSharpType(curCol.TypeName)));
                                    field.IsPrimaryKey = curCol.IsPrimaryKey;
                                    layer.AddField(field);
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("当前列不被支持保存！", ex, LogLevel.Debug);
                                }
                            }

                            //读取出当前表的所有属性数据
                            var qf = QueryPageFilter.Create(curLayerName);
                            qf.ReturnFieldNames = readCols.ToArray();
                            // All rows of the table are fetched in one query, without paging.
                            Dictionary<string, object>[] records = db.GetQueryResultN(qf);

                            foreach (Dictionary<string, object> record in records)
                            {
                                // Progress counts every row fetched, including rows later dropped,
                                // so it reaches 1 after the last row; the 250th of 1000 rows
                                // reports 0.25.
                                curCount++;
                                if (Progress != null)
                                    Progress(curLayerName, new ProgressEventArgs(curCount / totalCount, 0, 0, null));

                                Geometry geo = null;
                                if (geomCol != null && record.ContainsKey(geomCol.ColumnName))
                                {
                                    try
                                    {
                                        // A NULL value, empty text or unparsable WKT throws here,
                                        // the exception is swallowed and geo stays null, so the
                                        // row is dropped.
                                        geo = reader.Read(record[geomCol.ColumnName].ToString());
                                    }
                                    catch
                                    { }
                                }
                                else if (isXY)
                                {
                                    // X/Y values of any numeric type are converted to double. A row
                                    // with a null coordinate is dropped.
                                    if (record[xCol] == null || record[xCol] is DBNull || record[yCol] == null || record[yCol] is DBNull)
                                        continue;
                                    var x = Convert.ToDouble(record[xCol]);
                                    var y = Convert.ToDouble(record[yCol]);

                                    geo = new Point(x, y);
                                }

                                // Rows with no geometry are skipped, so the layer can hold fewer
                                // features than the table has rows.
                                if (geo == null)
                                    continue;

                                IAttributesTable table = new AttributesTable();
                                // Only fields that were added to the layer become attributes; a
                                // missing key or a failed add is logged and that attribute is left
                                // out, but the feature is still kept.
                                foreach (var curFie in layer.Fields)
                                {
                                    try
                                    {
                                        table.AddAttribute(curFie.Name, record[curFie.Name]);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logs.AddLog("初始化属性值时发生异常。详细信息：" + curFie.Name, ex, LogLevel.Debug);
                                    }
                                }

                                try
                                {
                                    // If the feature cannot be added, the error is logged and only
                                    // that row is lost.
                                    layer.AddFeature(new Feature(geo, table));
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("初始化要素信息时发生异常。", ex, LogLevel.Debug);
                                }
                            }

                            // The layer is added even when no row produced a feature.
                            layers.FeatureLayers.Add(layer);
                        }
                        else
                        {
                            // Tables with neither a geometry column nor X/Y columns are left out
                            // of the result.
                            _logs.AddLog(curLayerName + "表中无可视化字段！", LogLevel.Debug);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logs.AddLog("读取 " + curLayerName + " 表中的要素信息时发生异常。", ex, LogLevel.Debug);
                    }
                    // The end message is logged whether or not the table was read without error.
                    _logs.AddLog("读取要素图层 " + curLayerName + " 结束", LogLevel.Info);
                }
            }
            return layers;
        }

        /// <summary>
        /// 读取当前数据库中要素数据表的名称。
        /// </summary>
        /// <param name="connStr">用于连接数据库的连接字符串。</param>
        /// <returns></returns>
        public override List<string> ReadLayerNames(string connStr)
        {
            //定义数据库连接对象
            PostgreSqlDataClassHelper db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                db.SchemaName = this.SchemaName;
            // The helper's table list is returned as is, with no geometry check here.
            List<string> tableNames = db.GetTableNames();
            return tableNames;
        }

        /// <summary>
        /// 读取当前数据库中要素数据表的信息。
        /// </summary>
        /// <param name="connStr">用于连接数据库的连接字符串。</param>
        /// <param name="layerNames">要读取的数据表名称。</param>
        /// <returns></returns>
        public override Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            // Each result entry maps a table name to a pair of geometry type text and row count;
            // layerNames is not checked against the table list, and a null list throws when the
            // loop starts.
            var dicInfo = new Dictionary<string, KeyValuePair<string, int>>();

            //定义数据库连接对象
            var db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                db.SchemaName = this.SchemaName;

            WKTReader reader = new WKTReader();

            foreach (var curLayerName in layerNames)
            {
                QueryPageFilter qf = QueryPageFilter.Create(curLayerName);
                qf.IsReturnCount = true;
                QueryFilterResult result = db.GetQueryResult(qf);
                // The row count is taken for every table, spatial or not.
                int totalCount = result.TotalCount;

                var columns = db.GetColumnsFromTable(curLayerName);
                // Only the first geometry column is used here, with no "geom" preference, and X/Y
                // columns are not considered, so a table located only by X/Y is reported as
                // non-spatial.
                var geomCol = columns.FirstOrDefault(m => m.TypeName == "geometry");
                if (geomCol != null)
                {
                    //获取当前图层的几何类型
                    //获取当前属性表中的所有数据类型和字段名，
                    List<string> readCols = new List<string>();
                    foreach (Column curCol in columns)
                    {
                        if (curCol.TypeName == "geometry")
                        {
                            readCols.Add(string.Format("St_AsText(\"{0}\") as \"{0}\"", geomCol.ColumnName));
                            continue;
                        }

                        readCols.Add("\"" + curCol.ColumnName + "\"");
                    }

                    string type = "";
                    //通过一条记录来判断是否是空间数据
                    qf = QueryPageFilter.Create(curLayerName);
                    // Only the first row is sampled. An empty table, or a first row with NULL or
                    // unparsable geometry, gives an empty type string.
                    qf.IsReturnFirst = true;
                    qf.ReturnFieldNames = readCols.ToArray();
                    Dictionary<string, object>[] records = db.GetQueryResultN(qf);

                    // The type is read only when the sample query returned exactly one row.
                    if (records.Length == 1)
                    {
                        Dictionary<string, object> record = records[0];
                        if (record.ContainsKey(geomCol.ColumnName))
                        {
                            try
                            {
                                var geo = reader.Read(record[geomCol.ColumnName].ToString());
                                if (geo != null)
                                {
                                    // GeometryType gives the NetTopologySuite type name of the
                                    // sampled row, such as "Point" or "Polygon".
                                    type = geo.GeometryType;
                                }
                            }
                            catch
                            { }
                        }
                    }
                    dicInfo.Add(curLayerName, new KeyValuePair<string, int>(type, totalCount));
                }
                else
                {
                    // Tables without a geometry column get a fixed label marking them as
                    // non-spatial records, together with their row count.
                    dicInfo.Add(curLayerName, new KeyValuePair<string, int>("记录(非空间数据)", totalCount));
                }
            }
            return dicInfo;
        }

        /// <summary>
        /// 读取当前数据库下的数据库名称。
        /// </summary>
        /// <param name="connStr">用于连接数据库的连接字符串。</param>
        /// <returns></returns>
        public override List<string> ReadDatabaseNames(string connStr)
        {
            // The general helper is used without a cast, and SchemaName is not applied, since
            // database names do not depend on a schema.
            var db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "");
            List<string> dbNames = db.GetDBNames();
            return dbNames;
        }

        public override string ReadDatabaseName(string connStr)
        {
            // A raw connection is opened only to read its Database property and is then closed; an
            // open failure is thrown to the caller, unlike in TestConnection.
            var db = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.PostgreSql));
            string dbName = db.Database;
            db.Close();
            return dbName;
        }
        /// <summary>
        /// Lists the schemas of the connected database; the SchemaName property plays no part here.
        /// </summary>
        public List<string> ReadSchemaNames(string connStr)
        {
            var postgreSqlDataClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "") as PostgreSqlDataClassHelper;
            return postgreSqlDataClassHelper.GetSchemaNames();
        }

        /// <summary>
        /// 检查当前对象表示的连接字符串是否可用。
        /// </summary>
        /// <param name="connStr">用于连接数据库的连接字符串。</param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public override bool TestConnection(string connStr, out string errMsg)
        {
            // The test passes only if a connection opens and closes; any exception becomes false
            // with its message in errMsg, and errMsg is empty on success.
            try
            {
                var db = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.PostgreSql));
                db.Close();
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
