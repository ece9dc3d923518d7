/*
 * Turns GeoJSON text into a FeatureLayerCollection, splitting the features into one layer per
 * geometry type. The file overload reads the whole file and reports progress only at 0 and 1. The
 * dictionary overload merges the layers of each entry. All paths go through Read(name, json),
 * which does the parsing and grouping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.IO;

namespace VeldaVia.IO
{
    /// <summary>
    /// GeoJSON格式数据读取器
    /// </summary>
    public class GeoJSONReader : ReaderBase
    {
        /// <summary>
        /// 进度报告对象
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 读取GeoJSON文件
        /// 
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>要素图层集合</returns>
        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException("GeoJSON文件不存在", filePath);
            _logs.Clear();

            Progress?.Invoke(filePath, new ProgressEventArgs(0));
            // The layer name comes from the file name without its extension.
            var result = this.Read(Path.GetFileNameWithoutExtension(filePath), File.ReadAllText(filePath));
            Progress?.Invoke(filePath, new ProgressEventArgs(1));
            return result;
        }

        /// <summary>
        /// 读取多个GeoJSON文本（键为图层名称）
        /// </summary>
        public FeatureLayerCollection Read(Dictionary<string, string> jsonFeatureLayers)
        {
            FeatureLayerCollection featureLayerCollection = new FeatureLayerCollection();

            foreach (KeyValuePair<string, string> item in jsonFeatureLayers)
            {
                string layerName = item.Key;
                string json = item.Value;
                // Each key becomes the base layer name for its JSON text, and the resulting layers
                // are appended to one collection.
                featureLayerCollection.AddRange(this.Read(layerName, json));
            }

            return featureLayerCollection;
        }

        /// <summary>
        /// 读取GeoJSON文本
        /// </summary>
        public FeatureLayerCollection Read(string name, string json)
        {
            var reader = new NetTopologySuite.IO.GeoJsonReader();
            var featureCollection = reader.Read<NetTopologySuite.Features.FeatureCollection>(json);
            // An empty collection is parsed a second time as a single Feature, and that Feature is
            // kept only if it has a geometry.
            if (featureCollection != null && featureCollection.Count == 0)
            {
                //因为要找具有Features=[],属性的GeoJSON,但是NetTopologySuite.IO中的GeoJSON做了转换，如果字段属性只包含Features数组，则返回new FeatureCollection()对象
                var geoFeature = reader.Read<NetTopologySuite.Features.Feature>(json);
                if (geoFeature != null && geoFeature.Geometry != null) featureCollection.Add(geoFeature);
            }

            var result = new FeatureLayerCollection();
            if (featureCollection != null && featureCollection.Count > 0)
            {
                // Features without a geometry are dropped before grouping by OGC geometry type.
                var groupGroup = featureCollection.Where(f => f.Geometry != null).GroupBy(f => f.Geometry.OgcGeometryType);
                var gCount = groupGroup.Count();
                if (gCount > 0)
                {
                    foreach (var gg in groupGroup)
                    {
                        if (gg == null || gg.Count() == 0) continue;
                        var layerName = name;
                        // The type suffix is added only when there is more than one group, e.g.
                        // "roads" with lines and points gives "roads-LineString" and
                        // "roads-Point".
                        if (gCount > 1) layerName = layerName + "-" + gg.FirstOrDefault().Geometry.OgcGeometryType.ToString();
                        // Common.CreateFeatureLayer builds the layer from the group and records
                        // its problems in _logs.
                        var layer = Common.CreateFeatureLayer(layerName, gg, _logs);
                        result.FeatureLayers.Add(layer);
                    }
                }
            }

            // An empty collection is returned when nothing with a geometry was parsed.
            return result;
        }
    }
}
