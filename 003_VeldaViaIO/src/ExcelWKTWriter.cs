/*
 * Writes each layer of a feature collection to its own spreadsheet, with one row per feature
 * holding the layer's attribute fields plus a WKT column with the geometry text. Coordinates first
 * pass through TransCoord with the optional CoordTrans. Each layer's output path, and the
 * collection's SavePath, are recorded on the objects. Progress is reported per feature across all
 * layers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using NetTopologySuite.Features;
using GeoAPI.Geometries;
using VeldaVia.Coord;

namespace VeldaVia.IO
{
    public class ExcelWKTWriter : SingleLayerWriter
    {
        public ExcelWKTWriter(bool isExcel2003 = false)
        {
            // The flag only changes the file extension used when writing into a folder: .xls
            // instead of .xlsx.
            _isExcel2003 = isExcel2003;
        }
        private bool _isExcel2003 = false;

        #region Progress Event
        public override event ProgressEventHandler Progress;
        #endregion

        #region Write Method
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            //图层集是文件夹，保存时自动创建文件夹
            if (Directory.Exists(filePath))
            {
                // When filePath is an existing folder and the collection has a name, output goes
                // into a subfolder of that name, which is created if missing; a folder out and a
                // collection named Roads give out\Roads.
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath += @"\" + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }
            featureLayerCollection.SavePath = filePath;

            float now = 0f;
            float total = 0f;
            int n = 0;
            int c = 0;

            // total and c are taken before TransCoord. Progress sends now/total together with the
            // 1-based layer index n and the layer count c.
            total = GetTotalCount(featureLayerCollection);
            c = featureLayerCollection.FeatureLayers.Count;

            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            foreach (var layer in featureLayerCollection.FeatureLayers)
            {
                n++;

                // Layers whose GeometryType is null are logged and skipped, and they get no
                // SavePath.
                if (layer.GeometryType == null)
                {
                    _logs.AddLog("图层:" + layer.LayerName + "无法识别，跳过写入", LogLevel.Error);
                    continue;
                }
                #region 构建Excel并保存
                string layerName = layer.LayerName;
                string path = null;
                // In folder mode each layer gets its own file named after the layer; otherwise
                // every layer is written to filePath itself.
                if (Directory.Exists(filePath))
                {
                    path = filePath + @"\" + layerName + ".xlsx";
                    if (_isExcel2003) path = filePath + @"\" + layerName + ".xls";
                }
                else
                {
                    path = filePath;
                }
                _logs.AddLog("开始写入WKTExcel文件：" + path, LogLevel.Operation);

                DataTable dt = new DataTable(layerName);
                foreach (var field in layer.Fields)
                {
                    dt.Columns.Add(new DataColumn(field.Name, field.Type));
                }
                // The WKT column is added after all field columns.
                dt.Columns.Add(new DataColumn("WKT", typeof(string)));

                foreach (var f in layer.Features)
                {
                    now++;

                    if (Progress != null)
                        Progress(path, new ProgressEventArgs(now / total, n, c));

                    AddRow(dt, f);
                }
                layer.SavePath = path;

                ExcelHelper eh = new ExcelHelper(path);
                eh.DataTableToExcel(dt, dt.TableName, true);
                eh.Dispose();

                _logs.AddLog("WKTExcel文件生成完成：" + path, LogLevel.Operation);
                #endregion
            }

            return featureLayerCollection;

        }

        private void AddRow(DataTable dt, IFeature feature)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            // Every occurrence of a fixed substring is removed from string attribute values. The
            // stripped value is also written back into the feature's own attributes, so the
            // feature itself changes, not only the row.
            foreach (var name in feature.Attributes.GetNames())
            {
                //去除敏感字
                if (feature.Attributes[name] is string) feature.Attributes[name] = feature.Attributes[name].ToString().Replace("分局", "");
                param.Add(name, feature.Attributes[name]);
            }
            // AsText gives the geometry as well-known text, for example POINT (1 2).
            param.Add("WKT", feature.Geometry.AsText());
            AddRow(dt, param);
        }

        private void AddRow(DataTable dt, Dictionary<string, object> param)
        {
            DataRow dr = dt.NewRow();
            // Only columns whose names match a key are filled. Unmatched keys are dropped and
            // missing ones stay DBNull, and a value the column type rejects is swallowed so the
            // row is still added.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                try
                {
                    string key = dt.Columns[i].ColumnName;
                    if (param.ContainsKey(key))
                        dr[key] = param[key];
                }
                catch { }
            }
            dt.Rows.Add(dr);
        }
        #endregion
    }
}
