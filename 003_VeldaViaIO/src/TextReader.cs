/*
 * Reads a delimited text file of coordinates into one feature layer named after the file. Read
 * first counts the file's lines with GetRowCount for progress. It then parses each line into a
 * point with an optional id and optional z, logging and skipping lines it cannot use. After all
 * lines are read, the CoordListConvertType setting decides whether the points become one feature
 * each, a single line string or a single closed polygon. The result is a collection holding only
 * that layer.
 */
using NetTopologySuite.Geometries;
using Point = NetTopologySuite.Geometries.Point;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VeldaVia.Coord;

namespace VeldaVia.IO
{
    /// <summary>
    /// 纯文本文件解析器
    /// </summary>
    public class TextReader : ReaderBase
    {
        public override event ProgressEventHandler Progress;
        /// <summary>
        /// 读取文件为FeatureLayerCollection
        /// </summary>
        /// <param name="filePath">完整文件路径</param>
        /// <returns></returns>
        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException("文件不存在！", filePath);
            // The log is cleared on each call, so warnings cover only the current file.
            _logs.Clear();

            float count = 0;
            float mTotalCount = 0;




            // The progress total comes from a separate full read of the file; see GetRowCount.
            mTotalCount = GetRowCount(filePath);

            // Both reads use Encoding.Default, so counting and parsing decode the file the same
            // way.
            using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
            {

                // The layer is filled only after all lines are read, in the form the
                // CoordListConvertType setting picks. A setting other than point, line or polygon
                // (compared case-insensitively) leaves the layer without features.
                FeatureLayer featureLayer = new FeatureLayer(Path.GetFileNameWithoutExtension(filePath));

                List<Point> pointlist = new List<Point>();
                while (!sr.EndOfStream)
                {
                    // count is the 1-based line number, used for progress, as the default point id
                    // and in log messages.
                    count++;
                    if (Progress != null) Progress(filePath, new ProgressEventArgs(count / mTotalCount, 0, 0, null));
                    //读取行
                    double x, y;
                    double z = 0;
                    string rowstr = sr.ReadLine().Trim();
                    // Items are split on ASCII and full-width commas and semicolons, the
                    // enumeration comma and tab. A single space is tried only when none of these
                    // occur, and repeated spaces then yield empty items: "1  2" gives three items
                    // and falls into the three-item branch.
                    string[] items = rowstr.Split(',', '，', '、', '\t', ';', '；');
                    if (items.Length == 1) items = rowstr.Split(' ');
                    for (int j = 0; j < items.Length; j++)
                    {
                        items[j] = items[j].Replace("\uFEFF", "");
                    }

                    // Two items are read as x and y, with the line number as id and z left at 0.
                    if (items.Length == 2)
                    {
                        string id = count.ToString();
                        // An item passes when it parses as a double or DegreesTransfer reports a
                        // degree value. Degree text is converted afterwards, and a conversion that
                        // throws is caught and the line is logged.
                        if ((double.TryParse(items[0], out x) || DegreesTransfer.IsContainDegrees(items[0])) && (double.TryParse(items[1], out y) || DegreesTransfer.IsContainDegrees(items[1])))
                        {
                            try
                            {
                                if (DegreesTransfer.IsContainDegrees(items[0])) x = DegreesTransfer.ConvertDegreesToDigital(items[0]);
                                if (DegreesTransfer.IsContainDegrees(items[1])) y = DegreesTransfer.ConvertDegreesToDigital(items[1]);
                                Point point = new Point(x, y, z) { NO = id };
                                pointlist.Add(point);
                            }
                            catch
                            {
                                if (count > 1) _logs.AddLog(string.Format("第{0}行转换时发生错误，请确认坐标分隔符是否正确，已跳过该行", count), LogLevel.Warning);
                            }
                        }
                        else
                        {
                            if (count > 1) _logs.AddLog(string.Format("第{0}行不包含正确的坐标数值，已跳过该行", count), LogLevel.Warning);
                        }
                    }
                    else if (items.Length == 3 || items.Length == 4)
                    {
                        // Only a three-item line can lack an id. If its first item is not an
                        // integer but is a double or a degree value, the line is read as x,y,z.
                        // Four items are always read as id,x,y,z.
                        bool hasno = true;
                        if (items.Length == 3)
                        {
                             if (!string.IsNullOrWhiteSpace(items[0]))
                             {
                                int tempValue1;
                                if (int.TryParse(items[0], out tempValue1)) hasno = true;
                                else
                                {
                                    double tempValue2;
                                    if (double.TryParse(items[0], out tempValue2) || DegreesTransfer.IsContainDegrees(items[0])) hasno = false;
                                }
                            }
                        }

                        string id = string.Empty;
                        // The default indexes are for id,x,y[,z]. "12,100.5,200.5" gives id 12, x
                        // 100.5, y 200.5 and z 0. "100.5,200.5,3" gives the line number as id and
                        // z 3. A whole-number first item, as in "100,200,3", is taken as id 100
                        // with x 200 and y 3.
                        int num = 0, xindex = 1, yindex = 2, zindex = 3;
                        if (!hasno)
                        {
                            id = count.ToString();
                            xindex = 0;
                            yindex = 1;
                            zindex = 2;
                        }
                        else
                        {
                            id = items[num];
                            // An empty id item falls back to the line number.
                            if (string.IsNullOrWhiteSpace(id)) id = count.ToString();
                        }
                        if ((double.TryParse(items[xindex], out x) || DegreesTransfer.IsContainDegrees(items[xindex])) && (double.TryParse(items[yindex], out y) || DegreesTransfer.IsContainDegrees(items[yindex])))
                        {
                            try
                            {
                                if (DegreesTransfer.IsContainDegrees(items[xindex])) x = DegreesTransfer.ConvertDegreesToDigital(items[xindex]);
                                if (DegreesTransfer.IsContainDegrees(items[yindex])) y = DegreesTransfer.ConvertDegreesToDigital(items[yindex]);
                                // z is read only for x,y,z and id,x,y,z lines, so a three-item
                                // line with an id keeps z at 0. An unparsable z also ends up 0,
                                // since TryParse sets its out value to 0 on failure.
                                if (items.Length == 3 && zindex == 2 || items.Length == 4) double.TryParse(items[zindex], out z);
                                Point point = new Point(x, y, z) { NO = id };
                                pointlist.Add(point);
                            }
                            catch
                            {
                                if (count > 1) _logs.AddLog(string.Format("第{0}行转换时发生错误，请确认坐标分隔符是否正确，已跳过该行", count), LogLevel.Warning);
                            }
                        }
                        else
                        {
                            if (count > 1) _logs.AddLog(string.Format("第{0}行不包含正确的坐标数值，已跳过该行", count), LogLevel.Warning);
                        }
                    }
                    else
                    {
                        // Empty lines and lines with one, or five or more, items are skipped here.
                        if (count > 1) _logs.AddLog(string.Format("第{0}行不包含正确的坐标数值，已跳过该行", count), LogLevel.Warning);
                    }

                }

                //如果是按点集类型转为对象，先转为点要素集合
                if (Settings.Default.CoordListConvertType.Equals("point", StringComparison.OrdinalIgnoreCase))
                {
                    //添加ID字段到要素集合中
                    DbaseFieldDescriptor coldesIDString = DbaseFieldDescriptor.GetDbaseField("NO", typeof(string));
                    // In point mode each point becomes its own feature carrying its id in a string
                    // NO field.
                    featureLayer.AddField(coldesIDString);
                    foreach (NetTopologySuite.Geometries.Point pot in pointlist)
                    {
                        var attr = new AttributesTable();
                        attr.AddAttribute("NO", pot.NO);
                        NetTopologySuite.Features.Feature newFeature = new NetTopologySuite.Features.Feature(pot, attr);
                        featureLayer.AddFeature(newFeature);
                    }
                }
                else if (Settings.Default.CoordListConvertType.Equals("line", StringComparison.OrdinalIgnoreCase))
                {
                    // In line mode all points, in file order, form one line string with z kept;
                    // ids are dropped and no fields are added.
                    if (pointlist.Count > 1)
                    {
                        List<Coordinate> coords = new List<Coordinate>();
                        pointlist.ForEach(p => coords.Add(new CoordinateZ(p.X, p.Y, p.Z)));
                        LineString line = new NetTopologySuite.Geometries.LineString(coords.ToArray());
                        featureLayer.AddFeature(new NetTopologySuite.Features.Feature(line, new AttributesTable()));
                    }
                    else _logs.AddLog("点数量必须大于1个才可以生成线对象，已跳过", LogLevel.Warning);
                }
                else if (Settings.Default.CoordListConvertType.Equals("polygon", StringComparison.OrdinalIgnoreCase))
                {
                    // A polygon needs at least three points. The ring is closed by appending the
                    // first coordinate when the last one differs, so points A,B,C,D become
                    // A,B,C,D,A.
                    if (pointlist.Count > 2)
                    {
                        List<Coordinate> coords = new List<Coordinate>();
                        pointlist.ForEach(p => coords.Add(new CoordinateZ(p.X, p.Y, p.Z)));
                        if (!coords[0].Equals(coords[coords.Count - 1])) coords.Add(coords[0]);
                        Polygon surface = new Polygon(new LinearRing(coords.ToArray()));
                        featureLayer.AddFeature(new NetTopologySuite.Features.Feature(surface, new AttributesTable()));
                    }
                    else _logs.AddLog("点数量必须大于2个才可以生成面对象，已跳过", LogLevel.Warning);
                }

                // The collection always holds this one layer, even when it has no features.
                FeatureLayerCollection featureLayerCollection = new FeatureLayerCollection()
                {
                    FeatureLayers = new List<FeatureLayer>() { featureLayer }
                };

                return featureLayerCollection;
            }
        }
        /// <summary>
        /// 获取文本格式文件的行数
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        private int GetRowCount(string FilePath)
        {
            // Counts the pieces split on '\n', which can exceed the lines ReadLine returns:
            // "a\nb\n" gives 3 pieces for 2 lines, so progress then ends at 2/3.
            using (StreamReader sr = new StreamReader(FilePath, Encoding.Default))
            {
                var strs = sr.ReadToEnd().Split('\n');
                return strs.Length;
            }
        }
    }
}
