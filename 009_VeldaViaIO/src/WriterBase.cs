/*
 * Provides the shared base for writers: a progress event, a log collection created for each
 * instance, and helpers for feature IDs, feature counts and coordinate transformation. Its vector,
 * raster and merge entry points throw NotSupportedException until a subclass overrides the one it
 * supports. Format models read Logs after a call to collect what the writer recorded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using VeldaVia.Coord;

using OSGeo.GDAL;

using NetTopologySuite.Features;
namespace VeldaVia.IO
{
    /// <summary>
    /// 输出类的基类
    /// </summary>
    public abstract class WriterBase:IWriter
    {
        /// <summary>
        /// 进度值
        /// </summary>
        public virtual event ProgressEventHandler Progress;

        /// <summary>
        /// Created once in the constructor and not replaced anywhere in this class, so entries
        /// build up across calls on the same writer unless a subclass resets them.
        /// </summary>
        protected LogCollection _logs;

        /// <summary>
        /// 日志
        /// </summary>
        public LogCollection Logs
        {
            get { return _logs; }
        }

        public WriterBase()
        {
            _logs = new LogCollection();
        }

        /// <summary>
        /// 获取要素ID
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        protected string GetFeatureID(IFeature feature)
        {
            // Uses the first attribute value as the ID, whatever that attribute is named. A
            // feature with no attributes yields an empty string.
            string id = string.Empty;
            if (feature.Attributes.Count > 0)
                id = feature.Attributes.GetValues()[0].ToString();
            return id;
        }

        /// <summary>
        /// 获取总数
        /// </summary>
        /// <param name="featureLayerCollection"></param>
        /// <returns></returns>
        protected float GetTotalCount(FeatureLayerCollection featureLayerCollection)
        {
            // Layers without a geometry type are left out. Example: layers of 3 and 5 features
            // that have geometry types, plus a layer of 10 without one, give a total of 8.
            float totalCount = 0f;

            foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
            {
                if (featureLayer.GeometryType.HasValue)
                {
                    totalCount +=  featureLayer.Features.Length;
                }
            }
            return totalCount;
        }

        #region IWriter 成员

        /// <summary>
        /// 写入矢量数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public virtual FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection,
            CoordTrans coordTrans = null)
        {
            // Subclasses that write vector data override this; calling it on a writer that does
            // not override it throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 写入栅格数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="sourceRasterFile"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public virtual Dataset Write(string filePath, string sourceRasterFile, CoordTrans coordTrans = null)
        {
            // Raster writers override this overload. Like the vector overload and Merge, it throws
            // unless a subclass overrides it.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 合并多个栅格数据集
        /// </summary>
        /// <param name="targetFilePath"></param>
        /// <param name="sourceFilePaths"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public virtual Dataset Merge(string targetFilePath, List<string> sourceFilePaths, CoordTrans coordTrans = null)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// 转换坐标
        /// </summary>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        protected virtual FeatureLayerCollection TransCoord(FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans)
        {
            // Delegates to the collection's own TransCoord. It is virtual, so a writer can change
            // how coordinates are transformed before writing.
            return featureLayerCollection.TransCoord(coordTrans);
        }
        
        #endregion
    }
}
