using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using NetTopologySuite.IO;
using NetTopologySuite.Features;

namespace VeldaVia.IO
{
    /// <summary>
    /// TopoJSON格式文件写出
    /// </summary>
    public class TopoJSONWriter : SingleLayerWriter
    {

        /// <summary>
        /// 文件保存进度更新
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 当前输出文件名称
        /// </summary>
        string progressFileName;

        /// <summary>
        /// <para>输出TopoJSON文件或者文件夹，此版本不支持GML全部Geometry类型数据，仅支持点、线、面，2.5D/2.2D。</para>
        /// <para>Output TopoJSON files or folders, this version does not support the type of data Geometry GML, support only to point, line, surface, 2.5D/2.2D.</para>
        /// </summary>
        /// <param name="filePath">文件或文件夹名称，如果未输出不分图层的简单要素，只有文件名称，featureLayerCollection至少应有一个图层，否者异常</param>
        /// <param name="featureLayerCollection">要素集包括多个图层。如果仅是简单要素，则featureLayerCollection.FeatureLayers.Count == 1</param>
        /// <param name="coordTrans">坐标转换对象</param>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);
            #region 分片的集合子文件夹
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath += Path.DirectorySeparatorChar + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                }
            }
            #endregion

            featureLayerCollection.SavePath = filePath;

            // Unlike the other writers, no file counters are kept; progress reports 0 of 0 files.
            featureLayerCollection = this.TransCoord(featureLayerCollection, coordTrans);

            var topoJson = new TopoJsonWriter();
            foreach (FeatureLayer fl in featureLayerCollection.FeatureLayers)
            {
                if (!fl.GeometryType.HasValue)
                {
                    _logs.AddLog("空图层，忽略输出，图层名称 = " + fl.LayerName + "。", LogLevel.Warning);
                    continue;
                }

                string fileName = null;
                if (Directory.Exists(filePath))
                {
                    fileName = filePath + Path.DirectorySeparatorChar + fl.LayerName;
                    this.progressFileName = fileName + ".json";
                }
                else
                {
                    // A path without ".json" is kept whole as fileName;
                    // fileName is never used after this.
                    int extIndex = filePath.LastIndexOf(".json", StringComparison.OrdinalIgnoreCase);
                    fileName = extIndex >= 0 ? filePath.Remove(extIndex) : filePath;
                    this.progressFileName = filePath; //for Progress Event
                }
                // Only start (0) and end (1) progress are raised per layer; TopoJSON gives no
                // finer steps.
                if (this.Progress != null) this.Progress(this.progressFileName, new ProgressEventArgs(0, 0, 0, null));
                _logs.AddLog("开始输出TopoJSON文件，文件名称 = " + this.progressFileName, LogLevel.Info);
                try
                {
                    // The cast needs fl.Features to implement IList<IFeature>; a failure is only
                    // logged.
                    var fc = new FeatureCollection(new Collection<IFeature>((IList<IFeature>)fl.Features));
                    File.WriteAllText(this.progressFileName, topoJson.Write(fc));

                    // SavePath and the completion message are set only when the write above succeeded.
                    fl.SavePath = this.progressFileName;
                    _logs.AddLog("生成TopoJSON文件完成，文件名称 = " + this.progressFileName, LogLevel.Info);
                }
                catch (Exception ex) { _logs.AddLog("读取数据错误，请联系AHTE公司, 软件开发商。", ex, LogLevel.Warning); }

                if (this.Progress != null) this.Progress(this.progressFileName, new ProgressEventArgs(1, 0, 0, null));
            }
            return featureLayerCollection;
        }
    }
}
