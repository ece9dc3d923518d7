/*
 * Writes each feature layer of a collection into its own MySQL table, one row per feature with an
 * integer id, a WKT geometry and the attribute values. Write drives everything: it reads the
 * existing table names once, reprojects the collection, then per layer picks a table name, builds
 * columns via GetColumns and GetSqlType, registers the table with the helper, and queues rows that
 * BatchInsert sends in groups of up to 100. A single float counter is shared across all layers,
 * and it supplies both the progress fraction and the row ids. Failures are logged to _logs and the
 * layer or feature is skipped instead of aborting the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VeldaVia.IO.DataBase;
using VeldaVia.Coord;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.IO;

namespace VeldaVia.IO
{
    /// <summary>
    /// 输出MySql数据
    /// </summary>
    public class MySqlWriter : WriterBase
    {
        /// <summary>
        /// Raised once per feature, including features later skipped, with the layer name and the
        /// fraction of all features processed so far.
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// Optional map from layer name to target table name; a mapped layer bypasses the clash
        /// check against existing tables and is written to the mapped name as given.
        /// </summary>
        public Dictionary<string, string> TableToTableNameDic { get; set; }

        public override FeatureLayerCollection Write(string connStr, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            // The helper and the table list are taken once, so tables created by this call are not
            // in the list used for later clash checks.
            IDataClassHelper dataBaseClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySql, connStr, "");
            List<string> tables = dataBaseClassHelper.GetTableNames();
            float count = 0;
            float total = 0;
            // The total is counted before reprojection and spans every layer; count/total is float
            // division, so 50 of 200 features reports 0.25.
            total = this.GetTotalCount(featureLayerCollection);
            featureLayerCollection = this.TransCoord(featureLayerCollection, coordTrans);
            foreach (var featurelayer in featureLayerCollection.FeatureLayers)
            {
                // Changes the layer object itself, so the returned collection carries the
                // underscore names too.
                featurelayer.LayerName = featurelayer.LayerName.Replace('-', '_');
                if (featurelayer.GeometryType == null)
                {
                    _logs.AddLog("图层：" + featurelayer.LayerName + "没有任何几何要素，无法写入数据库！", LogLevel.Error);
                    continue;
                }
                var tableName = featurelayer.LayerName;
                //转换表名
                if (TableToTableNameDic != null && TableToTableNameDic.ContainsKey(tableName))
                {
                    tableName = TableToTableNameDic[tableName];
                }
                else
                {
                    List<string> lowerTableNames = new List<string>();
                    tables.ForEach(m => lowerTableNames.Add(m.ToLower()));
                    if (lowerTableNames.Contains(tableName.ToLower()))
                    {
                        // A case-insensitive clash with an existing table appends a 14-digit local
                        // timestamp, so "Roads" becomes "Roads_" plus yyyyMMddHHmmss.
                        tableName = tableName + "_" + (DateTime.Now.ToString("yyyyMMddHHmmss"));
                    }
                }
                // Called outside the try, so a field type that GetSqlType does not support throws
                // NotSupportedException out of Write.
                var columns = GetColumns(featurelayer.Fields);
                try
                {
                    // If any of these steps throws, for example a duplicate key because the same
                    // table name comes up twice, the whole layer is logged and skipped.
                    dataBaseClassHelper.UpdateSystemTable(tableName, columns);
                    dataBaseClassHelper.DataBaseKyFieldTableDic.Add(tableName, "id");
                    var dicTableToTableNameFields = columns.ToDictionary(m => m.ColumnName, n => n.TypeName);
                    dataBaseClassHelper.DicTableToTableNameFields.Add(tableName, dicTableToTableNameFields);
                }
                catch (Exception ex)
                {
                    _logs.AddLog(featurelayer.LayerName, null, "创建表" + featurelayer.LayerName, ex, LogLevel.Error);
                    continue;
                }
                var batchCount = 0;
                var dicList = new List<Dictionary<string, object>>();
                foreach (var feature in featurelayer.Features)
                {
                    // Both counters advance before the null-geometry check, so skipped features
                    // still use an id number and count toward the batch size.
                    count++;
                    batchCount++;
                    if (Progress != null)
                        this.Progress(featurelayer.LayerName, new ProgressEventArgs(count / total));
                    if (feature.Geometry == null)
                    {
                        continue;
                    }
                    // Negative SRIDs are reset to 0; the stored geometry is tagged with SRID 0 in
                    // any case.
                    if (feature.Geometry.SRID < 0)
                        feature.Geometry.SRID = 0;
                    try
                    {

                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        // Ids run on across layers: if the first layer has 10 features, the second
                        // layer's ids start at 11.
                        dic.Add("id", count);
                        // Sets Z and M to NaN on every coordinate, so AsText has no Z or M values
                        // to write.
                        for(int i = 0; i < feature.Geometry.Coordinates.Length; i++)
                        {
                            feature.Geometry.Coordinates[i].Z = double.NaN;
                            feature.Geometry.Coordinates[i].M = double.NaN;
                        }
                        string wkt = feature.Geometry.AsText();
                        MyGeometry geom = new MyGeometry()
                        {
                            WKT = wkt,
                            SRID = 0
                        };
                        dic.Add("geom", geom);
                        foreach (string name in feature.Attributes.GetNames())
                        {
                            // This matches GetColumns, which drops any field named geom or id, so
                            // the geometry and id values added above are not overwritten.
                            if (name.Equals("geom",StringComparison.OrdinalIgnoreCase)
                                || name.Equals("id", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            var value = feature.Attributes[name];
                            var field = featurelayer.Fields.FirstOrDefault(m=>m.Name == name);
                            // A null value, or a string value in a numeric dBase field (N, F or
                            // I), is stored as DBNull.
                            if(value == null || ((field.DbaseType =='N'||field.DbaseType == 'F'|| field.DbaseType == 'I') && value is string))
                            {
                                value = DBNull.Value;
                            }
                            dic.Add(name, value);
                        }
                        dicList.Add(dic);
                        // batchCount also counts skipped and failed features, so a flushed batch
                        // can hold fewer than 100 rows.
                        if (batchCount >= 100)
                        {
                            BatchInsert(dataBaseClassHelper, featurelayer, tableName, dicList);
                            dicList.Clear();
                            batchCount = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The row for a failing feature is never added to dicList, so it is not
                        // inserted.
                        string fid = GetFeatureID(feature);
                        _logs.AddLog(featurelayer.LayerName, fid, "创建要素错误", ex, LogLevel.Error);
                        continue;
                    }
                }
                // Flushes the rows left after the last full batch; this call also runs when the
                // list is empty.
                BatchInsert(dataBaseClassHelper, featurelayer, tableName, dicList);
            }
            return featureLayerCollection;
        }

        //批量插入
        private void BatchInsert(IDataClassHelper dataBaseClassHelper, FeatureLayer featureLayer, string tableName, List<Dictionary<string, object>> dicList)
        {
            try
            {
                dataBaseClassHelper.UpdateObjects(tableName, dicList.ToArray(), false);
            }
            catch
            {
                foreach (var dic in dicList)
                {
                    try
                    {
                        dataBaseClassHelper.UpdateObjects(tableName, new Dictionary<string, object>[] { dic }, false);
                    }
                    catch (Exception ex)
                    {
                        _logs.AddLog(featureLayer.LayerName, dic["id"].ToString(), "创建要素错误", ex, LogLevel.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the column list: an int primary key "id", a non-null "geom" column, then one
        /// nullable column per attribute field.
        /// </summary>
        private List<Column> GetColumns(NetTopologySuite.IO.DbaseFieldDescriptor[] fields)
        {
            List<Column> columns = new List<Column>();
            //主键
            var primKey = new Column()
            {
                ColumnName = "id",
                IsPrimaryKey = true,
                IsNull = false,
                TypeName = "int"
            };
            columns.Add(primKey);
            //geom
            var geom = new Column()
            {
                ColumnName = "geom",
                IsNull = false,
                TypeName = "Geometry"
            };
            columns.Add(geom);
            //属性字段
            foreach (var field in fields)
            {
                // Fields named geom or id in any case are dropped so they cannot clash with the
                // two fixed columns.
                if (field.Name.Equals("geom", StringComparison.OrdinalIgnoreCase)
                    || field.Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var column = new Column()
                {
                    ColumnName = field.Name,
                    TypeName = GetSqlType(field.Type),
                    IsNull = true,
                    Scale = (byte)field.DecimalCount
                };
                // Decimal and Double columns get precision 53 and the field's decimal count as
                // scale; String columns get precision 2000; other types keep only the scale set
                // above.
                switch (field.Type.ToString())
                {
                    case "System.Decimal":
                        column.Precision = 53;
                        column.Scale = (byte)field.DecimalCount;
                        break;
                    case "System.Double":
                        column.Precision = 53;
                        column.Scale = (byte)field.DecimalCount;
                        break;
                    case "System.String":
                        column.Precision = 2000;
                        break;
                }
                columns.Add(column);

            }
            return columns;
        }

        /// <summary>
        /// Maps a CLR type by its full name to a MySQL type name; any other type, such as
        /// System.Single, throws NotSupportedException.
        /// </summary>
        private string GetSqlType(Type dataType)
        {
            /*
             * Mysql数据类型
             * https://dev.mysql.com/doc/refman/8.0/en/data-types.html
             * *数字类型
                *TINYINT [完全符号，完全无符号][255]
                *SMALLINT [完全有符号，全无符号]
                *MEDIUMINT [完全符号，完全无符号]
                *INT 或 INTEGER [完全符号，完全无符号]
                *BIGINT [完全符号，完全无符号]
                *FLOAT  [如果指定 UNSIGNED 则为非负数] 不可指定长度[1.18E-38,3.403E38]
                *DOUBLE 或 DOUBLE PRECISION  [如果指定 UNSIGNED 则为非负数] 不可指定长度[2.225E-308,1.79E308]
                *DECIMAL 或 DEC
           *日期和时间类型
                *DATE [日期] yyyy-MM-dd 1000-01-01,9999-12-31 
                *DATETIME 日期和时间的组合[yyyy-MM-dd HH:mm:ss 1000-01-01 00:00:00 9999-12-31 23:59:59]
                *TIMESTAMP	时间戳[1970-01-01 00:00:01 UTC 到 2038-01-19 03:14:07 UTC 之间的秒数,精度8]
                *TIME [HH:mm:ss -838:59:59 838:59:59]
                *YEAR [yyyy 1901，2155]
             *字符串类型
                *CHAR	一个定长字符串 
                *VARCHAR	一个变长字符串
                *BINARY	一个二进制字符串
                *VARBINARY	一个变长二进制字符串
                *TINYBLOB	非常小的BLOB（二进制大对象）
                *BLOB	小型BLOB	
                *MEDIUMBLOB	它的列长度值占用三个字节
                *LONGBLOB	非常大的BLOB	 
             * 空间数据
                * GEOMETRY,POINT,LINESTRING,POLYGON,MULTIPOINT,MULTILINESTRING,MULTIPOLYGON,GEOMETRYCOLLECTION
             */
            switch (dataType.ToString())
            {
                case "System.Boolean":
                    return "Bool";
                case "System.Byte":
                    return "TinyInt";
                case "System.Char":
                    return "Char";
                case "System.DateTime":
                    return "DateTime";
                case "System.Decimal":
                    return "Decimal";
                case "System.Double":
                    return "Double";
                case "System.Int16":
                    return "SmallInt";
                case "System.Int32":
                    return "Int";
                case "System.Int64":
                    return "BigInt";
                case "System.String":
                    return "VarChar";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
