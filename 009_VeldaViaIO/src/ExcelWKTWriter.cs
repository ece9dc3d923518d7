/*
 * Writes each layer of a collection to its own Excel file through ExcelHelper, .xlsx by default or
 * .xls when built with isExcel2003. For every layer a DataTable gets one column per field plus an
 * SDE_GEOMETRY column, each feature becomes a row carrying its attributes and its geometry as WKT,
 * and the table is handed to DataTableToExcel. Folder targets, progress and skipped layers follow
 * the same pattern as the other single-layer writers.
 */
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace VeldaVia.IO
{
    public class ExcelWKTWriter : SingleLayerWriter
    {
        private bool _isExcel2003;

        public ExcelWKTWriter(bool isExcel2003 = false)
        {
            _isExcel2003 = isExcel2003;
        }

        #region 写矢量图层
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 写矢量图层
        /// </summary>
        /// <param name="filePath">如果是文件路径则写到指定文件路径，若是文件夹路径则生成与原始图层相同名称的excel到文件夹中</param>
        /// <param name="featureLayerCollection">待写的FeatureLayerCollection</param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    // A folder path with a non-blank collection name becomes a subfolder of that
                    // name, created if missing, that holds one workbook per layer; a blank name
                    // leaves the workbooks in the given folder.
                    filePath = filePath + Path.DirectorySeparatorChar + featureLayerCollection.Name;                    //如果不传floder就创建一个
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }
            featureLayerCollection.SavePath = filePath;

            float allCount = 0;    //记录总数
            float totalcount = 0;
            int num = 0;
            int length = 0;
            // Totals come from the collection before TransCoord replaces it; progress is allCount
            // / totalcount, so with a total of 4 the second feature reports 0.5.
            totalcount = GetTotalCount(featureLayerCollection);
            length = featureLayerCollection.FeatureLayers.Count;

            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                // num is raised before the skip check, so a layer without a geometry type still
                // takes an index in the progress events.
                num++;
                if (featureLayer.GeometryType == null)
                {
                    _logs.AddLog("Invalid NetTopologySuite.Geometries.Geometry of " + featureLayer.LayerName + " skip it.", LogLevel.Warning);
                    continue;
                }

                string layerName = featureLayer.LayerName;
                string fileName = null;
                if (Directory.Exists(filePath))            //如果不传全路径则使用默认的路径
                {
                    fileName = filePath + Path.DirectorySeparatorChar + layerName + ".xlsx";
                    if (_isExcel2003)
                        fileName = filePath + Path.DirectorySeparatorChar + layerName + ".xls";
                }
                else
                {
                    // With a file path every layer is written to that same path.
                    fileName = filePath;
                }
                _logs.AddLog("Start Create Excel file : " + fileName, LogLevel.Info);

                DataTable dt = new DataTable(layerName);

                foreach (DbaseFieldDescriptor field in featureLayer.Fields)
                {                    
                    // Each column takes its field's name and type, so a value that type cannot
                    // hold will not be stored in that column.
                    dt.Columns.Add(new DataColumn(field.Name, field.Type));
                }
                // SDE_GEOMETRY is added after the field columns, so it is always the last column
                // of the table.
                dt.Columns.Add(new DataColumn("SDE_GEOMETRY", typeof(string)));

                foreach (IFeature feature in featureLayer.Features)
                {
                    allCount = allCount + 1;
                    Progress?.Invoke(fileName, new ProgressEventArgs(allCount / totalcount, num, length, null));
                    #region 具体的写的过程 
                    WriteFeature(dt, feature);
                    #endregion
                }
                // The layer's SavePath is set before its workbook is written.
                featureLayer.SavePath = fileName;
                ExcelHelper excelHelper = new ExcelHelper(fileName);
                // ExcelHelper is disposed right after the export, and a new one is created for
                // each layer.
                excelHelper.DataTableToExcel(dt, dt.TableName, true);
                excelHelper.Dispose();
                _logs.AddLog("End Create Excel file : " + fileName, LogLevel.Info);
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// 写一个属性符
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="feature"></param>
        private void WriteFeature(DataTable dt, IFeature feature)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            // Every attribute is copied; AddDataRow keeps only those whose name matches a column
            // and ignores the rest.
            foreach (string key in feature.Attributes.GetNames())
            {
                param.Add(key, feature.Attributes[key]);
            }
            // AsText gives the geometry's WKT, which fills the SDE_GEOMETRY column.
            param.Add("SDE_GEOMETRY", feature.Geometry.AsText());
            AddDataRow(dt, param);
        }

        private void AddDataRow(DataTable dataTable, Dictionary<string, object> param)
        {
            DataRow dataRow = dataTable.NewRow();
            for (int j = 0; j < dataTable.Columns.Count; j++)
            {
                try
                {
                    string columnName = dataTable.Columns[j].ColumnName;
                    // A column with no matching attribute is left at its default value.
                    if (!param.ContainsKey(columnName))
                    {
                        continue;
                    }
                    dataRow[columnName] = param[columnName];
                }
                catch 
                {
                    // A value the column cannot take is dropped here, leaving that cell unset
                    // instead of failing the row.
                    continue;
                }
            }
            // The row is always added, even when every assignment failed.
            dataTable.Rows.Add(dataRow);
        }

        #endregion
    }
}
