/*
 * Copies feature layers into PostgreSQL, creating one table per layer. Write transforms the
 * coordinates first. For each layer that has a geometry type, it picks a table name, creates the
 * table, and registers the new table in two dictionaries on the helper. It then turns each feature
 * into a row of column name to value, buffering about 100 rows at a time before passing them to
 * Insert. Insert sends a batch and, if the batch fails, falls back to inserting the rows one by
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VeldaVia.Coord;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Features;
using NetTopologySuite.IO;

namespace VeldaVia.IO
{
    public class PostgreSqlWriter:WriterBase
    {
        public PostgreSqlWriter() : base()
        {

        }

        /// <summary>
        /// The schema is applied to the helper only when it is not blank.
        /// </summary>
        public PostgreSqlWriter(string schemaName)
        {
            this.SchemaName = schemaName;
        }
        public string SchemaName { get; set; }

        /// <summary>
        /// Raised once per feature, carrying the overall fraction done.
        /// </summary>
        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Write(string connStr, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            // With as, the helper is null if the factory returns some other type.
            PostgreSqlDataClassHelper dataBaseHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "") as PostgreSqlDataClassHelper;

            if (!string.IsNullOrWhiteSpace(SchemaName)) dataBaseHelper.SchemaName = SchemaName;

            // Existing table names are read once, before any layer is written.
            List<string> tableNames = dataBaseHelper.GetTableNames();
            float current = 0;
            float total = 0;
            // The total is counted before the coordinate transform; for example, feature 250 of
            // 1000 reports 0.25.
            total = GetTotalCount(featureLayerCollection);
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
            foreach (var layerItem in featureLayerCollection.FeatureLayers)
            {
                // Hyphens become underscores, so "road-a" turns into "road_a".
                layerItem.LayerName = layerItem.LayerName.Replace('-', '_');
                if (!layerItem.GeometryType.HasValue)
                {
                    _logs.AddLog("若图层" + layerItem.LayerName + "中不包含空间对象，会导致图层跳过，不进行存储。", LogLevel.Error);
                    continue;
                }
			
                #region 获取表名
                List<string> lowerTableNames = new List<string>();
                tableNames.ForEach(m => lowerTableNames.Add(m.ToLower()));
                string tableName = layerItem.LayerName.ToLower();

                // Names are compared in lower case on both sides; on a clash, a date and time
                // suffix is appended to the new table's name.
                if (lowerTableNames.Contains(tableName))
                {
                    tableName += "_" + System.DateTime.Now.ToString("yyyyMMdd hh:mm:ss");
                }
                #endregion
			
                #region 建表
                var columns = this.GetColumns(layerItem.Fields);
                try
                {
                    // Dictionary.Add throws on a key that is already present, which lands in the
                    // catch and skips the layer.
                    dataBaseHelper.UpdateSystemTable(tableName, columns);
                    dataBaseHelper.DataBaseKyFieldTableDic.Add(tableName, "");
                    var dic = columns.ToDictionary(m => m.ColumnName, n => n.TypeName);
                    dataBaseHelper.DicTableToTableNameFields.Add(tableName, dic);
                }
                catch (Exception ex)
                {
                    _logs.AddLog(layerItem.LayerName, null, "新建表失败，图层：" + layerItem.LayerName, ex, LogLevel.Error);
                    continue;
                }
                #endregion
			
                // Counts the features seen since the last flush, including features skipped for
                // having no geometry.
                int pos = 0; //当前记录数
                List<Dictionary<string, object>> keyValueList = new List<Dictionary<string, object>>();
			
                #region 加载数据
                foreach (var feature in layerItem.Features)
                {
                    // Both counters advance before the null-geometry check, so skipped features
                    // still move the progress forward.
                    current++;
                    pos++;
                    if (Progress != null) Progress(layerItem.LayerName, new ProgressEventArgs(current / total, 0, 0, null));

                    if (feature.Geometry == null)
                    {
                        continue;
                    }
				
                    // A negative SRID is raised to 0; the stored geometry always uses SRID 0.
                    if (feature.Geometry.SRID < 0)
                        feature.Geometry.SRID = 0;
                    try
                    {
                        Dictionary<string, object> keyValue = new Dictionary<string, object>();
                        // The key is a running count across all layers, so a second layer's keys
                        // continue after the first layer's.
                        keyValue.Add("pkid", current);
                        string strWKT = feature.Geometry.AsText();
                        MyGeometry geometry = new MyGeometry { WKT = strWKT, SRID = 0 };
                        keyValue.Add("wkt_geom", geometry);
                        string[] names = feature.Attributes.GetNames();
                        for (int i = 0; i < names.Length; i++)
                        {
                            string name = names[i];
                            // The GEOMETRY attribute is left out, matching the column list built
                            // by GetColumns.
                            if (!name.Equals("GEOMETRY", StringComparison.OrdinalIgnoreCase))
                            {
                                var value = feature.Attributes[name];
                                //如果为空或者数字类型获取到字符串类型 则置空
                                var dbType = layerItem.Fields.FirstOrDefault(m => m.Name == name);
                                // A null value, or a string value in a numeric field of type N, F
                                // or I, is stored as DBNull.
                                if (value == null || ((dbType.DbaseType == 'N' || dbType.DbaseType == 'F' || dbType.DbaseType == 'I') && value is string)) value = DBNull.Value;
                                keyValue.Add(name, value);
                            }
                        }

                        keyValueList.Add(keyValue);
						
                        // For example, 250 features flush after 100 and after 200, and the last 50
                        // are sent after the loop.
                        if(pos >= 100)
                        {
                            Insert(dataBaseHelper, layerItem, tableName, keyValueList);
                            keyValueList.Clear();
                            pos = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If building a row fails, the feature's id is logged and the rest of the
                        // layer continues.
                        string id = GetFeatureID(feature);
                        _logs.AddLog(layerItem.LayerName, id, "空间对象插入失败", ex, LogLevel.Error);
                        continue;
                    }
                }
                #endregion
                // Sends whatever remains in the buffer, which may be an empty list.
                Insert(dataBaseHelper, layerItem, tableName, keyValueList);
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// Tries the whole batch in one call; on failure, it retries each row alone so that one bad
        /// row does not lose the others, and each row that still fails is logged by its pkid.
        /// </summary>
        private void Insert(PostgreSqlDataClassHelper dataBaseHelper, FeatureLayer layerItem, string tableName,
            List<Dictionary<string, object>> dicList)
        {
            try
            {
                dataBaseHelper.UpdateObjects(tableName, dicList.ToArray(), false);
            }
            catch
            {
                foreach (Dictionary<string, object> dic in dicList)
                {
                    try
                    {
                        dataBaseHelper.UpdateObjects(tableName, new Dictionary<string, object>[] { dic }, false);
                    }
                    catch(Exception ex)
                    {
                        _logs.AddLog(layerItem.LayerName, dic["pkid"].ToString(), "空间对象插入失败", ex, LogLevel.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds pkid as a non-null varchar primary key and wkt_geom as a non-null geometry
        /// column, then one nullable column per field. Fields named GEOMETRY or SHAPE are skipped,
        /// in any case, and varchar columns get a precision of 2000.
        /// </summary>
        private List<Column> GetColumns(DbaseFieldDescriptor[] datatable)
        {
            List<Column> columns = new List<Column>();

            #region 添加主键列
            Column col_pkid = new Column() { ColumnName = "pkid", IsPrimaryKey = true, IsNull = false, TypeName = "varchar" };
            columns.Add(col_pkid);
            #endregion

            #region 添加SHAPE列
            Column geomcolumn = new Column() { ColumnName = "wkt_geom", IsNull = false, TypeName = "geometry" };
            columns.Add(geomcolumn);
            #endregion
            for (int i = 0; i < datatable.Length; i++)
            {
                if (datatable[i].Name.Equals("GEOMETRY", StringComparison.OrdinalIgnoreCase) ||
                    datatable[i].Name.Equals("SHAPE", StringComparison.OrdinalIgnoreCase))
                    continue;
                
                Column col = new Column { ColumnName = datatable[i].Name, TypeName = GetDataType(datatable[i].Type), IsNull = true };
                if (col.TypeName == "varchar")
                    col.Precision = 2000;
                columns.Add(col);
            }
            return columns;
        }

        /// <summary>
        /// Matches on the type's full name. Any other type throws NotSupportedException, and since
        /// GetColumns is called outside the try in Write, that ends the whole write.
        /// </summary>
        private string GetDataType(Type t)
        {
            switch (t.ToString())
            {
                case "System.String":
                    return "varchar";
                case "System.Int32":
                    return "integer";
                case "System.Double":
                    return "numeric";
                case "System.Boolean":
                    return "boolean";
                case "System.Float":
                    return "float4";
                case "System.Int16":
                    return "int2";
                case "System.Int64":
                    return "int8";
                case "System.Byte":
                    return "smallint";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
