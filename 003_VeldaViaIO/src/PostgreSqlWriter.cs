/*
 * Writes every feature layer of a collection into PostgreSQL tables through a helper obtained from
 * SqlHelperFactory. Write reprojects the collection first. For each layer it then picks a table
 * name, registers columns built by GetColumns and GetSqlType, and turns each feature into a row
 * dictionary holding a running gid, a WKT geometry and its attributes. Rows are flushed in groups
 * through BatchInsert, which falls back to one-row inserts when a group fails. Most failures are
 * logged to _logs and skipped rather than thrown, and progress is raised once per feature.
 */
using System;
using System.Collections.Generic;
using BaseFunc;
using System.Linq;
using NetTopologySuite.IO;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using VeldaVia.Coord;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ProgressEventArgs = VeldaVia.IO.ProgressEventArgs;
namespace VeldaVia.IO
{
    public class PostgreSqlWriter : WriterBase
    {
        /// <summary>
        /// Backing delegate for Progress; it stays null until someone subscribes, which is why
        /// Write checks it before invoking.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProgressEventHandler progress = null;
        public override event ProgressEventHandler Progress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                progress = (ProgressEventHandler)Delegate.Combine(progress, value);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                progress = (ProgressEventHandler)Delegate.Remove(progress, value);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostgreSqlWriter()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostgreSqlWriter(string schemaName)
        {
            SchemaName = schemaName;
        }
        /// <summary>
        /// Applied to the helper only when it is not null or whitespace; otherwise the helper keeps
        /// its own schema.
        /// </summary>
        public string SchemaName { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        /// <summary>
        /// Keyed by layer name after '-' has been replaced with '_'. A mapped name is used as
        /// given, without the clash check against existing tables.
        /// </summary>
        public Dictionary<string, string> TableToTableNameDic { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override FeatureLayerCollection Write(string connStr, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            PostgreSqlDataClassHelper dataBaseClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSql, connStr, "") as PostgreSqlDataClassHelper;
            if (!string.IsNullOrWhiteSpace(SchemaName))
                dataBaseClassHelper.SchemaName = SchemaName;
            // Existing table names are read once, before any layer is written.
            List<string> tableNames = dataBaseClassHelper.GetTableNames();
            float cur = 0;
            float total = 0;
            // The total is counted before reprojection and is the denominator for progress.
            // Features in skipped layers never advance cur, so progress can end below 1.0.
            total = GetTotalCount(featureLayerCollection);
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                // This renames the layer object itself, so the returned collection and all later
                // log entries carry the underscored name.
                featureLayer.LayerName = featureLayer.LayerName.Replace('-', '_');
                if (featureLayer.GeometryType == null)
                {
                    _logs.AddLog($"{featureLayer.LayerName} is null, can not wirte", LogLevel.Exception);
                    continue;
                }
                string tableName = featureLayer.LayerName;
                if (TableToTableNameDic != null && TableToTableNameDic.ContainsKey(tableName))
                {
                    tableName = TableToTableNameDic[tableName];
                }
                else
                {
                    var lowerTableNames = new List<string>();
                    tableNames.ForEach(m => lowerTableNames.Add(m.ToLower()));
                    // The clash test ignores case, so layer "Roads" against an existing "roads"
                    // gets a suffix of the current local time in yyyyMMddHHmmss form instead of
                    // overwriting.
                    if (lowerTableNames.Contains(tableName.ToLower()))
                    {
                        tableName = tableName + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
                    }
                }
                // GetColumns runs outside the try below, so a field type that GetSqlType rejects
                // throws NotSupportedException out of Write and stops every remaining layer.
                List<Column> columns = GetColumns(featureLayer.Fields);
                try
                {
                    // After the table is created, gid is registered as its key and the
                    // column-to-type map is stored in the helper. Both Add calls throw on a table
                    // name already registered; that is caught, and the layer is logged and
                    // skipped.
                    dataBaseClassHelper.UpdateSystemTable(tableName, columns);
                    dataBaseClassHelper.DataBaseKyFieldTableDic.Add(tableName, "gid");
                    Dictionary<string, string> feldDic = columns.ToDictionary(m => m.ColumnName, n => n.TypeName);
                    dataBaseClassHelper.DicTableToTableNameFields.Add(tableName, feldDic);
                }
                catch (Exception ex)
                {
                    _logs.AddLog(featureLayer.LayerName, null, $"Create table failed {featureLayer.LayerName}", ex, LogLevel.Exception);
                    continue;
                }
                // count tracks rows since the last flush and resets per batch. cur runs across all
                // layers.
                int count = 0;
                List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
                foreach (IFeature feature in featureLayer.Features)
                {
                    // cur is advanced before the null-geometry check, so skipped features still
                    // move progress and use up a gid value.
                    cur++;
                    count++;
                    if (progress != null)
                        progress(featureLayer.LayerName, new ProgressEventArgs((float)(cur / total), 0, 0, null));
                    if (feature.Geometry == null)
                    {
                        continue;
                    }
                    // A negative SRID is clamped to 0.
                    if (feature.Geometry.SRID < 0)
                        feature.Geometry.SRID = 0;
                    try
                    {
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        // gid is the float cur, so ids keep climbing across layers. For example,
                        // if the first layer has 150 features, the second layer's gids start at
                        // 151.
                        dic.Add("gid", cur);
                        var wkt = feature.Geometry.AsText();
                        // The geometry is passed as WKT with SRID 0 whatever the feature's own
                        // SRID was.
                        MyGeometry geometry = new MyGeometry()
                        {
                            WKT = wkt,
                            SRID = 0
                        };
                        dic.Add("geom", geometry);
                        var names = feature.Attributes.GetNames();
                        for (int i = 0; i < names.Length; i++)
                        {
                            string name = names[i];
                            // fid and gid attributes are dropped because gid is already set above
                            // and GetColumns creates no column for them.
                            if (name.Equals("fid", StringComparison.OrdinalIgnoreCase) || name.Equals("gid", StringComparison.OrdinalIgnoreCase))
                                continue;
                            object obj = feature.Attributes[name];
                            // The field lookup is an exact, case-sensitive match. If no descriptor
                            // matches, field is null and reading DbaseType throws for a non-null
                            // value; the catch below then logs the feature and skips it.
                            DbaseFieldDescriptor field = featureLayer.Fields.FirstOrDefault(m => m.Name == name);
                            // && binds tighter than ||, so the value becomes DBNull when it is
                            // null, or when it is a string in a numeric dBase field (N, F or I).
                            if (obj == null || (field.DbaseType == 'N' || field.DbaseType == 'F' || field.DbaseType == 'I') && obj is string)
                                obj = DBNull.Value;
                            dic.Add(name, obj);
                        }
                        dicList.Add(dic);
                        // Flushes every 100 rows. For 250 features there are two flushes of 100
                        // here, and the last 50 go out in the call after the loop.
                        if (count >= 100)
                        {
                            BatchInsert(dataBaseClassHelper, featureLayer, tableName, dicList);
                            dicList.Clear();
                            count = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        string id = GetFeatureID(feature);
                        _logs.AddLog(featureLayer.LayerName, id, $"Data conversion exception", ex, LogLevel.Exception);
                    }
                }
                // This runs even when dicList is empty, for example when the layer size is an
                // exact multiple of 100.
                BatchInsert(dataBaseClassHelper, featureLayer, tableName, dicList);
            }
            return featureLayerCollection;
        }
        /// <summary>
        /// Tries the whole batch first. If that throws, each row is retried alone so one bad row
        /// does not lose the rest, and every failed row is logged with its gid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BatchInsert(PostgreSqlDataClassHelper dataBaseClassHelper, FeatureLayer featureLayer, string tableName, List<Dictionary<string, object>> dicList)
        {
            try 
            {
                dataBaseClassHelper.UpdateObjects(tableName, dicList.ToArray(), false);
            }
            catch 
            {
                foreach (var item in dicList)
                {
                    try
                    {
                        dataBaseClassHelper.UpdateObjects(tableName, new Dictionary<string, object>[] { item }, false);
                    }
                    catch (Exception ex)
                    {
                        _logs.AddLog(featureLayer.LayerName, item["gid"].ToString(), $"Data insert failed", ex, LogLevel.Exception);
                    }
                }
            }
        }
        /// <summary>
        /// Builds gid as a non-null int primary key and geom as a non-null geometry column, then
        /// adds one nullable column per field except fid and gid. Every varchar column is given
        /// precision 2000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Column> GetColumns(DbaseFieldDescriptor[] fields)
        {
            List<Column> columns = new List<Column>();
            Column c1 = new Column()
            {
                ColumnName = "gid",
                IsPrimaryKey = true,
                IsNull = false,
                TypeName = "int"
            };
            columns.Add(c1);
            Column c2 = new Column()
            {
                ColumnName = "geom",
                IsNull = false,
                TypeName = "geometry",
            };
            columns.Add(c2);
            foreach (var field in fields)
            {
                if (field.Name.Equals("fid", StringComparison.OrdinalIgnoreCase) || field.Name.Equals("gid", StringComparison.OrdinalIgnoreCase))
                    continue;
                Column c = new Column()
                {
                    ColumnName = field.Name,
                    TypeName = GetSqlType(field.Type),
                    IsNull = true
                };
                if (c.TypeName == "varchar")
                    c.Precision = 2000;
                columns.Add(c);
            }
            return columns;
        }
        /// <summary>
        /// Maps a CLR type's full name to a PostgreSQL type name, so Boolean becomes bit and
        /// Decimal becomes numeric. Any other type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSqlType(Type dataType)
        {
            switch (dataType.ToString())
            {
                case "System.Int32":
                    return "int";
                case "System.String":
                    return "varchar";
                case "System.Single":
                    return "float4";
                case "System.Double":
                    return "float8";
                case "System.Int64":
                    return "int8";
                case "System.Boolean":
                    return "bit";
                case "System.Decimal":
                    return "numeric";
                default:
                    throw new NotSupportedException("Data type not supported");
            }
        }
    }
}
