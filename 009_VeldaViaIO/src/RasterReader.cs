/*
 * Opens raster images read-only through GDAL. ReadRaster returns the open dataset to the caller,
 * while ReadInfo opens its own dataset only to parse the coordinate system into the inherited
 * _info field and disposes it afterwards.
 */
using OSGeo.GDAL;
using ProjNet.CoordinateSystems;
using ProjNet.Converters.WellKnownText;

namespace VeldaVia.IO
{
    /// <summary>
    /// 栅格阅读器.
    /// </summary>
    public class RasterReader : ReaderBase
    {
        /// <summary>
        /// 读取进度变化的可委托方法.
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 读取数栅格影像据到GDAL数据集对象.
        /// </summary>
        /// <param name="filePath">文件路径.</param>
        public override Dataset ReadRaster(string filePath)
        {
            _logs.Clear();
            // Progress jumps straight to 1 because opening is the only step.
            if (Progress != null) Progress(filePath, new ProgressEventArgs(1f));
            return Gdal.Open(filePath, Access.GA_ReadOnly);
        }

        /// <summary>
        /// 只读取数栅格影像信息.
        /// 栅格坐标系
        /// </summary>
        /// <param name="filePath">文件路径.</param>
        public override void ReadInfo(string filePath)
        {
            try
            {
                using (Dataset dataset = Gdal.Open(filePath, Access.GA_ReadOnly))
                {
                    string projInfo = dataset.GetProjection();
                    // An image without a projection leaves _info unchanged. Failures in opening or
                    // parsing are logged rather than thrown.
                    if (!string.IsNullOrWhiteSpace(projInfo))
                        _info = CoordinateSystemWktReader.Parse(projInfo);
                }
            }
            catch (System.Exception e)
            {
                _logs.AddLog("国家测绘地理信息局".Tips3_8_0(11), e);
            }
        }
    }
}
