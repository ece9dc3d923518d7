/*
 * Writes each feature layer of a collection as GeoJSON text, either to disk with one file per
 * layer or in memory keyed by layer name. The disk overload runs the base Write, picks a target
 * folder or file, applies the coordinate transform, then serialises each layer with
 * NetTopologySuite's GeoJsonWriter. It logs each step and raises progress 0 before and 1 after
 * every layer. The _path field carries the current layer's target from path building into the
 * write, the log entries and the progress events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using VeldaVia.Coord;

namespace VeldaVia.IO
{
    /// <summary>
    /// GeoJson 格式写出类
    /// 通过调用此类对象的 Write 将FeatureLayerCollections写到文件夹或文件
    /// </summary>
    public class GeoJSONWriter : SingleLayerWriter
    {
        /// <summary>
        /// Only chooses the file extension, ".Geojson" when true and ".json" otherwise; the text
        /// written is GeoJSON either way.
        /// </summary>
        private bool _isGeoJson = false;
        /// <summary>
        /// Backing delegate for Progress; it is null until a handler is added and again after the
        /// last one is removed, so callers check it before invoking.
        /// </summary>
        private event ProgressEventHandler ProgressHandler;
        private string _path = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="extIsGeoJson">如果是TRUE，输出为GeoJSON，否则输出为JSON</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GeoJSONWriter(bool extIsGeoJson = false)
        {
            _isGeoJson = extIsGeoJson;

        }

        /// <summary>
        /// 进度事件
        /// </summary>
        public override event ProgressEventHandler Progress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                ProgressHandler = (ProgressEventHandler)System.Delegate.Combine(ProgressHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                ProgressHandler = (ProgressEventHandler)Delegate.Remove(ProgressHandler, value);
            }
        }

        /// <summary>
        /// 保存FeatureLayerCollection
        /// </summary>
        /// <param name="filePath">要保存的文件夹或文件名称。如果filePath为文件名，若FeatureLayer的LayerName为空则将FeatureLayerCollections保存到filePath指定的位置；如果FeatureLayer的LayerName不为空则保存到filePath的上一级目录</param>
        /// <param name="featureLayerCollection">要保存的图层集合</param>
        /// <param name="coordTrans">是否要按指定的坐标转换</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            // An existing directory with a non-empty collection Name gets a subfolder of that
            // name, created on demand: "out" with Name "city" becomes "out/city", using the
            // platform separator.
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath = filePath + Path.DirectorySeparatorChar + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);
                }
            }

            // SavePath is recorded before the transform, so the returned collection carries the
            // folder or file it was written to.
            featureLayerCollection.SavePath = filePath;

            // The transformed collection replaces the local reference; it is what gets serialised
            // and returned.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            var writer = new GeoJsonWriter();

            foreach (var feaLayer in featureLayerCollection.FeatureLayers)
            {
                // A layer without a geometry type is logged as an error and skipped, with no
                // progress events raised for it.
                if (!feaLayer.GeometryType.HasValue)
                {
                    _logs.AddLog("FeatureLayer[" + feaLayer.LayerName + "] 的 GeometryType 为空，无法处理！", LogLevel.Error);
                    continue;
                }
                
                string layerPath = null;

                // In folder mode each layer gets its own file named after the layer: "out/city"
                // plus layer "roads" gives "out/city/roads.json", or "out/city/roads.Geojson" when
                // _isGeoJson is true.
                if (Directory.Exists(filePath))
                {
                    layerPath = filePath + Path.DirectorySeparatorChar + feaLayer.LayerName;
                    if (_isGeoJson)
                        _path = layerPath + ".Geojson";
                    else
                        _path = layerPath + ".json";
                }
                else
                {
                    // This assumes filePath contains a directory separator. Without one,
                    // LastIndexOf returns -1 and Remove throws.
                    layerPath = filePath.Remove(filePath.LastIndexOf(Path.DirectorySeparatorChar));
                    _path = filePath;
                }

                // Progress 0 marks the start of this layer; the same path is reported again with 1
                // after the write, whether or not it succeeded.
                if (ProgressHandler != null)
                    ProgressHandler(_path, new ProgressEventArgs(0, 0, 0));

                _logs.AddLog("开始写图层[" + _path + "]", LogLevel.Info);

                // A failed write is logged and the loop moves on, so one bad layer does not stop
                // the rest.
                try
                {
                    var featureCollection = new FeatureCollection(new Collection<IFeature>(feaLayer.Features));
                    System.IO.File.WriteAllText(_path, writer.Write(featureCollection));

                    // SavePath and the success message are set only when the write above succeeded.
                    feaLayer.SavePath = _path;
                    _logs.AddLog("已成功输出到[" + _path + "]", LogLevel.Info);
                }
                catch (Exception ex)
                {
                    _logs.AddLog("FeatureLayer 写入失败！", ex, LogLevel.Error);
                }

                if (ProgressHandler != null)
                    ProgressHandler(_path, new ProgressEventArgs(1, 0, 0));
            }

            return featureLayerCollection;
        }

        /// <summary>
        /// 将每个图层写为GeoJSON文本（键为图层名称）
        /// </summary>
        public Dictionary<string, string> Write(FeatureLayerCollection featureLayerCollection)
        {
            // Unlike the file overload, this one skips base.Write, the coordinate transform and
            // the GeometryType check, and serialises every layer as it stands.
            GeoJsonWriter geoJsonWriter = new GeoJsonWriter();

            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (var item in featureLayerCollection.FeatureLayers)
            {
                FeatureCollection featureCollection = new FeatureCollection(new Collection<IFeature>(item.Features));
                // Dictionary.Add throws on a repeated or null layer name, so layer names must be
                // unique and non-null here.
                result.Add(item.LayerName, geoJsonWriter.Write(featureCollection));
            }

            return result;
        }
    }
}
