/*
 * Opens raster files through GDAL, either as a read-only dataset handed to the caller or only to
 * read their projection into _info as a ProjNet coordinate system.
 */
using System;

using OSGeo.GDAL;
using OSGeo.OSR;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;

namespace VeldaVia.IO
{
    public class RasterReader : ReaderBase
    {
        public override event ProgressEventHandler Progress;
        #region 构造方法
        public RasterReader() : base() { }
        #endregion

        /// <summary>
        /// Progress is reported as complete before the file is opened. The dataset is returned
        /// undisposed, so the caller owns it and must dispose it.
        /// </summary>
        public override Dataset ReadRaster(string filePath)
        {
            _logs.Clear();
            if (Progress != null)
                Progress(filePath, new ProgressEventArgs(1, 0, 0, null));

            // Registers GDAL's drivers so Open can recognize the format, and this runs on every
            // read.
            Gdal.AllRegister();
            var ds = Gdal.Open(filePath, Access.GA_ReadOnly);
            return ds;
        }

        /// <summary>
        /// If the projection is blank, _info keeps whatever it held, and any open or parse failure
        /// is logged rather than thrown.
        /// </summary>
        public override void ReadInfo(string filePath)
        {
            try
            {
                Gdal.AllRegister();
                using (Dataset ds = Gdal.Open(filePath, Access.GA_ReadOnly))
                {
                    var prj = ds.GetProjection();
                    if (!string.IsNullOrWhiteSpace(prj))
                        _info = ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(prj);
                }
            }
            catch (Exception ex)
            {
                _logs.AddLog("获取栅格影像坐标系失败。", ex, LogLevel.Error);
            }
        }
    }
}
