/*
 * Writes feature layers as comma-separated text files of five columns: point number, an empty
 * code, X, Y and height, the layout DatReader parses. Write resolves the target path and
 * transforms coordinates through TransCoord with the given coordTrans. It then writes each layer
 * to its own file, dispatching each feature by geometry type to a writer that emits one row per
 * point or vertex. Line, polygon and multi features are separated by blank lines, which the reader
 * skips. A failure in one feature is logged and writing moves on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using VeldaVia.Coord;
using VeldaVia.IO.Base;
using NetTopologySuite.Geometries;
using Point = NetTopologySuite.Geometries.Point;
using NetTopologySuite.Features;

namespace VeldaVia.IO
{/// <summary>
 /// Dat文件输出器
 /// </summary>
    public class DatWriter : SingleLayerWriter
    {
        public override event ProgressEventHandler Progress;
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);
            // When filePath is an existing folder and the collection has a name, output goes into
            // a subfolder of that name, created if needed.
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath = filePath + Path.DirectorySeparatorChar + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }
            // SavePath records the resolved folder or file before any layer is written.
            featureLayerCollection.SavePath = filePath;
            float pointCount = 0;
            float totalCount = 0;
            int filePathIndex = 0;
            int totalFilePath = 0;
            // Totals are taken before TransCoord, which may return a different collection;
            // totalCount feeds the progress fraction and totalFilePath the file total.
            totalCount = GetTotalCount(featureLayerCollection);
            totalFilePath = featureLayerCollection.FeatureLayers.Count;
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
            foreach (var layer in featureLayerCollection.FeatureLayers)
            {
                filePathIndex++;
                // Layers with no geometry type are skipped with a warning but have already
                // advanced filePathIndex, so the index reported in progress counts them.
                if (!layer.GeometryType.HasValue)
                {
                    _logs.AddLog("本图层坐标为未知类型坐标，暂不支持导出该图层为dat文件。" + layer.LayerName + "的数据将丢弃但其他图层正常导出。", LogLevel.Warning);
                    continue;
                }
                string layerName = layer.LayerName;
                string eachFilePath = null;
                // A folder target gives one file per layer, named after the layer; any other path
                // is treated as the file itself.
                if (Directory.Exists(filePath))
                {
                    eachFilePath = filePath + Path.DirectorySeparatorChar + layerName + ".dat";
                }
                else
                {
                    eachFilePath = filePath;
                }
                _logs.AddLog("开始写入" + eachFilePath, LogLevel.Info);
                // With append set to false, an existing file at this path is overwritten.
                using (var sw = new StreamWriter(eachFilePath, false, Encoding.Default))
                {
                    foreach (var feature in layer.Features)
                    {
                        // pointCount counts features, not vertices, and keeps running across
                        // layers; it is the progress numerator and the fallback number for single
                        // points.
                        pointCount++;
                        Progress?.Invoke(eachFilePath, new ProgressEventArgs(pointCount / totalCount, filePathIndex, totalFilePath));
                        try
                        {
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case OgcGeometryType.Point:
                                    // Single points get no blank line, so consecutive point
                                    // features form one continuous list of rows.
                                    WritePoint(sw, feature.Geometry as Point, pointCount.ToString());
                                    break;
                                case OgcGeometryType.MultiPoint:
                                    WriteMultiPoint(sw, feature);
                                    // The blank line is skipped when the running feature count
                                    // equals this layer's feature count. For example, in a single
                                    // three-feature layer, features 1 and 2 are followed by a
                                    // blank line and feature 3 is not.
                                    if (layer.Features.Length != pointCount)
                                        AddEmptyLine(sw);
                                    break;
                                case OgcGeometryType.LineString:
                                    WriteLineString(sw, feature.Geometry as LineString);
                                    if (layer.Features.Length != pointCount)
                                        AddEmptyLine(sw);
                                    break;
                                case OgcGeometryType.MultiLineString:
                                    WriteMultiLineString(sw, feature);
                                    if (layer.Features.Length != pointCount)
                                        AddEmptyLine(sw);
                                    break;
                                case OgcGeometryType.Polygon:
                                    WritePolygon(sw, feature.Geometry as Polygon);
                                    if (layer.Features.Length != pointCount)
                                        AddEmptyLine(sw);
                                    break;
                                case OgcGeometryType.MultiPolygon:
                                    WriteMultiPolygon(sw, feature);
                                    if (layer.Features.Length != pointCount)
                                        AddEmptyLine(sw);
                                    break;
                                // Other geometry types, such as GeometryCollection, write nothing
                                // but still count toward progress.
                                default:
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {

                            // The failing feature is logged with its ID and the loop continues;
                            // any rows it wrote before failing stay in the file.
                            string featureId = GetFeatureID(feature);
                            _logs.AddLog(layer.LayerName, featureId, "写入要素失败：", ex, LogLevel.Warning);
                        }
                    }
                    // Each written layer records the path of its own file.
                    layer.SavePath = eachFilePath;
                }
                _logs.AddLog("导出文件成功：" + eachFilePath, LogLevel.Info);
            }
            return featureLayerCollection;
        }
        /// <summary>
        /// 写点
        /// </summary>
        private void WritePoint(StreamWriter sw, Point point, string pointNO)
        {
            // A null point, as from a failed cast at the caller, writes nothing.
            if (point == null)
                return;
            // A missing height is written as 0.
            double z = double.IsNaN(point.Z) ? 0 : point.Z;
            Point p = point as Point;
            if (p != null)
            {
                // The point's own NO wins over the number passed in. Example: NO "A1", X 100.5, Y
                // 200 and no height produce "A1,,100.5,200,0".
                if (!string.IsNullOrWhiteSpace(p.NO))
                    pointNO = p.NO;
            }
            // Output has the five columns the DAT reader reads: number, an empty code, X, Y and
            // height; numbers use the invariant culture format, so a decimal comma never clashes
            // with the field delimiter.
            sw.WriteLine(pointNO + ",," + point.X.ToString(CultureInfo.InvariantCulture) + "," + point.Y.ToString(CultureInfo.InvariantCulture) + "," + z.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// 写MultiPoint
        /// </summary>
        private void WriteMultiPoint(StreamWriter sw, IFeature feature)
        {
            var multiPoint = feature.Geometry as MultiPoint;
            if (multiPoint == null)
                return;
            // Member points are numbered from 1 within each multipoint unless a member carries its
            // own NO, and no blank line separates them.
            var index = 0;
            foreach (Point point in multiPoint.Geometries)
            {
                index++;
                WritePoint(sw, point, index.ToString());
            }
        }
        /// <summary>
        /// 写LineString
        /// </summary>
        private void WriteLineString(StreamWriter sw, LineString lineString)
        {
            if (lineString == null)
                return;

            // One row per vertex, with any point numbers the source had replaced by the position
            // along the line.
            var index = 0;
            foreach (var coordinate in lineString.Coordinates)
            {
                index++;
                // Coordinates are numbered from 1 within each line, and a NaN height is written as 0.
                double z = double.IsNaN(coordinate.Z) ? 0 : coordinate.Z;
                sw.WriteLine(index.ToString() + ",," + coordinate.X.ToString(CultureInfo.InvariantCulture) + "," + coordinate.Y.ToString(CultureInfo.InvariantCulture) + "," + z.ToString(CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// 写MultiLineString
        /// </summary>
        private void WriteMultiLineString(StreamWriter sw, IFeature feature)
        {
            var multiLineString = feature.Geometry as MultiLineString;
            if (multiLineString == null)
                return;
            // Parts are written back to back without a blank line, each renumbered from 1, so the
            // output does not mark where one part ends.
            foreach (LineString lineString in multiLineString.Geometries)
            {
                WriteLineString(sw, lineString);
            }
        }
        /// <summary>
        /// 写Polygon
        /// </summary>
        private void WritePolygon(StreamWriter sw, Polygon polygon)
        {
            if (polygon == null)
                return;
            var index = 0;
            // Polygon.Coordinates lists the shell and then any holes, each with its closing
            // vertex, so a square without holes yields five rows numbered 1 to 5. When read back
            // as a polygon, the repeated first point means no extra closing point is added.
            foreach (var coordinate in polygon.Coordinates)
            {
                index++;
                double z = double.IsNaN(coordinate.Z) ? 0 : coordinate.Z;
                sw.WriteLine(index.ToString() + ",," + coordinate.X.ToString(CultureInfo.InvariantCulture) + "," + coordinate.Y.ToString(CultureInfo.InvariantCulture) + "," + z.ToString(CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// 写MultiPolygon
        /// </summary>
        private void WriteMultiPolygon(StreamWriter sw, IFeature feature)
        {
            var multiPolygon = feature.Geometry as MultiPolygon;
            if (multiPolygon == null)
                return;
            // Polygons follow one another directly, with numbering restarting at 1 for each.
            foreach (Polygon polygon in multiPolygon.Geometries)
            {
                WritePolygon(sw, polygon);
            }
        }
        /// <summary>
        /// 添加空行
        /// </summary>
        private void AddEmptyLine(StreamWriter sw)
        {
            // When read, a blank row splits into no fields, so DatReader drops it with a warning.
            sw.WriteLine("");
        }
    }
}
