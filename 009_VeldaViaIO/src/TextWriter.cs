/*
 * Writes the coordinates of each layer's features as comma-separated rows under the header "No, X,
 * Y, Z", one .txt or .csv file per layer in folder mode, or the given path in file mode. Write
 * validates through the base class, may redirect into a subfolder named after the collection,
 * transforms coordinates, then opens a writer per layer and sends each feature, by OGC geometry
 * type, to a WriteXxx helper. Point rows are labelled with a running feature count or the point's
 * NO; line and polygon rows number vertices from 1. Progress is raised per feature, and a failing
 * feature is logged with its ID while writing continues.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;

using NetTopologySuite.Geometries;

using NetTopologySuite.IO;

using NetTopologySuite.Features;


namespace VeldaVia.IO
{
    /// <summary>
    /// <para>文本文件写出类</para>
    /// <para>Text file writer class</para>
    /// </summary>
    public class TextWriter : SingleLayerWriter
    {
        /// <summary>
        /// Chooses only the .csv or .txt extension in folder mode and the wording of the log; the
        /// row format is the same.
        /// </summary>
        private bool isCSV;

        /// <summary>
        /// 构造文本文件写出类
        /// </summary>
        /// <param name="isCSV">是否输出CSV文件</param>
        public TextWriter(bool isCSV = false)
        {
            this.isCSV = isCSV;
        }

        /// <summary>
        /// 文件保存进度更新
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// <para>输出文本文件或者CSV文件</para>
        /// <para>Output text or CSV file</para>
        /// </summary>
        /// <param name="filePath">输出文件名全名</param>
        /// <param name="featureLayerCollection">要素图层，本类仅使用第一个图层数据</param>
        /// <returns>返回写出的要素集。</returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            // Validation throws before any file is touched; the returned collection is not used.
            base.Write(filePath, featureLayerCollection, coordTrans);

            #region 分片的集合子文件夹
            // For a named collection inside an existing folder, files go into a subfolder of that
            // name, created if missing.
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath += Path.DirectorySeparatorChar + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                }
            }
            #endregion

            featureLayerCollection.SavePath = filePath;

            // itemNo counts features across all layers and is never reset, while itemCount comes
            // from GetTotalCount; progress is itemNo / itemCount, so the 50th feature of 200
            // reports 0.25.
            float itemNo = 0.0f;
            float itemCount = 0.0f;
            int currentFile = 0;
            int totalFile = 0;
            itemCount = this.GetTotalCount(featureLayerCollection);
            totalFile = featureLayerCollection.FeatureLayers.Count;
            // The transformed collection is written and returned.
            featureLayerCollection = this.TransCoord(featureLayerCollection, coordTrans);
            foreach (var layer in featureLayerCollection.FeatureLayers)
            {
                currentFile++;
                // A layer with no geometry type produces no file.
                if (!layer.GeometryType.HasValue)
                {
                    _logs.AddLog("空图层，忽略输出，图层名称 = " + layer.LayerName + "。", LogLevel.Warning);
                    continue;
                }

                var no = layer.LayerName;
                string fileName = null;
                // Folder mode names the file after the layer plus .txt or .csv; file mode uses
                // filePath unchanged, without adding an extension.
                if (Directory.Exists(filePath))
                {
                    fileName = filePath + Path.DirectorySeparatorChar + no + ".txt";
                    if (this.isCSV) fileName = filePath + Path.DirectorySeparatorChar + no + ".csv";
                }
                else
                {
                    fileName = filePath;
                }
                _logs.AddLog("开始输出文本文件，文件名称 = " + fileName, LogLevel.Info);
                // Overwrites any existing file; text is written with Encoding.Default.
                using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
                {
                    string title = "No, X, Y, Z";
                    sw.WriteLine(title);

                    foreach (var feature in layer.Features)
                    {
                        itemNo++;
                        // Raised before each feature is written, with the file name as sender.
                        if (Progress != null) Progress(fileName, new ProgressEventArgs(itemNo / itemCount, currentFile, totalFile, null));

                        try
                        {
                            // fields stays empty here, so rows hold only the label and
                            // coordinates.
                            string fields = string.Empty;

                            // Geometry types without a case produce no rows and no error; a null
                            // Geometry throws and is logged in the catch below.
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case OgcGeometryType.Point:
                                    // The label is the running count, so the third feature written
                                    // gets "3" unless the point has its own NO.
                                    this.WritePoint(sw, feature.Geometry as Point, itemNo.ToString(), fields);
                                    break;
                                case OgcGeometryType.MultiPoint:
                                    this.WriteMultiPoint(sw, feature, itemNo.ToString(), fields);
                                    // A blank line follows each group of rows, except when the
                                    // running count itemNo equals this layer's feature count.
                                    if (layer.Features.Length != itemNo) sw.WriteLine();
                                    break;
                                case OgcGeometryType.LineString:
                                    this.WriteLineString(sw, feature.Geometry as LineString, fields);
                                    if (layer.Features.Length != itemNo) sw.WriteLine();
                                    break;
                                case OgcGeometryType.MultiLineString:
                                    this.WriteMultiLineString(sw, feature, fields);
                                    if (layer.Features.Length != itemNo) sw.WriteLine();
                                    break;
                                case OgcGeometryType.Polygon:
                                    this.WritePolygon(sw, feature.Geometry as Polygon, fields);
                                    if (layer.Features.Length != itemNo) sw.WriteLine();
                                    break;
                                case OgcGeometryType.MultiPolygon:
                                    this.WriteMultiPolygon(sw, feature, fields);
                                    if (layer.Features.Length != itemNo) sw.WriteLine();
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The feature's ID is looked up so the warning can name the feature
                            // that failed.
                            var id = GetFeatureID(feature);
                            _logs.AddLog(layer.LayerName, id, "写文本文件错误：", ex, LogLevel.Warning);
                        }
                    }
                }
                // SavePath is set once the file is closed, even if some features were logged as
                // errors.
                layer.SavePath = fileName;
                _logs.AddLog("生成" + (this.isCSV ? "CSV" : "TXT") + "文件完成，文件名称 = " + fileName, LogLevel.Info);
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// 设置字段描述和字段值
        /// </summary>
        /// <returns></returns>
        string GetFieldTitleAndValue(FeatureLayer layer, IFeature feature)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in feature.Attributes.GetNames())
            {
                // Each value is appended after ", ", so two attributes 12 and Main give ", 12,
                // Main"; the layer argument is not read.
                string value = feature.Attributes[name].ToString();
                sb.Append(", " + value);
            }
            return sb.ToString();
        }

        void WritePoint(StreamWriter sw, Point point, string no, string fields)
        {
            // A null point, for example from a failed cast, writes nothing.
            if (point == null) return;
            // Missing Z is written as 0.
            double z = Double.IsNaN(point.Z) ? 0 : point.Z;

            // A non-blank NO on the point replaces the label passed in.
            var point3d = (point as Point);
            if (point3d != null)
            {
                if (!string.IsNullOrWhiteSpace(point3d.NO)) no = point3d.NO;
            }

            // Invariant culture keeps '.' as the decimal separator, so 1.5 is written as "1.5"
            // under every system locale.
            sw.WriteLine(no + ", " + point.X.ToString(CultureInfo.InvariantCulture) + ", " + point.Y.ToString(CultureInfo.InvariantCulture) + ", " + z.ToString(CultureInfo.InvariantCulture) + fields);
        }

        void WriteMultiPoint(StreamWriter sw, IFeature feature, string no, string fields)
        {
            var multiPoint = feature.Geometry as MultiPoint;
            if (multiPoint == null) return;

            // Every member point is written with the same label.
            foreach (Point point in multiPoint.Geometries)
            {
                this.WritePoint(sw, point, no, fields);
            }
        }

        void WriteLineString(StreamWriter sw, LineString line, string fields)
        {
            if (line == null) return;
            // Numbering restarts at 1 for each line, so each member of a MultiLineString starts
            // its own count.
            int itemNo = 0;
            foreach (Coordinate coord in line.Coordinates)
            {
                itemNo++;
                // Rows are numbered from 1 within each line; NaN Z is written as 0.
                double z = Double.IsNaN(coord.Z) ? 0 : coord.Z;
                sw.WriteLine(itemNo.ToString() + ", " + coord.X.ToString(CultureInfo.InvariantCulture) + ", " + coord.Y.ToString(CultureInfo.InvariantCulture) + ", " + z.ToString(CultureInfo.InvariantCulture) + fields);
            }
        }

        void WriteMultiLineString(StreamWriter sw, IFeature feature, string fields)
        {
            var multiLine = feature.Geometry as MultiLineString;
            if (multiLine == null) return;

            foreach (LineString line in multiLine.Geometries)
            {
                this.WriteLineString(sw, line, fields);
            }
        }

        void WritePolygon(StreamWriter sw, Polygon polygon, string fields)
        {
            if (polygon == null) return;
            int itemNo = 0;
            // Coordinates lists the shell followed by any holes as one sequence, numbered
            // continuously; each closed ring repeats its first vertex at its end.
            foreach (Coordinate coord in polygon.Coordinates)
            {
                itemNo++;
                double z = Double.IsNaN(coord.Z) ? 0 : coord.Z;
                sw.WriteLine(itemNo.ToString() + ", " + coord.X.ToString(CultureInfo.InvariantCulture) + ", " + coord.Y.ToString(CultureInfo.InvariantCulture) + ", " + z.ToString(CultureInfo.InvariantCulture) + fields);
            }
        }

        void WriteMultiPolygon(StreamWriter sw, IFeature feature, string fields)
        {
            var multiPolygon = feature.Geometry as MultiPolygon;
            if (multiPolygon == null) return;

            // The foreach cast throws if a member is not a Polygon.
            foreach (Polygon polygon in multiPolygon.Geometries)
            {
                // Each member polygon restarts its numbering at 1.
                this.WritePolygon(sw, polygon, fields);
            }
        }
    }
}
