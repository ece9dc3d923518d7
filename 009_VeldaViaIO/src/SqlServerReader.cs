/*
 * Loads SQL Server tables as feature layers. Read makes two passes over the requested tables. The
 * first pass adds up the row counts of every table that has a geometry column or X/Y columns, so
 * progress can be reported as a fraction. The second pass builds each layer's fields from its
 * non-geometry columns, then turns each row into a feature, with its geometry parsed from WKT text
 * or built as a point from X/Y values. The other methods open a helper or connection on each call
 * to list tables or databases, summarise layers or test a connection.
 */
using VeldaVia.Coord;
using VeldaVia.IO.DataBase;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using System.IO;
using System.Text;
using NetTopologySuite.IO;
using Point = NetTopologySuite.Geometries.Point;

namespace VeldaVia.IO
{
    public class SqlServerReader : DatabaseReader
    {
        /// <summary>
        /// Raised once per row read in Read, with the share of rows done so far (count / amount) as
        /// the progress value.
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// A null layerNames means every table in the database. Names that are not tables are
        /// skipped without a log entry.
        /// </summary>
        public override FeatureLayerCollection Read(string connStr, List<string> layerNames = null)
        {
            FeatureLayerCollection result = new FeatureLayerCollection(this.ReadDatabaseName(connStr));

            IDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SQL, connStr, "");
            var tableNames = helper.GetTableNames();
            if (layerNames == null) layerNames = tableNames;
            // Floats so that count / amount divides as floating point, not as integers.
            float count = 0;
            float amount = 0;
            ////循环表
            foreach (string layerName in layerNames)
            {
                if (tableNames.Contains(layerName))//当图层名存在时
                {
                    List<Column> columns = helper.GetColumnsFromTable(layerName);
                    // A table counts as a layer if it has a geometry column or if
                    // Common.IsGeometryLayer finds X and Y columns in it. The second pass uses the
                    // same test, so the total matches the rows it reads.
                    if (columns.Any(m => m.TypeName == "geometry")
                     || Common.IsGeometryLayer(columns, out var XColName, out var YColName))
                    {
                        var AFilter = QueryPageFilter.Create(layerName);//创建查询对象
                        AFilter.IsReturnCount = true;
                        QueryFilterResult AResult = helper.GetQueryResult(AFilter);//按条件查询元图层
                        amount += AResult.TotalCount;
                    }
                }
            }

            // One WKT reader is shared across all layers and rows.
            WKTReader reader = new WKTReader();
            foreach (string layerName in layerNames)
            {
                if (tableNames.Contains(layerName))//当图层名存在时
                {
                    _logs.AddLog("要素集:" + layerName, LogLevel.Info);
                    // An exception anywhere in this block ends only the current layer: it is
                    // logged and the loop moves on to the next name. The partly filled layer is
                    // not added to the result.
                    try
                    {
                        List<Column> columns = helper.GetColumnsFromTable(layerName);
                        Column geoCol = null;
                        // When there are several geometry columns, the one named GEOM (in any
                        // case) wins. For example, SHAPE and geom gives geom, while SHAPE and
                        // OUTLINE falls through to SHAPE, the first geometry column.
                        if (columns.Count(m => m.TypeName == "geometry") > 1)
                            geoCol = columns.FirstOrDefault(m => m.TypeName == "geometry" && m.ColumnName.Equals("GEOM", StringComparison.OrdinalIgnoreCase));
                        if (geoCol == null)
                            geoCol = columns.FirstOrDefault(m => m.TypeName == "geometry");

                        // Worked out even when a geometry column exists, because it is the
                        // fallback for rows that lack that column's key.
                        bool xyCol = Common.IsGeometryLayer(columns, out var XColName, out var YColName);

                        if (geoCol != null || xyCol)
                        {
                            //生成图层
                            FeatureLayer fl = new FeatureLayer(layerName);

                            //创建属性列，几何字段以外的列
                            foreach (Column cl in columns)
                            {
                                // Only geometry columns are left out, so X/Y columns also become
                                // ordinary attribute fields.
                                if (cl.TypeName == "geometry") continue;
                                try
                                {
                                    // The database type name is mapped to a C# type name and then
                                    // resolved to a Type. If that fails, the column is logged and
                                    // gets no field, so its values are never copied.
                                    DbaseFieldDescriptor field = DbaseFieldDescriptor.GetDbaseField(cl.ColumnName, Type.GetType(Common.ChangeToCSharpType(cl.TypeName)));
                                    field.IsPrimaryKey = cl.IsPrimaryKey;
                                    fl.AddField(field);
                                }
                                catch (Exception ex)
                                {
                                    _logs.AddLog("数据库类型-->Dbase类型 转化错误！", ex, LogLevel.Warning);
                                }
                            }

                            // No count flag is set here, so the query returns the rows themselves.
                            var POIFilter = QueryPageFilter.Create(layerName);//创建查询对象

                            var sqlQuery = helper.GetQueryResultN(POIFilter);
                            {
                                //循环读取
                                foreach (var row in sqlQuery)
                                {
                                    // Counted before the geometry check, so rows that are later
                                    // dropped still move the progress forward.
                                    count++;
                                    if (this.Progress != null)
                                        this.Progress(layerName, new ProgressEventArgs(count / amount, 0, 0, null));

                                    Geometry geo = null;

                                    // If a geometry column exists but this row has no key for it,
                                    // the else branch uses X/Y values when the table has them.
                                    if (geoCol != null && row.ContainsKey(geoCol.ColumnName))
                                    {
                                        try
                                        {
                                            // Text that is not valid WKT is swallowed here. geo
                                            // stays null and the row is dropped below.
                                            geo = reader.Read(row[geoCol.ColumnName].ToString());
                                        }
                                        catch
                                        {

                                        }
                                    }
                                    else if (xyCol)
                                    {
                                        // Any numeric value is converted to double. A null cell
                                        // leaves geo null, so the row is dropped.
                                        object xVal = row[XColName], yVal = row[YColName];
                                        if (xVal != null && yVal != null && !(xVal is DBNull) && !(yVal is DBNull))
                                        {
                                            double x = Convert.ToDouble(xVal), y = Convert.ToDouble(yVal);

                                            geo = new Point(x, y);
                                        }
                                    }
                                    // Rows with no usable geometry are skipped without a log
                                    // entry.
                                    if (geo == null)
                                    {
                                        continue; ;
                                    }

                                    AttributesTable attr = new AttributesTable();

                                    foreach (DbaseFieldDescriptor df in fl.Fields)
                                    {
                                        try
                                        {
                                            // A failed lookup or add is logged, and only that
                                            // attribute is left out. The feature is still created.
                                            attr.AddAttribute(df.Name, row[df.Name]);
                                        }
                                        catch (Exception ex)
                                        {
                                            _logs.AddLog("数据库转化为Attr错误！", ex, LogLevel.Warning);
                                        }
                                    }

                                    try
                                    {
                                        fl.AddFeature(new Feature(geo, attr));
                                    }
                                    catch (Exception ex)
                                    {
                                        _logs.AddLog("添加Feature错误！", ex, LogLevel.Warning);
                                    }
                                }
                            }
                            // Added even when no rows produced a feature, so empty layers can
                            // appear in the result.
                            result.FeatureLayers.Add(fl);
                        }
                        else
                        {
                            _logs.AddLog(layerName + " do not have geometry field!", LogLevel.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logs.AddLog("读取要素集失败:" + layerName + "，请确认点线面字段类型。", ex, LogLevel.Warning);
                    }
                    // Logged whether the layer succeeded, failed or had no geometry.
                    _logs.AddLog("图层读取完成:" + layerName, LogLevel.Info);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every table name, without checking for geometry.
        /// </summary>
        public override List<string> ReadLayerNames(string connStr)
        {
            IDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SQL, connStr, "");
            var tableNames = helper.GetTableNames();
            return tableNames;
        }

        /// <summary>
        /// Maps each layer name to a pair: the geometry type of its first row, and its total row
        /// count. Dictionary.Add throws on a duplicate name, and that exception is not caught here.
        /// </summary>
        public override Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            Dictionary<string, KeyValuePair<string, int>> infos = new Dictionary<string, KeyValuePair<string, int>>();

            IDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SQL, connStr, "");
            ShapefileDataWriter shapefileDataWriter = new ShapefileDataWriter(System.IO.Path.GetTempFileName(), new NetTopologySuite.Geometries.GeometryFactory(), Encoding.Default);
            WKTReader reader = new WKTReader();
            foreach (string layerName in layerNames)
            {
                QueryPageFilter AFilter = QueryPageFilter.Create(layerName);//创建查询对象
                AFilter.IsReturnCount = true;
                QueryFilterResult AResult = helper.GetQueryResult(AFilter);//按条件查询元图层
                // Counted for every name, whether or not the table has a geometry column.
                int count = AResult.TotalCount;


                System.Collections.Generic.List<Column> columns = helper.GetColumnsFromTable(layerName);
                // Unlike Read, this takes the first geometry column with no preference for GEOM,
                // and X/Y tables are not checked.
                Column geoCol = columns.FirstOrDefault(m => m.TypeName == "geometry");
                if (geoCol != null)
                {
                    string geoType = "";

                    var geoFilter = QueryPageFilter.Create(layerName);
                    // Asks for the first row only. Its geometry decides the type reported for the
                    // whole layer.
                    geoFilter.IsReturnFirst = true;
                    var geoValues = helper.GetQueryResultN(geoFilter);
                    // Anything other than exactly one returned row leaves geoType as an empty
                    // string.
                    if (geoValues.Length == 1)
                    {
                        var geoValue = geoValues[0];
                        if (geoValue.ContainsKey(geoCol.ColumnName))
                        {
                            Geometry geometry = null;
                            try
                            {
                                geometry = reader.Read(geoValue[geoCol.ColumnName].ToString());
                            }
                            catch
                            {
                            }
                            if (geometry != null)
                            {
                                // This is the NetTopologySuite type name, for example "Point" or
                                // "Polygon".
                                geoType = geometry.GeometryType;
                            }
                        }
                    }
                    infos.Add(layerName, new KeyValuePair<string, int>(geoType, count));
                }
                else
                    infos.Add(layerName, new KeyValuePair<string, int>("polygon", count));
            }

            return infos;
        }

        /// <summary>
        /// Lists the database names that the helper can see through this connection string.
        /// </summary>
        public override List<string> ReadDatabaseNames(string connStr)
        {
            IDataClassHelper helper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SQL, connStr, "");

            return helper.GetDBNames();
        }

        public override string ReadDatabaseName(string connStr)
        {
            // Opens a real connection just to read its Database property. Errors while opening are
            // not caught here.
            DbConnection conn = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.SQL));
            string name = conn.Database;
            conn.Close();
            return name;
        }

        /// <summary>
        /// Opens and closes a connection. On success errMsg is empty; on failure it holds the
        /// exception message and the method returns false instead of throwing.
        /// </summary>
        public override bool TestConnection(string connStr, out string errMsg)
        {
            try
            {
                DbConnection conn = DBClassHelper.OpenConnect(connStr, SqlHelperFactory.GetSqlPrividerTypeName(SqlProviderType.SQL));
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
