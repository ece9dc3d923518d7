/*
 * Writes each layer of a collection as comma-separated text with one "id,X,Y,Z" line per point or
 * vertex, numbers in the invariant culture and a NaN Z written as 0. Write resolves the target
 * folder or file, takes the progress totals, transforms coordinates, then opens one StreamWriter
 * per layer and sends each feature to a helper chosen by its OGC geometry type. Line and polygon
 * helpers number vertices from 1, the point helper takes an id from its caller, and non-point
 * features are followed by an empty line via DWhang. A feature that throws is logged and skipped
 * without stopping the layer.
 */
using GeoAPI.Geometries;
using VeldaVia.Coord;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace VeldaVia.IO
{
    public class DatWriter : SingleLayerWriter
    {

        #region 写矢量图层
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 写矢量图层
        /// </summary>
        /// <param name="filePath">如果是文件路径则写到指定文件路径，若是文件夹路径则生成与原始图层相同名称的Dat文件到指定文件夹下</param>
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
                    // name, created if missing, and each layer then goes to "<layer>.dat" inside
                    // it; with a blank name the layers go straight into the given folder.
                    filePath = filePath + "\\" + featureLayerCollection.Name;                    //如果不传floder就创建一个
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }
            // SavePath records the folder or file as resolved here, before any layer is written.
            featureLayerCollection.SavePath = filePath;

            // currentSumCount runs over the whole collection rather than per layer; it drives the
            // progress fraction, the point ids and the blank-line check below.
            float currentSumCount = 0;  //已完成要素
            float totalcount = 0;
            int num = 0;
            int length = 0;
            // Totals come from the collection as passed, before TransCoord replaces it; progress
            // is currentSumCount / totalcount, so a total of 5 makes the fourth feature report
            // 0.8.
            totalcount = GetTotalCount(featureLayerCollection);
            length = featureLayerCollection.FeatureLayers.Count;

            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                // num counts layers from 1 and is raised before the skip check, so a skipped layer
                // still takes an index in the progress events.
                num++;
                if (featureLayer.GeometryType == null)
                {
                    _logs.AddLog("Invalid NetTopologySuite.Geometries.Geometry of " + featureLayer.LayerName + " skip it.", LogLevel.Warn);
                    continue;
                }
                string layerName = featureLayer.LayerName;
                string fullName = null;
                if (Directory.Exists(filePath))            //如果不传全路径则使用默认的路径
                {
                    fullName = filePath + "\\" + layerName + ".dat";
                }
                else
                {
                    // With a file path every layer targets that same file, and each one opens it
                    // with append set to false.
                    fullName = filePath;
                }
                _logs.AddLog("Start Creating dat file : " + fullName, LogLevel.Info);

                // Text is written in the runtime's default encoding (Encoding.Default).
                using (StreamWriter sw = new StreamWriter(fullName, false, System.Text.Encoding.Default))
                {
                    foreach (IFeature feature in featureLayer.Features)
                    {
                        currentSumCount++;
                        Progress?.Invoke(fullName, new ProgressEventArgs(currentSumCount / totalcount, num, length, null));

                        try
                        {
                            #region 具体的写的过程
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case OgcGeometryType.Point:
                                    // Point features get the running count as their id unless DW
                                    // finds a non-blank NO, and no empty line follows them.
                                    DW(sw, feature.Geometry as IPoint, currentSumCount.ToString());
                                    break;
                                case OgcGeometryType.MultiPoint:
                                    WriteMultiPoint(sw, feature);
                                    // An empty line follows the feature unless the running count
                                    // equals this layer's Features.Length, which in the first
                                    // layer means its last feature.
                                    if (featureLayer.Features.Length != currentSumCount)
                                        DWhang(sw);
                                    break;
                                case OgcGeometryType.LineString:
                                    LineStringDW(sw, feature.Geometry as ILineString);
                                    if (featureLayer.Features.Length != currentSumCount)
                                        DWhang(sw);
                                    break;
                                case OgcGeometryType.MultiLineString:
                                    LineStringMutliDW(sw, feature);
                                    if (featureLayer.Features.Length != currentSumCount)
                                        DWhang(sw);
                                    break;
                                case OgcGeometryType.Polygon:
                                    PolygonDW(sw, feature.Geometry as IPolygon);
                                    if (featureLayer.Features.Length != currentSumCount)
                                        DWhang(sw);
                                    break;
                                case OgcGeometryType.MultiPolygon:
                                    PolygonMutliDW(sw, feature);
                                    if (featureLayer.Features.Length != currentSumCount)
                                        DWhang(sw);
                                    break;
                            }

                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // A failing feature is logged with its id and skipped; lines already
                            // written for it stay in the file and no empty line is added.
                            string uid = GetFeatureID(feature);

                            _logs.AddLog(featureLayer.LayerName, uid, "Output fialed : NetTopologySuite.Geometries.Geometry output error.", ex, LogLevel.Warn);
                        }
                    }

                    // Each layer's SavePath is set once all its features have been written.
                    featureLayer.SavePath = fullName;
                }
                _logs.AddLog("End Creatded Dat File : " + fullName, LogLevel.Info);
            }
            return featureLayerCollection;
        }

        /// <summary>
        /// Dat的写法
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="geo"></param>
        /// <param name="uid"></param>
        private void DW(StreamWriter sw, IPoint geo, string uid)
        {
            if (geo == null)
                return;
            // A NaN Z is set to 0 on the point itself before the line is written.
            if (Double.IsNaN(geo.Z))
            {
                geo.Z = 0;
            }
            Point point = geo as Point;
            if (point != null)
            {
                // When the geometry is a Point with a non-blank NO, that value replaces the id
                // passed in.
                if (!String.IsNullOrWhiteSpace(point.NO))
                    uid = point.NO;
            }
            // Numbers use ToString with the invariant culture, so the decimal separator never
            // clashes with the field delimiter.
            sw.WriteLine(uid + "," + geo.X.ToString(CultureInfo.InvariantCulture) + "," + geo.Y.ToString(CultureInfo.InvariantCulture) + "," + geo.Z.ToString(CultureInfo.InvariantCulture));

        }

        /// <summary>
        /// 写点
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="feature"></param>
        private void WriteMultiPoint(StreamWriter sw, IFeature feature)
        {
            IMultiPoint points = feature.Geometry as IMultiPoint;
            if (points == null)
                return;

            int count = 0;
            foreach (IPoint p in points.Geometries)
            {
                count++;
                // Members are numbered from 1 within each multipoint, so one with three members
                // writes ids 1, 2 and 3 whatever the running feature count is.
                DW(sw, p, count.ToString());
            }
        }

        /// <summary>
        /// 写线
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="lineString"></param>
        private void LineStringDW(StreamWriter sw, ILineString lineString)
        {
            if (lineString == null)
                return;
            int count = 0;
            // Vertices are numbered from 1 per line string; a three-vertex line writes lines
            // starting "1,", "2," and "3,".
            foreach (Coordinate coordinate in lineString.Coordinates)              //Lline 与多边形都用序号开始     
            {
                count++;
                if (double.IsNaN(coordinate.Z))
                {
                    coordinate.Z = 0;
                }
                sw.WriteLine(count.ToString() + "," + coordinate.X.ToString(CultureInfo.InvariantCulture) + "," + coordinate.Y.ToString(CultureInfo.InvariantCulture) + "," + coordinate.Z.ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LineStringMutliDW(StreamWriter sw, IFeature feature)
        {
            IMultiLineString multiLineString = feature.Geometry as IMultiLineString;
            if (multiLineString == null)
                return;
            foreach (ILineString lineString in multiLineString.Geometries)
            {
                // Each part restarts its numbering at 1, and parts are not separated by an empty
                // line.
                LineStringDW(sw, lineString);
            }
        }

        private void PolygonDW(StreamWriter sw, IPolygon polygon)
        {
            if (polygon == null)
                return;
            int count = 0;
            // Every coordinate the polygon reports is written in one numbered run, with no
            // separator inside the polygon.
            foreach (Coordinate coordinate in polygon.Coordinates)
            {
                count++;
                if (double.IsNaN(coordinate.Z))
                {
                    coordinate.Z = 0;
                }
                sw.WriteLine(count.ToString() + "," + coordinate.X.ToString(CultureInfo.InvariantCulture) + "," + coordinate.Y.ToString(CultureInfo.InvariantCulture) + "," + coordinate.Z.ToString(CultureInfo.InvariantCulture));
            }

        }

        private void PolygonMutliDW(StreamWriter sw, IFeature feature)
        {
            IMultiPolygon polygons = feature.Geometry as IMultiPolygon;
            if (polygons == null)
                return;
            // Members are cast to Polygon; a failing cast throws to the catch in Write, which logs
            // the feature.
            foreach (Polygon p in polygons.Geometries)
            {
                PolygonDW(sw, p);
            }
        }

        private void DWhang(StreamWriter sw)
        {
            // This empty line is the only separator between features in the file.
            sw.WriteLine();        //一个字段结束空一行
        }
        #endregion
    }
}
