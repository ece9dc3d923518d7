/*
 * Parses a delimited text file of surveyed points into one feature layer named after the file.
 * Read counts the file's rows with GetRowCount for progress, then reads line by line. It keeps
 * only rows that split into five fields (number, code, X, Y, height) and whose X and Y parse as
 * numbers or degree strings. The collected points then become point features, one line, or one
 * polygon, as chosen by Settings.Default.CoordListConvertType. Skipped rows and too-few-point
 * cases are logged as warnings in _logs.
 */
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using VeldaVia.IO.Base;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VeldaVia.IO
{

    /// <summary>
    /// Dat文件读取器
    /// </summary>
    public class DatReader : ReaderBase
    {

        public override event ProgressEventHandler Progress;
        /// <summary>
        /// A missing file raises FileNotFoundException before any reading; _logs is cleared so it
        /// reports on this read alone.
        /// </summary>
        public override FeatureLayerCollection Read(string filePath)
        {

            if (!File.Exists(filePath)) throw new FileNotFoundException("文件不存在！", filePath);
            _logs.Clear();
            float pointCount = 0;
            float totalCount = 0;
            // The row count is the progress denominator. pointCount counts every line read,
            // skipped or not, so it doubles as the 1-based line number in warnings and in default
            // point numbers.
            totalCount = GetRowCount(filePath);
            using (var sr = new StreamReader(filePath, Encoding.Default))
            {
                FeatureLayer featureLayer = new FeatureLayer(Path.GetFileNameWithoutExtension(filePath));
                List<NetTopologySuite.Geometries.Point> points = new List<NetTopologySuite.Geometries.Point>();
                while (!sr.EndOfStream)
                {
                    pointCount++;
                    // Example: on the 5th line of a 10-row file this reports 0.5; the file index
                    // and file total stay 0 for a single-file read.
                    Progress?.Invoke(filePath, new ProgressEventArgs(pointCount / totalCount, 0, 0));
                    double x, y;
                    double z = 0;
                    string line = sr.ReadLine().Trim();
                    // Empty fields are kept, so "P1,,100,200,5" still yields five fields with an
                    // empty code. Only when none of these delimiters occur is the line split on
                    // runs of spaces, e.g. "P1 A 100 200 5"; a blank line then gives zero fields
                    // and is skipped below.
                    string[] contents = line.Split(new char[] { ',', '，', '、', '\t', ';', '；' });
                    ///如果长度为1尝试按空格再拆分一次
                    if (contents.Length == 1)
                        contents = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Quotes are removed from every field so quoted values such as "100.5" still
                    // parse.
                    for (int i = 0; i < contents.Length; i++)
                        contents[i] = contents[i].Replace("\"", "");//去掉多余的"号
                    ///5列才是符合格式的数据  点号,CODE,X,Y,H
                    if (contents.Length == 5)
                    {
                        if ((!double.TryParse(contents[2], out x) && !DegreesTransfer.IsContainDegrees(contents[2]))
                            || (!double.TryParse(contents[3], out y) && !DegreesTransfer.IsContainDegrees(contents[3])))
                        {
                            /// 有时候dat文件会包含表头、注释等乱七八糟的数据，把这些过滤掉
                            if (pointCount > 1)
                                _logs.AddLog($"第{pointCount}行坐标格式错误！此行数据将被舍弃。", LogLevel.Warning);
                            continue;
                        }
                        string NO = contents[0];
                        if (string.IsNullOrWhiteSpace(NO))
                            NO = pointCount.ToString();//如果点号为空将行号作为点号
                        #region 处理度分秒的坐标
                        // A degree string replaces whatever TryParse produced for that column, so
                        // plain decimals and degree notation can be mixed in one file.
                        if (DegreesTransfer.IsContainDegrees(contents[2]))
                            x = DegreesTransfer.ConvertDegreesToDigital(contents[2]);
                        if (DegreesTransfer.IsContainDegrees(contents[3]))
                            y = DegreesTransfer.ConvertDegreesToDigital(contents[3]);
                        #endregion
                        // A missing or non-numeric height leaves z at 0, since TryParse sets its
                        // output to 0 on failure.
                        double.TryParse(contents[4], out z);
                        // The point number travels on the point itself so that Point output can
                        // write it as the No attribute.
                        NetTopologySuite.Geometries.Point point = new NetTopologySuite.Geometries.Point(x, y, z) { NO = NO };
                        points.Add(point);
                    }
                    else
                    {
                        if (pointCount > 1)
                            _logs.AddLog($"第{pointCount}行坐标格式错误！此行数据将被舍弃。", LogLevel.Warning);
                        continue;
                    }
                }
                // The setting is compared case-insensitively; a value matching none of Point, line
                // or Polygon leaves the layer without fields or features.
                if (Settings.Default.CoordListConvertType.Equals("Point", StringComparison.OrdinalIgnoreCase))
                {
                    // Only Point output gets the string No field; line and polygon features carry
                    // empty attribute tables and drop the point numbers.
                    var field = DbaseFieldDescriptor.GetDbaseField("No", typeof(string));
                    featureLayer.AddField(field);
                    foreach (var p in points)
                    {
                        AttributesTable attributesTable = new AttributesTable();
                        attributesTable.AddAttribute("No", p.NO);
                        featureLayer.AddFeature(new Feature(p, attributesTable));
                    }
                }
                else if (Settings.Default.CoordListConvertType.Equals("line", StringComparison.OrdinalIgnoreCase))
                {
                    // All kept points, in file order, form a single LineString that keeps their
                    // heights.
                    if (points.Count > 1)
                    {
                        List<Coordinate> coords = new List<Coordinate>();
                        points.ForEach(p => coords.Add(new CoordinateZ(p.X, p.Y, p.Z)));
                        LineString line = new LineString(coords.ToArray());
                        featureLayer.AddFeature(new Feature(line, new AttributesTable()));
                    }
                    else
                        _logs.AddLog("实际坐标点个数小于2个，无法转化为线。请尝试将转换方式转换为点类型。", LogLevel.Warning);

                }
                else if (Settings.Default.CoordListConvertType.Equals("Polygon", StringComparison.OrdinalIgnoreCase))
                {
                    // Example: points A, B, C give the ring A, B, C, A, the four coordinates a
                    // closed ring needs. Coordinate.Equals compares X and Y, so a last point
                    // matching the first in plan is not repeated.
                    if (points.Count > 2)
                    {
                        List<Coordinate> coords = new List<Coordinate>();
                        points.ForEach(p => coords.Add(new CoordinateZ(p.X, p.Y, p.Z)));
                        ///如果第一个点和最后一个点不是同一个点，就闭合这个多边形
                        if (!coords[0].Equals(coords[coords.Count - 1]))
                            coords.Add(coords[0]);
                        Polygon poly = new Polygon(new LinearRing(coords.ToArray()));
                        featureLayer.AddFeature(new Feature(poly, new AttributesTable()));
                    }
                    else
                        _logs.AddLog("实际坐标点个数小于3个，无法转化为面。请尝试将转换方式转换为点类型。", LogLevel.Warning);
                }
                // The result holds exactly this one layer, even when it has no features.
                FeatureLayerCollection featureLayerCollection = new FeatureLayerCollection
                {
                    FeatureLayers = new List<FeatureLayer> { featureLayer }
                };
                return featureLayerCollection;
            }
        }
        /// <summary>
        /// 获取文件总行数
        /// </summary>
        /// <returns></returns>
        private int GetRowCount(string FilePath)
        {
            // The whole file is read and split on '\n', so a file ending in a newline counts one
            // more row than it has lines of text.
            using (StreamReader sr = new StreamReader(FilePath, Encoding.Default))
            {
                return sr.ReadToEnd().Split('\n').Length;
            }
        }
    }
}
