/*
 * Writes each feature layer of a collection into SQL Server tables, one table per layer, and
 * reports progress as a fraction of all features. Write converts coordinates first, then for each
 * layer picks a table name, builds the column list with CreateDataSetColumn and GetPGType, and
 * registers the table and its fields with the data helper. It then turns each feature into a
 * dictionary row and sends all of a layer's rows in one BatchInsert call. Errors in preparing a
 * layer or converting a feature are logged, and the rest of the work goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NPOI.HSSF.UserModel;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Types;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using VeldaVia.Coord;
namespace VeldaVia.IO
{
    /// <summary>
    /// 导出为 Sql Server 数据库
    /// </summary>
    public class SqlServerWriter : WriterBase
    {
        /// <summary>
        /// Raised once per feature, with the layer name and the share of all features handled so
        /// far.
        /// </summary>
        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Write(string connStr, FeatureLayerCollection featureLayerCollection,CoordTrans coordTrans=null)
        {
            var dataHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.SqlProviderOleDB, connStr, "");

            // Existing table names are read once, before any layer is written.
            var tableNames = dataHelper.GetTableNames();
            float hasWriteCount = 0;
            float totalCount = 0;
            // The total is taken before the coordinate transform and is the denominator for every
            // progress value.
            totalCount = GetTotalCount(featureLayerCollection);
            featureLayerCollection = TransCoord(featureLayerCollection,coordTrans);

            foreach (var featureLayer in featureLayerCollection.FeatureLayers)
            {
                featureLayer.LayerName = featureLayer.LayerName.Replace('-', '_');
                // A layer with no geometry type is logged and gets no table.
                if (featureLayer.GeometryType == null)
                {
                    _logs.AddLog("图层" + featureLayer.LayerName + "不存在任何几何要素！");
                    continue;
                }

                var lowerTableNames=new List<string>();
                tableNames.ForEach(m => lowerTableNames.Add(m.ToLower()));

                var intactTableName = featureLayer.LayerName;
                // The name check ignores case, so a layer named Roads clashes with a table named
                // roads and gets an underscore and a 14-digit timestamp appended.
                if (lowerTableNames.Contains(intactTableName.ToLower()))
                    intactTableName = intactTableName + "_" + DateTime.Now.ToString("yyyyMMddhhmmss");

                // This call sits outside the try block, so a field type that GetPGType rejects
                // ends the whole Write call.
                var intactTableColumns = this.CreateDataSetColumn(featureLayer.Fields);
                try
                {
                    dataHelper.UpdateSystemTable(intactTableName, intactTableColumns);
                    // Both dictionaries are keyed by table name, and the ContainsKey checks keep
                    // Add from throwing on a repeated name.
                    if(! dataHelper.DataBaseKyFieldTableDic.ContainsKey(intactTableName))
                        dataHelper.DataBaseKyFieldTableDic.Add(intactTableName, "ID");

                    // ToDictionary throws on duplicate column names, which the catch below logs
                    // before skipping the layer.
                    var tableNameFiled = intactTableColumns.ToDictionary(m => m.ColumnName, n => n.TypeName);

                    if(! dataHelper.DicTableToTableNameFields.ContainsKey(intactTableName))
                        dataHelper.DicTableToTableNameFields.Add(intactTableName, tableNameFiled);
                }
                catch (Exception ex)
                {
                    _logs.AddLog(featureLayer.LayerName,null, "准备图层" + featureLayer.LayerName, ex);
                    continue;
                }


                List<Dictionary<string, object>> records=new List<Dictionary<string, object>>();
                foreach (IFeature feature in featureLayer.Features)
                {
                    // The counter goes up before the null-geometry check, so skipped features
                    // still advance progress. For example, 50 of 200 features gives 0.25.
                    hasWriteCount++;
                    if (Progress != null)
                        Progress(featureLayer.LayerName, new ProgressEventArgs(hasWriteCount / totalCount));

                    if (feature.Geometry == null)
                    {
                        continue;//值为空的不能存在，SQl Server中会抛出来
                    }
                    // A negative SRID is set to 0 before it is passed to STGeomFromText.
                    if (feature.Geometry.SRID < 0)
                        feature.Geometry.SRID = 0;

                    try
                    {

                        var newRow = new Dictionary<string, object>();
                        // The id comes from the running count over all layers, so ids in a later
                        // layer go on from where the earlier layer stopped.
                        newRow.Add("id", hasWriteCount);

                        // The geometry moves into SQL Server as well-known text together with its
                        // SRID.
                        SqlGeometry sqlShape = SqlGeometry.STGeomFromText(new SqlChars(feature.Geometry.AsText()), feature.Geometry.SRID);
                        newRow.Add("geom1", sqlShape);
                        
                        foreach (string fieldName in feature.Attributes.GetNames())
                        {
                            //忽略FID，SQl Server中一个表中只能有一个自动增长的ID
                            if (fieldName.Equals("FID", StringComparison.OrdinalIgnoreCase))
                                continue;//如果不忽略fid，那么会引发“当 IDENTITY_INSERT 设置为 OFF 时，不能为表 'geographical_names' 中的标识列插入显式值。”

                            // ID is skipped because the row already holds the generated "id" key.
                            if (fieldName.Equals("ID", StringComparison.OrdinalIgnoreCase))
                                continue;

                            //对于空值DBNull写入，插入后为NULL
                            var objValue = feature.Attributes[fieldName];
                            if (objValue == null)
                                objValue = DBNull.Value;

                            newRow.Add(fieldName , objValue);
                        }
                        records.Add(newRow);
                    }
                    catch (Exception ex)
                    {
                        // A failing feature is logged with its id and left out of the batch. The
                        // other features are still written.
                        string id = GetFeatureID(feature);
                        _logs.AddLog(featureLayer.LayerName,id,"写入图层时发生错误！",ex);
                    }

                }

                // The insert is outside any try block, so its exceptions leave Write.
                dataHelper.BatchInsert(intactTableName, intactTableColumns,records.ToArray());

            }

            // The returned collection is the transformed one, with its layer names already
            // changed.
            return featureLayerCollection;
        }

        /// <summary>
        /// Columns always start with the int primary key "id" and the non-null "geometry" column
        /// "geom1", followed by the remaining fields as nullable columns.
        /// </summary>
        private List<Column> CreateDataSetColumn(DbaseFieldDescriptor[] fieldDescriptors)
        {
            var dcCols = new List<Column>();

            Column dcKeyCol = new Column()
            {
                ColumnName = "id",
                IsPrimaryKey = true,
                IsNull = false,
                TypeName = "int"
            };
            dcCols.Add(dcKeyCol);
            
            Column dcShpCol = new Column()
            {
                ColumnName = "geom1",
                IsNull = false,
                TypeName = "geometry",
            };
            dcCols.Add(dcShpCol);
            foreach (var colInfo in fieldDescriptors)
            {
                // FID and ID are dropped here as well, so the columns match the row keys that
                // Write builds.
                if (colInfo.Name.Equals("FID", StringComparison.OrdinalIgnoreCase)
                    || colInfo.Name.Equals("ID", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Column dcCol = new Column()
                {
                    ColumnName = colInfo.Name,
                    TypeName = GetPGType(colInfo.Type),
                    IsNull = true
                };
                //如果是varchar则默认赋值为2000
                if (dcCol.TypeName == "varchar")
                    dcCol.Precision = 2000;
                // A precision of -1 makes the column nvarchar(max).
                if (dcCol.TypeName == "nvarchar")
                    dcCol.Precision = -1;//对于nvarchar或varchar，如果为-1，那么符号nvarchar(max)或nvarchar(max)
                dcCols.Add(dcCol);
            }

            return dcCols;
        }

        /// <summary>
        /// Matches on the full .NET type name. Any type not listed throws NotSupportedException.
        /// </summary>
        private string GetPGType(Type origType)
        {
            switch (origType.ToString())
            {
                case "System.String":
                    return "nvarchar";
                case "System.Int16":
                case "System.Int32":
                case "System.Byte":
                    // Int16, Int32 and Byte map to int.
                    return "int";
                case "System.Int64":
                    return "bigint";
                // All three floating and decimal types become SQL float.
                case "System.Single":
                case "System.Double":
                case "System.Decimal":
                    return "float";
                case "System.DateTime":
                    return "datetime";
                default:
                    throw new NotSupportedException("无法识别的类型！");

            }
        }
    }

}
