/*
 * Writes each non-empty layer of a collection to its own TopoJSON file through NetTopologySuite's
 * TopoJsonWriter. Write resolves the target the same way the text writer does. An existing
 * directory, plus a subdirectory named after the collection when it has a name, receives one
 * LayerName.json per layer; any other path is written to directly. Coordinates are transformed
 * first, and the transformed collection is the one written and returned. Each layer reports its
 * own progress of 0 and then 1.
 */
using VeldaVia.Coord;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace VeldaVia.IO
{
    public class TopoJSONWriter : SingleLayerWriter
    {
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// Holds the current layer's target through path selection, logging, writing and progress;
        /// it is overwritten for each layer.
        /// </summary>
        private string _filePath;

        /// <summary>
        /// 写出 TopoJSON
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath += @"\" + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                }
            }

            featureLayerCollection.SavePath = filePath; // 写出目录，多图层有效

            // Layers are written and given SavePath from the collection returned here.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans); // 坐标转换

            // One writer instance serves all layers.
            TopoJsonWriter writer = new TopoJsonWriter();
            foreach (var featureLayer in featureLayerCollection.FeatureLayers)
            {
                // Layers without a geometry type are logged as errors and produce no file.
                if (!featureLayer.GeometryType.HasValue)
                {
                    _logs.AddLog(@"图层“" + featureLayer.LayerName + @"”是数据为空的图层，文件不会保存！", LogLevel.Error);
                    continue;
                } 

                string fileName = null;

                if (Directory.Exists(filePath))
                {
                    fileName = filePath + @"\" + featureLayer.LayerName;
                    _filePath = fileName + @".json";
                }
                else
                {
                    // fileName is computed but not used afterwards; a path without a backslash
                    // leaves it empty.
                    fileName = filePath.LastIndexOf(@"\") >= 0 ? filePath.Remove(filePath.LastIndexOf(@"\")) : string.Empty;
                    _filePath = filePath;
                }
                // Progress passes 0 for both layer index and layer count, so it describes only the
                // current file.
                if (Progress != null) Progress(_filePath, new ProgressEventArgs(0, 0, 0));

                _logs.AddLog("开始写出 TopoJSON 文件：" + _filePath, LogLevel.Middle);
                try
                {
                    // The layer's features are wrapped in a FeatureCollection, serialized to a
                    // string, then written in one call that replaces any existing file.
                    NetTopologySuite.Features.FeatureCollection collection = new NetTopologySuite.Features.FeatureCollection(new Collection<IFeature>(featureLayer.Features));
                    File.WriteAllText(_filePath, writer.Write(collection));
                    featureLayer.SavePath = _filePath;
                }
                catch (Exception exp)
                {
                    // On failure, SavePath stays unset for this layer. The end message and final
                    // progress are still emitted, and the next layer is attempted.
                    _logs.AddLog("TopoJSON 文件写出出现错误", exp, LogLevel.Error);
                }
                _logs.AddLog("结束 TopoJSON 文件写出：" + _filePath, LogLevel.Middle);

                if (Progress != null) Progress(_filePath, new ProgressEventArgs(1, 0, 0));
            }

            return featureLayerCollection;
        }
    }
}
