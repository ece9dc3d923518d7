/*
 * Base for raster format models: it flags the model as a raster file and wraps the reader's and
 * writer's raster operations in per-call logging. ReadRaster returns the dataset from
 * Reader.ReadRaster, or null if that throws. WriteRaster and MergeRaster return true or false and
 * store the writer's dataset in _writedRaster, exposed as WritedRaster. Every operation replaces
 * its read or write log first, so a log holds only the latest call.
 */
using VeldaVia.Coord;
using OSGeo.GDAL;
using OSGeo.OGR;
using System;
using System.Collections.Generic;
using System.IO;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class RasterFormatModel : FileFormatModel
    {
        /// <summary>
        /// Set by the last successful WriteRaster or MergeRaster; a call that throws leaves the
        /// earlier value in place, and it stays null until one succeeds.
        /// </summary>
        protected Dataset _writedRaster = null;
        public Dataset WritedRaster
        {
            get
            {
                return _writedRaster;
            }
        }

        /// <summary>
        /// Input and output default to enabled; the GIF, IMG, JPEG, PNG, TIF and TIFF models pass
        /// only the first three arguments, so each of them keeps both enabled.
        /// </summary>
        public RasterFormatModel(string name, string @extension, bool isSingleFile, bool isInputEnabled = true, bool isOutputEnabled = true) : base(name, @extension, isSingleFile, isInputEnabled, isOutputEnabled)
        {
            // Set after the base constructor runs, marking every subclass as raster.
            IsRasterFile = true;
        }

        public Dataset ReadRaster(string filePath)
        {
            _readLogs = new LogCollection();
            Dataset ds = null;
            try
            {
                _readLogs.AddLog("开始读取栅格数据: " + filePath, LogLevel.Info);
                ds = this.Reader.ReadRaster(filePath);
            }
            catch (Exception ex)
            {
                // Reader entries come before the error entry, which records the inner exception
                // when one exists.
                _readLogs.AddRange(this.Reader.Logs);

                if (ex.InnerException != null)
                    _readLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _readLogs.AddLog(ex.Message, ex, LogLevel.Error);
            }
            _readLogs.AddLog("读取栅格数据成功: " + filePath, LogLevel.Info);
            return ds;
        }

        /// <summary>
        /// coordTrans defaults to null and is forwarded unchanged to the writer.
        /// </summary>
        public bool WriteRaster(string filePath, string sourceFilePath, CoordTrans coordTrans = null)
        {
            _writeLogs = new LogCollection();
            bool success = false;
            if (!Directory.Exists(filePath))
                _writeLogs.AddLog("输出文件夹不存在: " + filePath, LogLevel.Info);
            try
            {
                // The writer receives the output path, the source raster path and the optional
                // transform; the dataset it returns becomes WritedRaster.
                _writedRaster = this.Writer.Write(filePath, sourceFilePath, coordTrans);
                _writeLogs.AddRange(this.Writer.Logs);
                success = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(this.Writer.Logs);
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                success = false;
            }
            if (!Directory.Exists(filePath))
                _writeLogs.AddLog("输出文件不存在: " + filePath, LogLevel.Info);
            return success;
        }

        /// <summary>
        /// Combines several source rasters into targetFilePath through Writer.Merge; the list is
        /// passed as given, so empty or null lists are left to the writer.
        /// </summary>
        public bool MergeRaster(string targetFilePath, List<string> sourceFilePaths, CoordTrans coordTrans = null)
        {
            _writeLogs = new LogCollection();
            bool success = false;
            // Logged before the writer runs, so it precedes the writer's entries copied in below.
            _writeLogs.AddLog("开始写出栅格数据: " + targetFilePath, LogLevel.Info);
            try
            {
                _writedRaster = this.Writer.Merge(targetFilePath, sourceFilePaths, coordTrans);
                _writeLogs.AddRange(this.Writer.Logs);
                success = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(this.Writer.Logs);
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                success = false;
            }
            _writeLogs.AddLog("写出栅格数据成功: " + targetFilePath, LogLevel.Info);
            return success;
        }
    }
}
