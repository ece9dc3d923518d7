using ProjNet.CoordinateSystems;
using VeldaVia.Coord;
using OSGeo.GDAL;
using System;
using System.Collections.Generic;

namespace VeldaVia.IO
{
    /// <summary>
    /// 数据源读取客户端接口
    /// </summary>
    public interface IReader
    {
        /// <summary>
        /// 读取进度事件
        /// </summary>
        event ProgressEventHandler Progress;

        /// <summary>
        /// 状态集合
        /// </summary>
        LogCollection Logs { get; }

        /// <summary>
        /// 坐标系统
        /// </summary>
        IInfo Info { get; }

        /// <summary>
        /// 读取数据源文件为地理特征集合
        /// </summary>
        FeatureLayerCollection Read(string filePath);

        /// <summary>
        /// 读取数据源文件为地理特征集合
        /// </summary>
        FeatureLayerCollection Read(string filePath, List<string> layerNames);

        /// <summary>
        /// 读取数据源栅格
        /// </summary>
        Dataset ReadRaster(string filePath);

        /// <summary>
        /// 读取数据源坐标系统信息
        /// </summary>
        void ReadInfo(string filePath);

        /// <summary>
        /// 读取数据图层名称列表
        /// </summary>
        List<string> ReadLayerNames(string filePath);

        /// <summary>
        /// 读取数据图层的自定义信息
        /// </summary>
        Dictionary<string, KeyValuePair<string,int>> ReadLayerInfos(string filePath, List<string> layerNames);
    }
}
