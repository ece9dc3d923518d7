/*
 * Writes each layer of a feature collection as comma-separated vertex rows, one file per layer,
 * and reports progress for each feature. Write resolves the output path and reprojects through
 * TransCoord. For every layer that has a geometry type, it opens a file, writes the No,X,Y,Z
 * header and dispatches each feature by OGC geometry type to WritePoint, WriteLineString,
 * WritePolygon or their multi-part versions. The multi-part writers loop over their parts and call
 * the single-part ones. Features of any other geometry type write nothing, and an error in one
 * feature is logged while writing goes on with the next.
 */
using GeoAPI.Geometries;
using VeldaVia.Coord;
using NetTopologySuite.Geometries;
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;

namespace VeldaVia.IO
{
    /// <summary>
    /// txt 写出
    /// </summary>
    public class TextWriter : SingleLayerWriter
    {
        /// <summary>
        /// Only chooses the extension, .csv instead of .txt, when the target is a directory; the
        /// header and rows are the same either way.
        /// </summary>
        private bool _isCSV; // 是 csv

        /// <summary>
        /// 进度改变事件
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 文本写出
        /// </summary>
        /// <param name="isCSV"></param>
        public TextWriter(bool isCSV = false)
        {
            _isCSV = isCSV;
        }

        /// <summary>
        /// 写出
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            // When the target is an existing directory and the collection has a non-blank name,
            // output goes into a subdirectory of that name, created if absent: a directory out
            // with Name roads becomes out\roads. Any other target is used as given.
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath += @"\" + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                }
            }

            // Records the resolved target, either that subdirectory or the plain file path, on the
            // collection.
            featureLayerCollection.SavePath = filePath; // 写出目录，多图层有效

            // num is a running count across all layers and is never reset per layer. It drives
            // both overall progress and the default point number.
            float num = 0;
            float totalNum = 0;  // 要素总数
            int layerIndex = 0; int layerNum = 0;  // 第几个图层，共几个图层

            // The total is taken before TransCoord replaces the collection and serves as the
            // progress denominator. Example: layers of 3 and 2 features give 5, so the fourth
            // feature overall reports 4/5 = 0.8.
            totalNum = GetTotalCount(featureLayerCollection); // 要素个数
            layerNum = featureLayerCollection.FeatureLayers.Count;

            // From here on, the collection returned by TransCoord is the one that is written,
            // given SavePath values and returned.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans); // 坐标转换

            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                // Incremented before the empty-layer check, so skipped layers still count in the
                // layer index passed to progress.
                layerIndex++;
                if (!featureLayer.GeometryType.HasValue)
                {
                    _logs.AddLog(@"图层“" + featureLayer.LayerName + "”数据为空，文件不会保存！", LogLevel.Error);
                    continue;
                }

                string fileName = featureLayer.LayerName;
                string layerPath = null;

                // With a directory target, each layer gets its own file named after the layer;
                // with a file target, that path is used for the layer.
                if (Directory.Exists(filePath))
                {
                    layerPath = filePath + @"\" + fileName + @".txt";
                    if (_isCSV) layerPath = filePath + @"\" + fileName + @".csv";
                }
                else
                {
                    layerPath = filePath;
                }

                _logs.AddLog("开始写出文本文件：" + layerPath, LogLevel.Middle);
                // Opened with append false, so an existing file at this path is overwritten.
                using (StreamWriter sw = new StreamWriter(layerPath, false, System.Text.Encoding.Default))
                {
                    string record = @"No,X,Y,Z";
                    sw.WriteLine(record); // 表头
                    // Compared with Features.Length to tell whether the current feature is the
                    // last one in its layer.
                    int layerFeatureNum = 0; // 本图层内的要素序号
                    foreach (var feature in featureLayer.Features)
                    {
                        // Both counters are advanced before the progress event, so the first
                        // feature reports 1/totalNum rather than 0.
                        num++;
                        layerFeatureNum++;
                        if (Progress != null) Progress(layerPath, new ProgressEventArgs(num / totalNum, layerIndex, layerNum)); // 进度事件
                        try
                        {
                            String valueStrings = String.Empty;
                            // Points get no separator line, so consecutive point features form one
                            // block. Every other handled type is followed by a blank line unless
                            // it is the layer's last feature. Example: two line features of 3
                            // vertices each give rows 1-3, a blank line, then rows 1-3 again.
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case OgcGeometryType.Point:
                                    // The running count num is used as the point number unless the
                                    // point carries its own NO.
                                    WritePoint(sw, feature.Geometry as IPoint, num.ToString(), valueStrings);
                                    break;
                                case OgcGeometryType.MultiPoint:
                                    WriteMultiPoint(sw, feature, num.ToString(), valueStrings);
                                    if (featureLayer.Features.Length != layerFeatureNum) AddEmptyLine(sw); // 不是最后一个要素，要添加空行
                                    break;
                                case OgcGeometryType.LineString:
                                    WriteLineString(sw, feature.Geometry as ILineString, valueStrings);
                                    if (featureLayer.Features.Length != layerFeatureNum) AddEmptyLine(sw); // 不是最后一个要素，要添加空行
                                    break;
                                case OgcGeometryType.MultiLineString:
                                    WriteMultiLineString(sw, feature, valueStrings);
                                    if (featureLayer.Features.Length != layerFeatureNum) AddEmptyLine(sw); // 不是最后一个要素，要添加空行
                                    break;
                                case OgcGeometryType.Polygon:
                                    WritePolygon(sw, feature.Geometry as IPolygon, valueStrings);
                                    if (featureLayer.Features.Length != layerFeatureNum) AddEmptyLine(sw); // 不是最后一个要素，要添加空行
                                    break;
                                case OgcGeometryType.MultiPolygon:
                                    WriteMultiPolygon(sw, feature, valueStrings);
                                    if (featureLayer.Features.Length != layerFeatureNum) AddEmptyLine(sw); // 不是最后一个要素，要添加空行
                                    break;
                            }
                        }
                        catch (Exception exp)
                        {
                            // The exception is logged with the layer name and feature id, and the
                            // loop continues with the next feature in the same file.
                            string featureID = GetFeatureID(feature);
                            _logs.AddLog(featureLayer.LayerName, featureID, "要素写出出现错误", exp, LogLevel.Error);
                        }
                    }
                }
                // Set after the file is closed, even when some features failed to write.
                featureLayer.SavePath = layerPath;
                _logs.AddLog("结束文本写出：" + layerPath, LogLevel.Middle);
            }

            return featureLayerCollection;
        }



        /// <summary>
        /// 获取要素的属性值
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="feature"></param>
        /// <returns></returns>
        private string GetValueStrings(FeatureLayer featureLayer, NetTopologySuite.Features.IFeature feature)
        {
            // Each attribute becomes ",value" in the order GetNames returns them, so the result
            // starts with a comma and can be appended directly after the Z column. With no
            // attributes the result is an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (var item in feature.Attributes.GetNames())
            {
                string attributeVal = feature.Attributes[item].ToString(); // 属性值
                sb.Append(@"," + attributeVal);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 写出点
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="point"></param>
        private void WritePoint(StreamWriter sw, IPoint point, string pointNO, string valueStrings)
        {
            if (point == null) return;
            // A NaN Z is set to 0 on the point before formatting, so the Z column holds 0 rather
            // than NaN.
            if (double.IsNaN(point.Z)) point.Z = 0;

            // A non-blank NO on this Point type overrides the number that was passed in.
            Point p = point as Point;
            if (p != null)
            {
                if (!string.IsNullOrWhiteSpace(p.NO)) pointNO = p.NO;
            }

            // InvariantCulture keeps '.' as the decimal separator, so a culture that uses ','
            // cannot split one coordinate across two columns.
            sw.WriteLine(pointNO + @"," + point.X.ToString(CultureInfo.InvariantCulture) + @"," + point.Y.ToString(CultureInfo.InvariantCulture) + @"," + point.Z.ToString(CultureInfo.InvariantCulture) + valueStrings);
        }

        /// <summary>
        /// 写出点列
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="multiPoint"></param>
        private void WriteMultiPoint(StreamWriter sw, NetTopologySuite.Features.IFeature feature, string pointNO, string valueStrings)
        {
            IMultiPoint multiPoint = feature.Geometry as IMultiPoint;
            if (multiPoint == null) return;

            // Every part gets the same number, the feature's running count, unless a part carries
            // its own NO.
            foreach (IPoint point in multiPoint.Geometries)
            {
                WritePoint(sw, point, pointNO, valueStrings);
            }
        }

        /// <summary>
        /// 写出线
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="line"></param>
        private void WriteLineString(StreamWriter sw, ILineString lineString, string valueStrings)
        {
            if (lineString == null) return;

            // Vertex numbers restart at 1 on each call, so each part of a multi-line starts again
            // from 1. Parts follow one another with no blank line between them.
            int no = 0;
            foreach (Coordinate coordinate in lineString.Coordinates)
            {
                no++;
                if (double.IsNaN(coordinate.Z)) coordinate.Z = 0;
                sw.WriteLine(no.ToString() + @"," + coordinate.X.ToString(CultureInfo.InvariantCulture) + @"," + coordinate.Y.ToString(CultureInfo.InvariantCulture) + @"," + coordinate.Z.ToString(CultureInfo.InvariantCulture) + valueStrings);
            }
        }

        /// <summary>
        /// 写出线列
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="mLine"></param>
        private void WriteMultiLineString(StreamWriter sw, NetTopologySuite.Features.IFeature feature, string valueStrings)
        {
            IMultiLineString mLineString = feature.Geometry as IMultiLineString;
            if (mLineString == null) return;

            foreach (ILineString lineString in mLineString.Geometries)
            {
                WriteLineString(sw, lineString, valueStrings);
            }
        }

        /// <summary>
        /// 写出面
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="polygon"></param>
        /// <param name="featureID"></param>
        private void WritePolygon(StreamWriter sw, IPolygon polygon, string valueStrings)
        {
            if (polygon == null) return;

            int no = 0;
            // Polygon.Coordinates lists the shell and then any holes, so all rings share one
            // numbering with no separator. A closed ring repeats its first coordinate as its last,
            // so a square gives 5 rows.
            foreach (Coordinate coordinate in polygon.Coordinates)
            {
                no++;
                if (double.IsNaN(coordinate.Z)) coordinate.Z = 0;
                sw.WriteLine(no.ToString() + @"," + coordinate.X.ToString(CultureInfo.InvariantCulture) + @"," + coordinate.Y.ToString(CultureInfo.InvariantCulture) + @"," + coordinate.Z.ToString(CultureInfo.InvariantCulture) + valueStrings);
            }
        }

        /// <summary>
        /// 写出面列
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="mPolygon"></param>
        /// <param name="featureID"></param>
        private void WriteMultiPolygon(StreamWriter sw, NetTopologySuite.Features.IFeature feature, string valueStrings)
        {
            IMultiPolygon mPolygon = feature.Geometry as IMultiPolygon;
            if (mPolygon == null) return;

            // WritePolygon restarts numbering at 1 for each polygon, and the polygons of one
            // multipolygon are not separated by blank lines.
            foreach (Polygon polygon in mPolygon.Geometries)
            {
                WritePolygon(sw, polygon, valueStrings);
            }
        }

        /// <summary>
        /// 添加空行
        /// </summary>
        /// <param name="sw"></param>
        private void AddEmptyLine(StreamWriter sw)
        {
            sw.WriteLine();
        }
    }
}
