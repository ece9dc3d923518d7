using ProjNet.CoordinateSystems;
using VeldaVia.Coord;
using OSGeo.GDAL;
using System;
using System.Collections.Generic;

namespace VeldaVia.IO
{
    /// <summary>
    /// 目标文件格式客户端通用接口
    /// </summary>
    public interface IWriter
    {

        /// <summary>
        /// 写入进度事件
        /// </summary>
        event ProgressEventHandler Progress;

        /// <summary>
        /// 状态集合
        /// </summary>
        LogCollection Logs { get; }

        /// <summary>
        /// 写入地理特征集合为目标格式文件
        /// </summary>
        FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null);

        /// <summary>
        /// 写入地理栅格为目标格式文件
        /// </summary> 
        Dataset Write(string filePath, string sourceRasterFile, CoordTrans coordTrans = null);

        /// <summary>
        /// 合并地理栅格后写入目标文件中
        /// </summary>
        Dataset Merge(string targetFilePath, List<string> sourceFilePaths, CoordTrans coordTrans = null);

        
    }
}
