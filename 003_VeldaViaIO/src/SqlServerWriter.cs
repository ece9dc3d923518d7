/*
 * Writes each feature layer of a collection into its own SQL Server table. Write counts features
 * and transforms coordinates first. For each layer it then picks a table name and builds the
 * column list with GetColumns and GetSqlType. It registers the table and its columns on the data
 * helper, turns each feature into a row keyed by column name, and passes the layer's rows to
 * BatchInsert in one call. Table-registration failures and per-feature failures are logged as
 * warnings and skipped, and progress is reported per feature across all layers.
 */
using VeldaVia.IO.DataBase;
using Microsoft.SqlServer.Types;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using VeldaVia.Coord;
using System.Data.SqlTypes;

namespace VeldaVia.IO
{
    public class SqlServerWriter : WriterBase
    {
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 表名(表名含特特字符或者系统关键字)转表中文名
        /// </summary>
        public Dictionary<string, string> TableToTableNameDic { get; set; }

        #region 保存数据到SqlServer数据库
        /// <summary>
        /// Returns the collection produced by the coordinate transformation, with the '-' to '_'
        /// rename already applied to its layer names.
        /// </summary>
        public override FeatureLayerCollection Write(string connStr, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            IDataClassHelper dataHelper = SqlHelperFactory.GetSqlDataClassHelper( SqlProviderType.SqlServer, connStr ,"");
            // The existing table names are read once here, so tables created later in this loop
            // are not added to the list.
            List<string> tableNames = dataHelper.GetTableNames();

            //已处理的要素个数
            float count = 0;
            float mTotalCount = 0;

            mTotalCount = GetTotalCount(featureLayerCollection);

            //坐标转换
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            //遍历读出来的每个图层
            foreach (var featureLayer in featureLayerCollection.FeatureLayers)
            {
                //如果图层名有SqlServer数据库不认的符号，替换掉
                featureLayer.LayerName = featureLayer.LayerName.Replace('-', '_');

                // A layer with no geometry type is treated as empty and gets no table.
                if (featureLayer.GeometryType == null)
                {
                    _logs.AddLog("图层 " + featureLayer.LayerName + " 没有要素，已跳过", LogLevel.Warning);
                    continue;
                }

                string tableName = featureLayer.LayerName;
                // A mapped name is used as is. Only unmapped names are checked against existing
                // tables, case-insensitively: an existing "roads" turns layer "Roads" into
                // "Roads_" plus a 14-digit timestamp.
                if (TableToTableNameDic != null && TableToTableNameDic.ContainsKey(tableName))
                {
                    tableName = TableToTableNameDic[tableName];
                }
                else
                {
                    List<string> lowerTableNames = new List<string>();
                    tableNames.ForEach(m => lowerTableNames.Add(m.ToLower()));
                    if (lowerTableNames.Contains(tableName.ToLower())) tableName = tableName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                }

                // This call sits outside the try, so a field type that GetSqlType rejects throws
                // NotSupportedException out of Write instead of skipping just this layer.
                List<Column> columns = GetColumns(featureLayer.Fields);

                try
                {
                    // If a field shares a name with Kf or ZB, ToDictionary below throws on the
                    // duplicate key, which lands in the catch and skips the layer.
                    dataHelper.UpdateSystemTable(tableName, columns);
                    // 保存该表的元数据关键字段
                    if (!dataHelper.DataBaseKyFieldTableDic.ContainsKey(tableName)) dataHelper.DataBaseKyFieldTableDic.Add(tableName, "Ky");
                    // 保存该表的字段名与字段类型
                    Dictionary<string, string> dic = columns.ToDictionary(m => m.ColumnName, n => n.TypeName);
                    if (!dataHelper.DicTableToTableNameFields.ContainsKey(tableName)) dataHelper.DicTableToTableNameFields.Add(tableName, dic);
                }
                catch (Exception ex)
                {
                    _logs.AddLog(featureLayer.LayerName, null, "创建表出错，已跳过：" + featureLayer.LayerName, ex, LogLevel.Warning);
                    continue;
                }

                List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                foreach (var feature in featureLayer.Features)
                {
                    // count advances for every feature, including those skipped for a null
                    // geometry, and keeps running across layers. It drives both the progress
                    // fraction and the Kf key, so a second layer's keys continue after the first
                    // layer's features.
                    count++;
                    if (Progress != null) Progress(featureLayer.LayerName, new ProgressEventArgs(count / mTotalCount, 0, 0, null));

                    if (feature.Geometry == null)
                    {
                        continue;
                    }
                    // Negative SRIDs are clamped to 0 before being handed to SqlGeometry.
                    if (feature.Geometry.SRID < 0) feature.Geometry.SRID = 0;

                    try
                    {
                        Dictionary<string, object> row = new Dictionary<string, object>();
                        row.Add("Kf", count);
                        // The geometry reaches SQL Server as WKT text, parsed by
                        // SqlGeometry.STGeomFromText with the feature's SRID.
                        SqlGeometry sqlGeom = SqlGeometry.STGeomFromText(new SqlChars(new SqlString(feature.Geometry.AsText())), feature.Geometry.SRID);
                        row.Add("ZB", sqlGeom);
                        foreach (var name in feature.Attributes.GetNames())
                        {
                            // The ID attribute is left out, matching GetColumns, which creates no
                            // ID column. Null values become DBNull so the insert receives a
                            // database null.
                            if (!name.Equals("ID", StringComparison.OrdinalIgnoreCase))
                            {
                                var val = feature.Attributes[name];
                                if (val == null) val = DBNull.Value;
                                row.Add(name, val);
                            }
                        }
                        rows.Add(row);
                    }
                    catch (Exception ex)
                    {
                        string fid = GetFeatureID(feature);
                        _logs.AddLog(featureLayer.LayerName, fid, "保存要素时出错，已跳过该要素", ex, LogLevel.Warning);
                    }
                }
                // Runs once per layer with all collected rows, even when every feature was skipped
                // and the array is empty.
                dataHelper.BatchInsert(tableName, columns, rows.ToArray());
            }

            return featureLayerCollection;
        }

        #region 辅助方法：获取列集合
        /// <summary>
        /// 获取列集合
        /// </summary>
        /// <param name="fields">图层中的字段</param>
        /// <returns></returns>
        private List<Column> GetColumns(DbaseFieldDescriptor[] fields)
        {
            // Column order is fixed: the int primary key Kf, then the non-null geometry column ZB,
            // then each remaining field as a nullable column.
            List<Column> columns = new List<Column>();

            // 增加主键ID列
            Column kfcolumn = new Column()
            {
                ColumnName = "Kf",
                IsPrimaryKey = true,
                IsNull = false,
                TypeName = "int"
            };
            columns.Add(kfcolumn);

            // 增加图形列
            Column zbcolumn = new Column()
            {
                ColumnName = "ZB",
                IsNull = false,
                TypeName = "geometry"
            };
            columns.Add(zbcolumn);

            foreach (var field in fields)
            {
                
                // ID and Ky fields are dropped case-insensitively; Ky is the key field name that
                // Write registers for the table.
                if (!field.Name.Equals("ID", StringComparison.OrdinalIgnoreCase) && !field.Name.Equals("Ky", StringComparison.OrdinalIgnoreCase))
                {
                    Column column = new Column()
                    {
                        ColumnName = field.Name,
                        TypeName = GetSqlType(field.Type),
                        IsNull = true
                    };
                    // Plain nvarchar columns get a length of 2000.
                    if (column.TypeName == "nvarchar") column.Precision = 2000;
                    if (column.TypeName == "nvarchar(max)") column.Precision = -1;
                    columns.Add(column);
                }
            }
            return columns;
        }
        #endregion

        #region 辅助方法：类型转换

        /// <summary>
        /// Type转成Sql
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private string GetSqlType(Type dataType)
        {
            // Matches on the full CLR type name: typeof(double) gives "System.Double" and maps to
            // float. Any type not listed throws NotSupportedException.
            switch (dataType.ToString())
            {
                case "System.Decimal": return "decimal";
                case "System.Double": return "float";
                case "System.Single": return "real";
                case "System.Int16": return "smallint";
                case "System.Int32": return "int";
                case "System.Int64": return "bigint";
                case "System.Boolean": return "bit";
                case "System.DateTime": return "datetime";
                case "System.Guid": return "uniqueidentifier";
                case "System.Byte[]": return "image";
                case "System.Byte": return "tinyint";
                case "System.String": return "nvarchar";
                default: throw new NotSupportedException("类型" + dataType.ToString() + "不支持");
            }
        }

        #endregion

        #endregion
    }
}
