using System;
using System.Collections.Generic;
using OSGeo.GDAL;
using ProjNet.CoordinateSystems;

namespace VeldaVia.IO
{
    /// <summary>
    /// 读取类的基类
    /// </summary>
    public abstract class ReaderBase : IReader
    {
        /// <summary>
        /// 读取进度事件
        /// </summary>
        public virtual event ProgressEventHandler Progress;

        /// <summary>
        /// 日志
        /// </summary>
        protected LogCollection _logs;

        /// <summary>
        /// 坐标系统
        /// </summary>
        protected IInfo _info;

        public LogCollection Logs
        {
            get { return _logs; }
        }

        public IInfo Info
        {
            get { return _info; }
        }

        public ReaderBase()
        {
            // Created once per reader, so entries persist across calls unless a subclass clears
            // them.
            _logs = new LogCollection();
        }

        #region IReader 成员

        /// <summary>
        /// 读取文件；数据库读取器在这里读取全部图层
        /// </summary>
        public virtual FeatureLayerCollection Read(string filePath)
        {
            // Null layer names request every layer. A subclass that overrides only the
            // two-argument Read gets this overload as well.
            return Read(filePath, null);
        }

        /// <summary>
        /// 读取指定图层（数据库读取器重写）
        /// </summary>
        public virtual FeatureLayerCollection Read(string filePath, List<string> layerNames)
        {
            // Every base operation throws NotSupportedException, so a reader supports only what it
            // overrides.
            throw new NotSupportedException();
        }

        public virtual Dataset ReadRaster(string filePath)
        {
            throw new NotSupportedException();
        }

        public virtual void ReadInfo(string filePath)
        {
            throw new NotSupportedException();
        }

        public virtual List<string> ReadLayerNames(string filePath)
        {
            throw new NotSupportedException();
        }

        public virtual Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string filePath, List<string> layerNames)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
