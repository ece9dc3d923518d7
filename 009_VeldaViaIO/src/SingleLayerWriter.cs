/*
 * Validates the arguments shared by the single-layer writers: a blank path or a missing collection
 * or layer list throws, and more than one layer is rejected unless the path is an existing folder.
 * It then clears the log and passes the collection, together with a set of characters not allowed
 * in file names, to Common.DealSpecialChar; derived writers call it first.
 */
using System;
using System.IO;
using NetTopologySuite.Geometries;
using VeldaVia.Coord;

namespace VeldaVia.IO
{
    /// <summary>
    /// 单图层文件写基类
    /// </summary>
    public class SingleLayerWriter : WriterBase
    {
        /// <summary>
        /// 写文件，覆盖原文件
        /// </summary>
        /// <param name="filePath">输出文件名全名</param>
        /// <param name="featureLayerCollection">要素图层，本类仅使用第一个图层数据</param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentNullException("文件名不能为空，filePath = ");

            if (featureLayerCollection == null || featureLayerCollection.FeatureLayers == null)
                throw new ArgumentNullException("featureLayerCollection不能为null!");

            // Several layers are accepted only when each can go to its own file inside an existing
            // folder.
            if (!Directory.Exists(filePath) && featureLayerCollection.FeatureLayers.Count > 1)
                throw new ArgumentException("仅包含单一图层的数据格式，要素集中不允许有多个图层存在，featureLayerCollection.FeatureLayers.Count = ");

            _logs.Clear();
            char[] ans = { '<', '>', '/', '\\', '"', ':', '?', '*', '|' };
            Common.DealSpecialChar(featureLayerCollection, ans);
            return featureLayerCollection;
        }
    }
}
