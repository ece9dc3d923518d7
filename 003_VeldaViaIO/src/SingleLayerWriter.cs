/*
 * Checks the target path and the layer collection, creates the target folder only when it is
 * missing and more than one layer will be written, clears the inherited log, then passes the
 * collection and the characters not allowed in file names to Common.DealSpecialChar. The same
 * collection object is returned.
 */
using System;
using System.IO;
using VeldaVia.Coord;

namespace VeldaVia.IO
{
    /// <summary>
    /// 数据单层写操作类
    /// </summary>
    public class SingleLayerWriter : WriterBase
    {
        /// <summary>
        /// 执行写操作
        /// </summary>
        /// <param name="filePath">写数据文件夹</param>
        /// <param name="featureLayerCollection">图层数据集</param>
        /// <param name="coordTrans">写数据坐标系转换(选填)</param>
        /// <returns>处理后的图层数据集</returns>      
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException("filePath");

            if (featureLayerCollection == null || featureLayerCollection.FeatureLayers == null)
                throw new ArgumentNullException("featureLayerCollection");

            // With one layer or none, no folder is created here even when the path does not exist.
            if (!Directory.Exists(filePath) && featureLayerCollection.FeatureLayers.Count > 1)
            {
                Directory.CreateDirectory(filePath);
            }

            // Clearing happens after validation, so a call rejected by the checks above leaves the
            // previous log in place.
            _logs.Clear();
            
            // 文件名中不允许的字符
            char[] invalidChars = new char[] { '<', '>', '/', '\\', '"', ':', '?', '*', '|' };

            Common.DealSpecialChar(featureLayerCollection, invalidChars);

            return featureLayerCollection;

        }
    }
}
