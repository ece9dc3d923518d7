/*
 * Loads MySQL tables as feature layers, taking geometry either from a geometry column fetched as
 * WKT through ST_AsText or from an X/Y column pair found by Common.IsGeometryLayer. Read makes two
 * passes: the first counts rows in every spatial table to get a total for progress, and the second
 * builds each layer's schema from its non-geometry columns and turns rows into features. Failures
 * at table, field or row level are written to _logs and reading carries on. The remaining methods
 * list tables and databases, report a geometry type and row count per table from its first row,
 * and test a connection.
 */
using NetTopologySuite.Geometries;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaVia.IO
{
    public class MySqlReader : DatabaseReader
    {
        public override event ProgressEventHandler Progress;


        /// <summary>
        /// A null layerNames means every table; requested names not found among the database's
        /// tables are skipped without a log entry. The collection name comes from ReadDatabaseName,
        /// which opens its own connection.
        /// </summary>
        public override FeatureLayerCollection Read(string connStr, List<string> layerNames = null)
        {
            FeatureLayerCollection fls = new FeatureLayerCollection(ReadDatabaseName(connStr));

            WKTReader reader = new WKTReader();

            IDataClassHelper sqlDataClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr, "");

            List<string> tableNames = sqlDataClassHelper.GetTableNames();

            if (layerNames == null)
                layerNames = tableNames;

            // step counts rows read across all tables and allStep is the total from the first
            // pass, so progress runs from 0 to 1; with tables of 300 and 700 rows, the 150th row
            // of the second gives 450 / 1000 = 0.45.
            float step = 0;
            float allStep = 0;

            // These out values are overwritten by each IsGeometryLayer call, and the second pass
            // sets them again for each table before they are used.
            string xColumn = null;
            string yColumn = null;
            foreach (string tableName in layerNames)
            {
                if (tableNames.Contains(tableName))
                {
                    List<Column> cs = sqlDataClassHelper.GetColumnsFromTable(tableName);
                    // Uses the same spatial test as the second pass, so the counted tables are the
                    // ones that get read.
                    if (cs.Any(m => m.TypeName == "geometry") || Common.IsGeometryLayer(cs, out xColumn, out yColumn))
                    {
                        QueryPageFilter queryFilter = QueryPageFilter.Create(tableName);
                        queryFilter.IsReturnCount = true;

                        QueryFilterResult qf = sqlDataClassHelper.GetQueryResult(queryFilter);

                        allStep += qf.TotalCount;
                    }
                }
            }

            foreach (string tableName in layerNames)
            {
                if (tableNames.Contains(tableName))
                {
                    _logs.AddLog("开始读取图层：" + tableName, LogLevel.Debug);
                    try
                    {
                        List<Column> cs = sqlDataClassHelper.GetColumnsFromTable(tableName);

                        Column geomColumn = null;
                        // With several geometry columns, one named "wkt" in any letter case is
                        // preferred; otherwise the first geometry column is used.
                        if (cs.Count(m => m.TypeName == "geometry") > 1)
                            geomColumn = cs.FirstOrDefault(m => m.TypeName == "geometry" && m.ColumnName.Equals("wkt", StringComparison.OrdinalIgnoreCase));
                        if (geomColumn == null)
                            geomColumn = cs.FirstOrDefault(m => m.TypeName == "geometry");

                        bool hasXY = Common.IsGeometryLayer(cs, out xColumn, out yColumn);

                        if (geomColumn != null || hasXY)
                        {
                            List<string> fieldDescripters = new List<string>();

                            FeatureLayer fl = new FeatureLayer(tableName);
                            foreach (Column column in cs)
                            {
                                // Each geometry column is replaced by the chosen column's WKT,
                                // aliased to its own name so the row dictionary key equals
                                // geomColumn.ColumnName.
                                if (column.TypeName == "geometry")
                                {
                                    fieldDescripters.Add(string.Format("ST_AsText({0}) AS {1}", geomColumn.ColumnName, geomColumn.ColumnName));
                                }
                                else
                                {
                                    try
                                    {
                                        // The column is added to the select list before its field
                                        // descriptor is built, so if building fails the column is
                                        // still fetched but is missing from fl.Fields and never
                                        // copied into attributes.
                                        fieldDescripters.Add("`" + column.ColumnName + "`");
                                        // The MySQL type name is mapped to a CLR type name by
                                        // Common.ChangeToCSharpType and then resolved with
                                        // Type.GetType.
                                        DbaseFieldDescriptor descripter = DbaseFieldDescriptor.GetDbaseField(column.ColumnName, Type.GetType(Common.ChangeToCSharpType(column.TypeName)));
                                        descripter.IsPrimaryKey = column.IsPrimaryKey;
                                        fl.AddField(descripter);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logs.AddLog("添加图层的属性到新建的数据集异常", ex, LogLevel.Info);
                                    }
                                }
                            }

                            QueryPageFilter queryFilter = QueryPageFilter.Create(tableName);
                            queryFilter.ReturnFieldNames = fieldDescripters.ToArray();

                            var recordDics = sqlDataClassHelper.GetQueryResultN(queryFilter);

                            foreach (var recordDic in recordDics)
                            {
                                step++;
                                // The sender is the table name, so listeners can show which layer
                                // is being read.
                                if (Progress != null) Progress(tableName, new ProgressEventArgs(step / allStep, 0, 0, null));

                                Geometry geo = null;

                                // If the geometry key is missing from the row, the X/Y pair is
                                // tried instead when the table has one.
                                if (geomColumn != null && recordDic.ContainsKey(geomColumn.ColumnName))
                                {
                                    try
                                    {
                                        // A null value or unparsable text throws, the exception is
                                        // swallowed, and geo stays null.
                                        geo = reader.Read(recordDic[geomColumn.ColumnName].ToString());
                                    }
                                    catch
                                    {

                                    }
                                }
                                else if (hasXY)
                                {
                                    // Any numeric value is converted to double; a null X or Y
                                    // leaves geo null and the record is dropped below.
                                    if (recordDic[xColumn] != null && !(recordDic[xColumn] is DBNull) && recordDic[yColumn] != null && !(recordDic[yColumn] is DBNull))
                                    {
                                        double x = Convert.ToDouble(recordDic[xColumn]);
                                        double y = Convert.ToDouble(recordDic[yColumn]);
                                        geo = new Point(x, y);
                                    }
                                }

                                // Rows without geometry are dropped but have already been counted
                                // in progress.
                                if (geo == null) continue;

                                AttributesTable table = new AttributesTable();
                                foreach (var f in fl.Fields)
                                {
                                    try
                                    {
                                        // A missing key or bad value is logged, and the feature is
                                        // still added without that attribute.
                                        table.AddAttribute(f.Name, recordDic[f.Name]);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logs.AddLog("添加图层属性到要素类型出现异常", ex, LogLevel.Info);
                                    }
                                }
                                try
                                {
                                    fl.AddFeature(new Feature(geo, table));
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("添加要素到图层出现异常", ex, LogLevel.Info);
                                }
                            }

                            // The layer is added even if every row was dropped, but not if an
                            // exception left this try block earlier.
                            fls.FeatureLayers.Add(fl);
                        }
                        else
                        {
                            _logs.AddLog(tableName + " 图层没有几何字段，无法读取成要素类数据", LogLevel.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failed table is logged and left out of the collection; later tables
                        // are still read.
                        _logs.AddLog("要素类" + tableName + "读取出现异常", ex, LogLevel.Info);
                    }
                    _logs.AddLog("读取图层结束：" + tableName, LogLevel.Debug);
                }

            }
            return fls;
        }

        public override List<string> ReadLayerNames(string connStr)
        {
            // Returns every table name, spatial or not.
            IDataClassHelper sqlDataClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr, "");

            List<string> tableNames = sqlDataClassHelper.GetTableNames();

            return tableNames;
        }

        /// <summary>
        /// 读取所有图层信息，并返回图层类型和记录数，图层如果无数据，则图层类型记录为：No
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="layerNames"></param>
        /// <returns></returns>
        public override Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            // Unlike Read, only geometry columns are checked, so X/Y tables report "No". The names
            // are not checked against existing tables, and a duplicate name makes Dictionary.Add
            // throw.
            Dictionary<string, KeyValuePair<string, int>> dic = new Dictionary<string, KeyValuePair<string, int>>();
            IDataClassHelper sqlDataClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr, "");

            WKTReader reader = new WKTReader();

            foreach (string tableName in layerNames)
            {
                QueryPageFilter queryFilter = QueryPageFilter.Create(tableName);
                queryFilter.IsReturnCount = true;
                QueryFilterResult qf = sqlDataClassHelper.GetQueryResult(queryFilter);
                int TotalCount = qf.TotalCount;

                //先获取所有属性列，并且获取第一条数据，然后确认用第几个geom字段表述图层贸类型
                List<Column> cs = sqlDataClassHelper.GetColumnsFromTable(tableName);

                // Takes the first geometry column, without Read's preference for one named "wkt".
                Column wktColumn = cs.FirstOrDefault(m => m.TypeName == "geometry");

                if (wktColumn != null)
                {
                    List<string> fieldDescripters = new List<string>();

                    foreach (Column column in cs)
                    {
                        if (column.TypeName == "geometry")
                        {
                            fieldDescripters.Add(string.Format("ST_AsText({0}) AS {1}", wktColumn.ColumnName, wktColumn.ColumnName));
                        }
                        else
                        {
                            // Back-quoted as in Read, so reserved words are accepted.
                            fieldDescripters.Add("`" + column.ColumnName + "`");
                        }
                    }

                    string wktType = "No";

                    queryFilter = QueryPageFilter.Create(tableName);
                    // Only the first row is requested; its geometry type name, such as "Point",
                    // becomes the layer type.
                    queryFilter.IsReturnFirst = true;
                    queryFilter.ReturnFieldNames = fieldDescripters.ToArray();

                    var recordDics = sqlDataClassHelper.GetQueryResultN(queryFilter);

                    // An empty table leaves "No" with a count of 0.
                    if (recordDics.Length == 1)
                    {
                        var recordDic = recordDics[0];

                        if (recordDic.ContainsKey(wktColumn.ColumnName))
                        {
                            // Invalid or null WKT in the first row keeps "No", as in Read.
                            Geometry geo = null;
                            try
                            {
                                geo = reader.Read(recordDic[wktColumn.ColumnName].ToString());
                            }
                            catch
                            {
                            }

                            if (geo != null)
                            {
                                wktType = geo.GeometryType;
                            }
                        }
                    }
                    // Stores the pair as geometry type name and total row count.
                    dic.Add(tableName, new KeyValuePair<string, int>(wktType, TotalCount));
                }
                else
                    dic.Add(tableName, new KeyValuePair<string, int>("No", TotalCount));
            }

            return dic;
        }

        public override List<string> ReadDatabaseNames(string connStr)
        {
            IDataClassHelper sqlDataClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr, "");

            return sqlDataClassHelper.GetDBNames();
        }

        public override string ReadDatabaseName(string connStr)
        {
            // Opens a connection only to read the database name it points at.
            var conn = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.MySql));
            string DbName = conn.Database;
            conn.Close();

            return DbName;
        }

        /// <summary>
        /// Reports failure through errMsg and the return value instead of throwing; errMsg is empty
        /// on success.
        /// </summary>
        public override bool TestConnection(string connStr, out string errMsg)
        {
            try
            {
                var conn = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.MySql));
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
