/*
 * Writes a collection of feature layers, plus any plain data tables, into a new Access database
 * file. The file starts as a copy of an embedded binary resource. Write resolves the target path
 * and creates the file. It then points OleDbHelper at the file, opens one connection and
 * transforms the coordinates. For each layer it creates a table, adds a geometry-column row,
 * optionally adds a spatial reference row and fills the table's rows. Those rows are saved in one
 * batch update, and if that fails each feature is inserted on its own. The forbiddenWord set is
 * shared by the name sanitising in Common.DealSpecialChar and replaceForBidden, so created column
 * names and the names used to fill them agree.
 */
using VeldaVia.Coord;
using NetTopologySuite.Features;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;

namespace VeldaVia.IO
{
    /// <summary>
    /// Writer that produces the database file; progress and per-layer problems are reported through
    /// the Progress event and the inherited _logs instead of stopping the whole write.
    /// </summary>
    public class GDBWriter : MultiLayerWriter
    {
        /// <summary>
        /// Characters that replaceForBidden turns into '_' in column names, e.g. "land-use code"
        /// becomes "land_use_code"; the same array is handed to Common.DealSpecialChar.
        /// </summary>
        private char[] forbiddenWord = new char[] { '.', '!', '`', '[', ']', '"', ' ', ':', '-', '\\', '/', '*', '!', '#', '&' };

        /// <summary>
        /// 进度消息
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 将要素集合写入mdb文件
        /// </summary>
        /// <param name="filePath">mdb文件路径</param>
        /// <param name="featureLayerCollection">要素集合图层</param>
        /// <param name="coordTrans">坐标转换</param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);
            // When the path is an existing folder, the file is named after the collection inside
            // it, e.g. folder "out" and collection "roads" give "out\roads.mdb"; otherwise the
            // path is used as the file name.
            if (Directory.Exists(filePath))
                filePath = Path.Combine(filePath, featureLayerCollection.Name + ".mdb");
            featureLayerCollection.SavePath = filePath;
            Common.DealSpecialChar(featureLayerCollection, forbiddenWord);
            // FileMode.Create replaces any existing file at the path, and the file must exist
            // before the connection string is set and opened.
            createMDB(filePath);

            // The connection string must be set here because createTableConfig and
            // createSpatialReferences open their own connections from OleDbHelper.ConnString
            // rather than using c.
            OleDbHelper.SetConnString(filePath);

            float curProgress = 0.0f;
            float total = 0;
            // Total feature count across all layers, the denominator of the progress fraction;
            // curProgress counts features of every layer, so the fraction keeps rising across
            // layers.
            total = this.GetTotalCount(featureLayerCollection);

            using (OleDbConnection c = new OleDbConnection(OleDbHelper.ConnString))
            {
                try
                {
                    c.Open();
                }
                catch (Exception e)
                {
                    // Without an open connection nothing can be written, so the failure is
                    // rethrown with the connection string in the message instead of being logged.
                    throw new Exception("打开mdb文件失败" + OleDbHelper.ConnString + "，请确保您当前系统已安装MDB数据驱动", e);
                }

                // The transformed collection replaces the input and is the one written and
                // returned.
                featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

                foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
                {
                    // An unnamed layer borrows the file name only when it is the sole layer, e.g.
                    // "roads.mdb" gives table "roads"; with several layers it is skipped so table
                    // names cannot clash.
                    if (featureLayer.LayerName == null)
                    {
                        if (featureLayerCollection.FeatureLayers.Count == 1)
                            featureLayer.LayerName = Path.GetFileNameWithoutExtension(filePath);
                        else
                        {
                            _logs.AddLog("未设置图层名，跳过此图层写出", LogLevel.Error);
                            continue;
                        }
                    }
                    // GeometryType must be set because createTableConfig reads GeometryType.Value.
                    if (featureLayer.GeometryType == null)
                    {
                        _logs.AddLog("未设置图层" + featureLayer.LayerName + "的几何类型，跳过此图层写出", LogLevel.Error);
                        continue;
                    }
                    DataTable dt = null;
                    try
                    {
                        // A failed table creation skips the layer, while a failed geometry-column
                        // row is only logged and the features are still written.
                        dt = creatTable(c, featureLayer);

                        try
                        {
                            createTableConfig(featureLayer);
                        }
                        catch (Exception e)
                        {
                            _logs.AddLog("创建表信息失败", e, LogLevel.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        _logs.AddLog(featureLayer.LayerName, null, "创建表失败：" + featureLayer.LayerName, e, LogLevel.Error);
                        continue;
                    }

                    // The spatial reference row is inserted once per layer that got a table, so
                    // three written layers add three rows with the same WKT.
                    if (coordTrans != null && coordTrans.ToCoordinateSystem != null && coordTrans.ToCoordinateSystem.Info != null)
                    {
                        try
                        {
                            createSpatialReferences(coordTrans.ToCoordinateSystem.Info.WKT);
                        }
                        catch (Exception e)
                        {
                            _logs.AddLog("创建空间参考失败", e, LogLevel.Error);
                        }
                    }

                    bool isSuccess = false;


                    if (dt != null)
                    {
                        foreach (IFeature feature in featureLayer.Features)
                        {
                            // Progress advances only in the batch path; the fallback loop below
                            // raises no progress events.
                            curProgress++;
                            if (Progress != null) Progress(filePath, new ProgressEventArgs(curProgress / total, 0, 0));
                            addRow(dt, featureLayer, feature);
                        }
                    }

                    // A false result sends every feature of the layer through addRowByConnection;
                    // a failing feature is logged with its ID and the loop goes on to the next
                    // one.
                    isSuccess = OleDbHelper.UpdateData(c, dt, featureLayer.LayerName);
                    //批量插入失败则采用手动插入
                    if (!isSuccess)
                    {
                        foreach (IFeature feature in featureLayer.Features)
                        {
                            try
                            {
                                addRowByConnection(c, featureLayer, feature);
                            }
                            catch (Exception e)
                            {
                                string id = GetFeatureID(feature);
                                _logs.AddLog(featureLayer.LayerName, id, "添加要素失败", e, LogLevel.Error);
                            }
                        }
                    }
                    // The layer's save path is its table name inside the file, set even if some
                    // fallback inserts failed.
                    featureLayer.SavePath = featureLayer.LayerName;
                }

                foreach (DataTable dataTable in featureLayerCollection.DataTables)
                {
                    // Each source column is read by its own name and copied into the created
                    // column of the sanitized name.
                    DataTable newDT = createDataTable(c, dataTable);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        DataRow newRow = newDT.NewRow();
                        foreach (DataColumn dataColumn in dataTable.Columns)
                        {
                            newRow[replaceForBidden(dataColumn.ColumnName)] = dataRow[dataColumn.ColumnName];
                        }
                        newDT.Rows.Add(newRow);
                    }
                    newDT.TableName = dataTable.TableName;
                    // The result is not checked here, so a failed update of a plain table gets no
                    // per-row fallback.
                    OleDbHelper.UpdateData(c, newDT, dataTable.TableName);
                }
                // The connection is closed and the OLE DB pool released so the pooled connection
                // can let go of the file once Write returns.
                c.Close();
                c.Dispose();
                OleDbConnection.ReleaseObjectPool();
                System.GC.Collect();
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// 创建mdb文件
        /// </summary>
        /// <param name="filePath">mdb文件路径</param>
        private void createMDB(string filePath)
        {
            // Any failure writing the resource bytes is rethrown, which stops Write before any
            // connection is opened.
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    fs.Write(Localization.ResourceStrings.GetBinaryResource(), 0, Localization.ResourceStrings.GetBinaryResource().Length);
                    fs.Close();
                    fs.Dispose();
                    System.GC.Collect();
                }
            }
            catch (Exception e)
            {
                throw new Exception("创建mdb文件失败", e);
            }
        }

        /// <summary>
        /// 添加行
        /// </summary>
        /// <param name="c">数据库连接</param>
        /// <param name="featureLayer">图层</param>
        /// <param name="feature">要素</param>
        private void addRowByConnection(OleDbConnection c, FeatureLayer featureLayer, IFeature feature)
        {
            // Builds one parameterized INSERT for a feature. Attributes Name, Area and OID on
            // layer "roads" give "INSERT INTO [roads]([Name], [Area], [Shape]) VALUES(@Name,
            // @Area, @Shape)". OID is left out because the table declares it a counter, and Shape
            // is filled from the geometry.
            NetTopologySuite.IO.GDBWriter writer = new NetTopologySuite.IO.GDBWriter();
            StringBuilder columnSB = new StringBuilder();
            StringBuilder valueSB = new StringBuilder();
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            foreach (var name in feature.Attributes.GetNames())
            {
                if (name.Equals("Shape", StringComparison.OrdinalIgnoreCase) || name.Equals("OID", StringComparison.OrdinalIgnoreCase))
                    continue;

                object v = feature.Attributes[name];
                var field = featureLayer.Fields.FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                // Attributes without a matching layer field have no column in the table, so, as in
                // addRow, they are left out; each column then gets its placeholder and parameter.
                if (field != null)
                {
                    columnSB.Append("[" + replaceForBidden(name) + "], ");
                    valueSB.Append("@" + replaceForBidden(name) + ", ");
                    // getDatabaseType throws NotSupportedException for unlisted types; that
                    // reaches the caller's catch, which logs the feature and moves on.
                    OleDbType type = getDatabaseType(field.Type);

                    OleDbParameter para = new OleDbParameter("@" + replaceForBidden(name), type);

                    para.Value = getFitValue(v, field.Type);
                    parameters.Add(para);
                }
            }
            // Shape is always appended last without a separator, which closes the trailing ", "
            // left by each attribute column.
            columnSB.Append("[Shape]");
            valueSB.Append("@Shape");
            // Parameters are added in the same order as the placeholders, with the geometry bytes
            // from writer.Write last.
            parameters.Add(new OleDbParameter("@Shape", writer.Write(feature.Geometry)));

            string sql = string.Format("INSERT INTO [{0}]({1}) VALUES({2})", featureLayer.LayerName, columnSB.ToString(), valueSB.ToString());

            try
            {
                OleDbHelper.ExecuteNonQuery(c, CommandType.Text, sql, parameters.ToArray());
            }
            catch (Exception e)
            {
                // The SQL text is put in the message so the logged error shows the exact statement
                // that failed.
                throw new Exception("通过优化语句添加记录失败：" + sql, e);
            }
        }

        /// <summary>
        /// 替换成安全值
        /// </summary>
        /// <param name="input">输入值</param>
        /// <returns></returns>
        private string replaceForBidden(string input)
        {
            // Each forbidden character is replaced one by one, e.g. "a.b c" becomes "a_b_c"; a
            // null input throws when Contains is called.
            foreach (char a in forbiddenWord)
            {
                if (input.Contains(a))
                    input = input.Replace(a, '_');
            }
            return input;
        }

        /// <summary>
        /// 为数据表添加行
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <param name="featureLayer">图层</param>
        /// <param name="feature">要素</param>
        private void addRow(DataTable dt, FeatureLayer featureLayer, IFeature feature)
        {
            // Fills a row of the schema table from creatTable, whose columns were named with the
            // same replaceForBidden, so the sanitized attribute name finds its column.
            DataRow dataRow = dt.NewRow();
            NetTopologySuite.IO.GDBWriter writer = new NetTopologySuite.IO.GDBWriter();
            foreach (var name in feature.Attributes.GetNames())
            {
                if (name.Equals("Shape", StringComparison.OrdinalIgnoreCase) || name.Equals("OID", StringComparison.OrdinalIgnoreCase))
                    continue;

                object v = feature.Attributes[name];
                var field = featureLayer.Fields.FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                // Attributes without a matching layer field are dropped, so a feature may carry
                // extra attributes without breaking the row.
                if (field != null)
                    dataRow[replaceForBidden(name)] = getFitValue(v, field.Type);
            }
            // Shape always exists in the table, because creatTable declares it for every layer.
            dataRow["Shape"] = writer.Write(feature.Geometry);
            dt.Rows.Add(dataRow);
        }

        /// <summary>
        /// 获取适合的值
        /// </summary>
        /// <param name="v">值</param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        private object getFitValue(object v, Type type)
        {
            // Chooses what to store for a value under the field's declared type; null and any
            // mismatched value become DBNull instead of raising a conversion error.
            if (v == null)
                return DBNull.Value;
            else if (type == typeof(double))
            {
                // A double field takes double, float or decimal values unchanged, e.g. 2.5f is
                // kept, while an int 5 becomes DBNull.
                if (v.GetType() == typeof(double) || v.GetType() == typeof(float) || v.GetType() == typeof(decimal))
                    return v;
                else
                    return DBNull.Value;
            }
            else if ((type == typeof(int) || type == typeof(short) || type == typeof(float) || type == typeof(decimal)) && v.GetType() == typeof(double))
                return v;
            else if (type == v.GetType())
                return v;
            else
                return DBNull.Value;
        }
        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="c">数据库连接</param>
        /// <param name="featureLayer">图层</param>
        /// <returns></returns>
        private DataTable creatTable(OleDbConnection c, FeatureLayer featureLayer)
        {
            // Turns the layer's fields into a CREATE TABLE. Name (string) and Area (double) give
            // "create table [roads] ([OID] counter PRIMARY KEY,[Shape] LongBinary ,[Name]
            // TEXT,[Area] DOUBLE)".
            string sql = string.Empty;

            foreach (var field in featureLayer.Fields)
            {
                // OID and Shape are skipped here because the statement declares both columns
                // itself.
                if (field.Name.Equals("Shape", StringComparison.OrdinalIgnoreCase) || field.Name.Equals("OID", StringComparison.OrdinalIgnoreCase))
                    continue;
                sql += "[" + replaceForBidden(field.Name) + "] " + getDatabaseDataType(field.Type, field.Length) + ",";
            }
            // The leading comma is added only when there are fields, so a layer without attribute
            // fields gets just OID and Shape.
            if (!string.IsNullOrWhiteSpace(sql))
                sql = "," + sql.Remove(sql.Length - 1);
            sql = string.Format("create table [{0}] ([OID] counter PRIMARY KEY,[Shape] LongBinary {1})", featureLayer.LayerName, sql);
            OleDbHelper.ExecuteNonQuery(c, CommandType.Text, sql);
            // The table was just created, so this query returns no rows but gives a DataTable
            // carrying its column schema, which addRow and UpdateData fill.
            return OleDbHelper.FillDataTable(c, string.Format("select top 1 * from [{0}]", featureLayer.LayerName));
        }
        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="c">数据库连接</param>
        /// <param name="dataTable">数据表</param>
        /// <returns></returns>
        private DataTable createDataTable(OleDbConnection c, DataTable dataTable)
        {
            // Each source column becomes a definition such as "[Code] INTEGER NOT NULL
            // IDENTITY(1,1)", keeping nullability and the seed and step of auto-increment columns.
            string sql = string.Empty;
            foreach (DataColumn column in dataTable.Columns)
            {
                sql += "[" + replaceForBidden(column.ColumnName) + "] " + getDatabaseDataType(column.DataType, column.MaxLength);
                if (!column.AllowDBNull)
                    sql += " NOT NULL";
                if (column.AutoIncrement)
                    sql += string.Format(" IDENTITY({0},{1})", column.AutoIncrementSeed, column.AutoIncrementStep);
                sql += ",";
            }
            // The key columns, one or several, go into a single PRIMARY KEY clause after the columns.
            if (dataTable.PrimaryKey.Length > 0)
                sql += "CONSTRAINT [PrimaryKey] PRIMARY KEY (" + string.Join(", ", dataTable.PrimaryKey.Select(k => "[" + replaceForBidden(k.ColumnName) + "]")) + "),";
            // Removes the comma left after the last column or key clause.
            if (!string.IsNullOrWhiteSpace(sql))
                sql = sql.Remove(sql.Length - 1);
            sql = string.Format("create table [{0}] ({1})", dataTable.TableName, sql);
            OleDbHelper.ExecuteNonQuery(c, CommandType.Text, sql);
            // Returns the empty new table as a DataTable whose columns carry the sanitized names
            // the copy loop in Write writes into.
            return OleDbHelper.FillDataTable(c, string.Format("select top 1 * from [{0}]", dataTable.TableName));
        }

        /// <summary>
        /// 创建空间字段表信息
        /// </summary>
        /// <param name="featureLayer">图层</param>
        private void createTableConfig(FeatureLayer featureLayer)
        {
            // Adds the row in GDB_GeometryColumns that describes the new layer table. The layer
            // name fills both the feature dataset and the feature class name placeholders.
            string sql = "INSERT INTO GDB_GeometryColumns ([FeatureDataset], [FormatVersion], [FeatureClassName], [IsVersioned], [IsAttachmentsEnabled], [FeatureType], [GeometryType], [XMin],[YMin], [XMax], [YMax], [XOrigin], [YOrigin], [XYScale], [ZOrigin], [ZScale], [MOrigin]," +
                         "[MScale], [XYTolerance], [ZTolerance], [MTolerance], [GlobalRecordCount], [LastUpdated])" +
                         "VALUES (@FeatureClassName,@FormatVersion,@FeatureClassName,@IsVersioned,@IsAttachmentsEnabled,@FeatureType,@GeometryType,@XMin,@YMin,@XMax,@YMax,NULL,NULL,@XYScale,@ZOrigin,NULL,@MOrigin,NULL,NULL,NULL,NULL,NULL,NULL)";

            List<OleDbParameter> parameters = new List<OleDbParameter>();
            // OleDb binds parameters by position, so they are added in the order of the
            // placeholders, the layer name twice. The columns left NULL, such as the origins other
            // than Z and M, the tolerances, the record count and the update time, get no value.
            parameters.Add(new OleDbParameter("@FeatureClassName", featureLayer.LayerName));
            parameters.Add(new OleDbParameter("@FormatVersion", "100.0.0"));
            parameters.Add(new OleDbParameter("@FeatureClassName", featureLayer.LayerName));
            OleDbParameter parameter = new OleDbParameter("@IsVersioned", OleDbType.Integer);
            parameter.Value = 0;
            parameters.Add(parameter);
            parameter = new OleDbParameter("@IsAttachmentsEnabled", OleDbType.Integer);
            parameter.Value = 0;
            parameters.Add(parameter);
            parameters.Add(new OleDbParameter("@FeatureType",3));
            // GeometryType.Value is safe to read here only because Write skips layers whose
            // GeometryType is null before calling this.
            parameters.Add(new OleDbParameter("@GeometryType", getGeometryType(featureLayer.GeometryType.Value)));
            // With an extent the bounds come from it; without one, a minimum above the maximum (1
            // > -1) is stored instead of real bounds.
            if (featureLayer.Extent != null) 
            {
                parameters.Add(new OleDbParameter("@XMin", featureLayer.Extent.MinX));
                parameters.Add(new OleDbParameter("@YMin", featureLayer.Extent.MinY));
                parameters.Add(new OleDbParameter("@XMax", featureLayer.Extent.MaxX));
                parameters.Add(new OleDbParameter("@YMax", featureLayer.Extent.MaxY));
            }
            else
            {//手动填充了空值
                parameters.Add(new OleDbParameter("@XMin", 1));
                parameters.Add(new OleDbParameter("@YMin", 1));
                parameters.Add(new OleDbParameter("@XMax", -1));
                parameters.Add(new OleDbParameter("@YMax", -1));
            }
              
            parameters.Add(new OleDbParameter("@XYScale", 1000));
            parameter = new OleDbParameter("@ZOrigin", OleDbType.Integer);
            parameter.Value = 0;
            parameters.Add(parameter);
            parameter = new OleDbParameter("@MOrigin", OleDbType.Integer);
            parameter.Value = 0;
            parameters.Add(parameter);

            // Runs through the connection string, not the open connection c, so it depends on
            // SetConnString having been called in Write.
            OleDbHelper.ExecuteNonQuery(OleDbHelper.ConnString, CommandType.Text, sql, parameters.ToArray());
        }

        /// <summary>
        /// 创建空间参考
        /// </summary>
        /// <param name="wkt">空间参考字符串</param>
        private void createSpatialReferences(string wkt)
        {
            // Only the WKT text is filled in; SRID, authority, false origin, units and tolerance
            // are left NULL.
            string sql = "INSERT INTO [GDB_SpatialRefs] ([SRID], [AuthName], [AuthSRID], [SRText], [FalseX], [FalseY], [XYUnits],[XYTolerance]) VALUES (NULL, NULL, NULL, @SRText, NULL, NULL, NULL, NULL)";
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            // The WKT comes from the target coordinate system, so this is reached only when a
            // transformation to a known system was requested.
            parameters.Add(new OleDbParameter("@SRText", wkt));
            OleDbHelper.ExecuteNonQuery(OleDbHelper.ConnString, CommandType.Text, sql, parameters.ToArray());
        }

        /// <summary>
        /// 获取数据库类型
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        private OleDbType getDatabaseType(Type type)
        {
            // Maps a .NET field type to the parameter type used in the fallback INSERT, matching
            // on the full type name; anything not listed throws NotSupportedException.
            switch (type.ToString())
            {
                case "System.Boolean":
                    return OleDbType.Boolean;
                case "System.Byte":
                    return OleDbType.UnsignedTinyInt;
                case "System.Char":
                    return OleDbType.Char;
                case "System.DateTime":
                    return OleDbType.Date;
                case "System.Decimal":
                    return OleDbType.Decimal;
                case "System.Double":
                    return OleDbType.Double;
                case "System.Int16":
                    return OleDbType.SmallInt;
                case "System.Int32":
                    return OleDbType.Integer;
                case "System.Int64":
                    return OleDbType.BigInt;
                case "System.SByte":
                    return OleDbType.TinyInt;
                case "System.Single":
                    return OleDbType.Single;
                case "System.String":
                    return OleDbType.VarWChar;
                case "System.UInt16":
                    return OleDbType.UnsignedSmallInt;
                case "System.UInt32":
                    return OleDbType.UnsignedInt;
                case "System.UInt64":
                    return OleDbType.UnsignedBigInt;
                default:
                    throw new NotSupportedException("不支持的数据类型");
            }
        }
        /// <summary>
        /// 获取数据库字段类型
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        private string getDatabaseDataType(Type type, int length)
        {
            // Maps a .NET type to the column type text in CREATE TABLE. Only Char uses the length,
            // e.g. length 10 gives "CHAR(10)"; strings become TEXT with no length. The unsigned
            // types map to the same names as the signed types of the same size.
            switch (type.ToString())
            {
                case "System.Boolean":
                    return "YESNO";
                case "System.Byte":
                    return "BYTE";
                case "System.Char":
                    return "CHAR(" + length.ToString() + ")";
                case "System.DateTime":
                    return "datetime";
                case "System.Decimal":
                    return "DECIMAL";
                case "System.Double":
                    return "DOUBLE";
                case "System.Int16":
                    return "SHORT";
                case "System.Int32":
                    return "INTEGER";
                case "System.Int64":
                    return "Long";
                case "System.SByte":
                    return "BYTE";
                case "System.Single":
                    return "FLOAT";
                case "System.String":
                    return "TEXT";
                case "System.UInt16":
                    return "SHORT";
                case "System.UInt32":
                    return "INTEGER";
                case "System.UInt64":
                    return "Long";
                default:
                    throw new NotSupportedException("不支持的数据类型");
            }
        }

        /// <summary>
        /// 根据类型获取类型编码
        /// </summary>
        /// <param name="type">几何类型</param>
        /// <returns></returns>
        private int getGeometryType(NetTopologySuite.Geometries.OgcGeometryType type)
        {
            // Gives the geometry type code stored in GDB_GeometryColumns. A single geometry and
            // its multi form share a code, e.g. Polygon and MultiPolygon both give 4; any other
            // type gives -1.
            switch (type)
            {
                case NetTopologySuite.Geometries.OgcGeometryType.Point:
                case NetTopologySuite.Geometries.OgcGeometryType.MultiPoint:
                    return 1;
                case NetTopologySuite.Geometries.OgcGeometryType.LineString:
                case NetTopologySuite.Geometries.OgcGeometryType.MultiLineString:
                    return 3;
                case NetTopologySuite.Geometries.OgcGeometryType.Polygon:
                case NetTopologySuite.Geometries.OgcGeometryType.MultiPolygon:
                    return 4;
                default:
                    return -1;
            }
        }
    }
}
