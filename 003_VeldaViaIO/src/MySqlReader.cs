/*
 * Loads MySQL tables as vector feature layers and reports per-table metadata, using a SQL helper
 * from SqlHelperFactory for the MySql provider. Read runs two passes. The first sums the row
 * counts of every table that has a geometry column or X/Y columns. The second loads each such
 * table: it picks the geometry column, asks the server for it as WKT text, parses it or builds
 * points from X/Y, and copies the other columns as attributes. The row total is the progress
 * denominator, so both passes must agree on which tables count. Failures are logged through _logs
 * and skipped per field, row or table.
 */
using GeoAPI.Geometries;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Data.Common;
using System.Linq;

using System.Collections.Generic;
namespace VeldaVia.IO
{
    public class MySqlReader : DatabaseReader
    {
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// Returns a collection named after the connection's database, and a null layerNames means
        /// every table. Tables without a usable geometry are logged and left out, so the result can
        /// hold fewer layers than names given.
        /// </summary>
        public override FeatureLayerCollection Read(string connStr, List<string> layerNames = null)
        {

            // Reading the database name opens a connection outside any try, so an unreachable
            // server throws out of Read before any table is read.
            FeatureLayerCollection fs = new FeatureLayerCollection(ReadDatabaseName(connStr));

            WKTReader reader = new WKTReader();
            var db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr);

            if (layerNames == null)
                layerNames = db.GetTableNames();
            // i counts rows read so far across all tables and c is the total row count, and float
            // keeps i / c a fraction. Example: tables of 30 and 70 rows give c = 100, and the 50th
            // row overall reports 0.5.
            float i = 0;
            float c = 0;
            //计算所有表数量
            foreach (var layerName in layerNames)
            {
                var columns1 = db.GetColumnsFromTable(layerName);
                string X, Y;
                // This is the same test the loading pass uses, so tables that will be skipped add
                // nothing to the denominator.
                if (columns1.Any(m => m.TypeName == "geometry") || Common.IsGeometryLayer(columns1, out X, out Y))
                {
                    QueryPageFilter filter = QueryPageFilter.Create(layerName);
                    filter.IsReturnCount = true;
                    var countR = db.GetQueryResult(filter);
                    c += countR.TotalCount;
                }
            }

            foreach (var layerName in layerNames)
            {
                _logs.AddLog("开始加载图层：" + layerName, LogLevel.Debug);
                try
                {
                    var columns = db.GetColumnsFromTable(layerName);

                    //针对MySQL数据库，确定用来表达几何的字段字段优先级，首先有类型为geometry的字段，如果有多个，字段名称为shape的优先
                    Column C = null;
                    // Example: with geometry columns geom and SHAPE, SHAPE is picked. With geom
                    // and loc and no shape column, the first one, geom, is picked. A single
                    // geometry column is used whatever its name.
                    if (columns.Count(m => m.TypeName == "geometry") > 1)
                        C = columns.FirstOrDefault(m => m.TypeName == "geometry" && m.ColumnName.Equals("shape", StringComparison.OrdinalIgnoreCase));
                    if (C == null)
                        C = columns.FirstOrDefault(m => m.TypeName == "geometry");
                    string X, Y;
                    var isXY = Common.IsGeometryLayer(columns, out X, out Y);

                    // A table qualifies with either a geometry column or X/Y columns, and when it
                    // has both, the geometry column wins for each row below.
                    if (C != null || isXY)
                    {
                        List<string> fieldNames = new List<string>();
                        FeatureLayer fl = new FeatureLayer(layerName);
                        //获取所有的列
                        foreach (var column in columns)
                        {
                            //geometry的类型不需要加载到矢量图层了，avassa返回的POINT (115.987715 39.975769)
                            if (column.TypeName == "geometry")
                            {
                                // ST_AsText returns the geometry as WKT, aliased back to the
                                // column name so the row lookup by C.ColumnName finds it. Geometry
                                // columns are never added as attribute fields.
                                fieldNames.Add(string.Format(@"ST_AsText({0}) as {0}", C.ColumnName, C.ColumnName));//加入geometry类型的要素
                            }
                            else
                            {
                                try
                                {
                                    // Backticks quote the name as a MySQL identifier, so names
                                    // with spaces or reserved words still select. The column is
                                    // selected even if its descriptor fails below, but then it is
                                    // not copied as an attribute.
                                    fieldNames.Add("`" + column.ColumnName + "`");

                                    // The SQL type name is mapped to a .NET type name and then to
                                    // a dBase field descriptor, and any failure here skips only
                                    // this field.
                                    var f = NetTopologySuite.IO.DbaseFieldDescriptor.GetDbaseField(column.ColumnName, Type.GetType(Common.ChangeToCSharpType(column.TypeName)));
                                    f.IsPrimaryKey = column.IsPrimaryKey;
                                    fl.AddField(f);
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("添加DBF字段出错，已跳过该问题字段", ex, LogLevel.Error);
                                }
                            }
                        }

                        #region 加载所有数据项

                        var filter = QueryPageFilter.Create(layerName);
                        filter.ReturnFieldNames = fieldNames.ToArray();
                        var dt = db.GetQueryResultN(filter);

                        foreach (var dr in dt)
                        {
                            // The counter advances before the geometry check, so rows dropped for
                            // lack of geometry still move the progress fraction.
                            i++;
                            if (Progress != null)
                                Progress(layerName, new ProgressEventArgs(i / c, 0, 0, null));

                            IGeometry geometry = null;
                            // If a row lacks the geometry column, the X/Y branch is tried instead.
                            if (C != null && dr.ContainsKey(C.ColumnName)) //完善对geometry类型数据的解析
                            {
                                try
                                {
                                    // A WKT parse failure is swallowed, which leaves geometry null
                                    // so the row is dropped.
                                    geometry = reader.Read(dr[C.ColumnName].ToString());
                                }
                                catch
                                {
                                }
                            }
                            else if (isXY)
                            {
                                // X and Y may come back as any numeric type. A row whose X or Y
                                // is missing keeps a null geometry and is dropped below.
                                if (dr[X] != null && dr[X] != DBNull.Value && dr[Y] != null && dr[Y] != DBNull.Value)
                                {
                                    var x = Convert.ToDouble(dr[X]);
                                    var y = Convert.ToDouble(dr[Y]);
                                    geometry = new NetTopologySuite.Geometries.Point(x, y);
                                }
                            }

                            if (geometry == null) continue;

                            var attr = new AttributesTable();
                            // Only fields that got a descriptor are copied. A failing lookup is
                            // logged, and the feature is kept without that attribute.
                            foreach (var f in fl.Fields)
                            {
                                try
                                {
                                    attr.AddAttribute(f.Name, dr[f.Name]);
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("添加属性出错", ex, LogLevel.Error);
                                }
                            }

                            try
                            {
                                fl.AddFeature(new Feature(geometry, attr));
                            }
                            catch (Exception ex)
                            {
                                _logs.AddLog("添加要素出错", ex, LogLevel.Error);
                            }
                        }
                        fs.FeatureLayers.Add(fl);
                        // Features that fl holds in OtherGeometryTypeFeatureLayers are returned as
                        // separate layers after fl.
                        fs.FeatureLayers.AddRange(fl.OtherGeometryTypeFeatureLayers);
                    }
                    #endregion
                    else
                    {
                        _logs.AddLog(layerName + "表中未找到Geometry类型字段,已跳过", LogLevel.Error);
                    }
                }
                catch (Exception ex)
                {
                    // A failure anywhere in one table drops that whole table, and the completion
                    // log below is still written.
                    _logs.AddLog("加载表[" + layerName + "]出错，已跳过", ex, LogLevel.Error);
                }
                _logs.AddLog("已完成加载图层：" + layerName, LogLevel.Debug);
            }
            return fs;
        }

        public override List<string> ReadLayerNames(string connStr)
        {
            var db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr);
            var layerNames = db.GetTableNames();
            return layerNames;
        }

        /// <summary>
        /// Maps each name to a pair of geometry type name and row count, using only the first row
        /// to find the type. Unlike Read, it takes the first geometry column without preferring
        /// shape, and a name passed twice makes Dictionary.Add throw.
        /// </summary>
        public override Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            Dictionary<string, KeyValuePair<string, int>> dic = new Dictionary<string, KeyValuePair<string, int>>();
            var db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr);

            WKTReader reader = new WKTReader();

            foreach (var layerName in layerNames)
            {
                QueryPageFilter filter1 = QueryPageFilter.Create(layerName);
                filter1.IsReturnCount = true;
                var countR = db.GetQueryResult(filter1);
                var count = countR.TotalCount;

                var columns = db.GetColumnsFromTable(layerName);
                var C = columns.FirstOrDefault(m => m.TypeName == "geometry");

                if (C == null)
                {
                    // Tables without a geometry column still get an entry with their row count.
                    // X/Y tables land here too, since only geometry columns are checked.
                    dic.Add(layerName, new KeyValuePair<string, int>("没有几何列", count));
                    continue;
                }

                List<string> fieldNames = new List<string>();
                //获取所有的列
                foreach (var column in columns)
                {
                    //geometry的类型不需要加载到矢量图层了，avassa返回的POINT (115.987715 39.975769)
                    if (column.TypeName == "geometry")
                    {
                        fieldNames.Add(string.Format(@"ST_AsText({0}) as {0}", C.ColumnName, C.ColumnName));//加入geometry类型的要素
                    }
                    else
                        fieldNames.Add("`" + column.ColumnName + "`");
                }

                // The placeholder stays when the table is empty or the first row's WKT is missing
                // or unreadable.
                string geoType = "未解析";//默认未找到几何类型
                QueryPageFilter filter = QueryPageFilter.Create(layerName);
                filter.IsReturnFirst = true;
                filter.ReturnFieldNames = fieldNames.ToArray();
                var dt = db.GetQueryResultN(filter);

                if (dt.Length == 1) //如果有数据则解析图层类型
                {
                    var dr = dt[0];
                    if (dr.ContainsKey(C.ColumnName))
                    {
                        // As in Read, a parse failure here is caught and the default is kept.
                        IGeometry geo = null;
                        try
                        {
                            geo = reader.Read(dr[C.ColumnName].ToString());
                        }
                        catch
                        {
                        }
                        if (geo != null)
                        {
                            geoType = geo.GeometryType;
                        }
                    }
                }
                dic.Add(layerName, new KeyValuePair<string, int>(geoType, count));
            }
            return dic;
        }

        public override List<string> ReadDatabaseNames(string connStr)
        {
            var db = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr);
            return db.GetDBNames();
        }

        /// <summary>
        /// Opens a connection only to read its Database property, then closes it, and an open
        /// failure propagates to the caller.
        /// </summary>
        public override string ReadDatabaseName(string connStr)
        {
            var dbCon = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.MySql));
            var dbName = dbCon.Database;
            dbCon.Close();
            return dbName;
        }

        /// <summary>
        /// Returns true with an empty errMsg when a connection opens, otherwise false with the
        /// exception message, and no query is run.
        /// </summary>
        public override bool TestConnection(string connStr, out string errMsg)
        {
            try
            {
                var dbCon = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.MySql));
                dbCon.Close();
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
