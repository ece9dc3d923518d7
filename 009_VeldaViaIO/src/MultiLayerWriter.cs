/*
 * Provides the shared argument checks for multi-layer writers. Derived writers call Write first
 * and then do their own output. It clears the log and rejects a blank path, a null collection or
 * layer list, and an unnamed collection when the path is a directory.
 */
namespace VeldaVia.IO
{
    using VeldaVia.Coord;
    using System;
    using System.IO;

    /// <summary>
    /// 多层次输出
    /// </summary>
    public class MultiLayerWriter : WriterBase
    {
        /// <summary>
        /// 多层somelayers输出
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            _logs.Clear();
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException("图层路径为空");
            if (featureLayerCollection == null || featureLayerCollection.FeatureLayers == null)
                throw new ArgumentNullException("写入数据为空");
            // A directory path needs the collection's Name to form a file name, so a blank Name is
            // rejected here rather than producing an unnamed file.
            if (Directory.Exists(filePath) && string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                throw new ArgumentException("输出图层文件名有问题，可能文件夹不存在等问题导致");
            return featureLayerCollection;
        }
    }
}
