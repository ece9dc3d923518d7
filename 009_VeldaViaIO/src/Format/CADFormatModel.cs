/*
 * Loads one or more drawing files into a single DxfModel through the CAD reader, and writes a
 * DxfModel back out through the CAD writer. The multi-file read calls the single-file read for
 * each path and keeps the first model that loads as the target. It then clones every later file's
 * entities into that target through one shared clone context. Each single-file read and each write
 * starts a fresh log collection. A read's collection holds the reader's logs, a failed write's
 * holds the writer's logs, and either also records any caught exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// 矢量文件格式：CAD
    /// </summary>
    public class CADFormatModel : FileFormatModel
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="extension"></param>
        /// <param name="isSingleFile"></param>
        /// <param name="isInputEnabled"></param>
        /// <param name="isOutputEnabled"></param>
        public CADFormatModel(string name,string extension,bool isSingleFile,bool isInputEnabled = true, bool isOutputEnabled = true)
            : base(name, extension, isSingleFile,isInputEnabled,isOutputEnabled) { }

        /// <summary>
        /// 读取文件转换为CAD模型
        /// </summary>
        /// <param name="inputPaths"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WW.Cad.Model.DxfModel ReadToDxfModel(string[] inputPaths)
        {
            // Stays null until some file loads, so files that fail before that are skipped and the
            // first readable path becomes the target. An empty array, or paths that all fail,
            // return null.
            WW.Cad.Model.DxfModel tgtModel = null;
            WW.Cad.Model.CloneContext cloneContext = null;
            foreach (string inputPath in inputPaths)
            {
                if (tgtModel == null)
                {
                    tgtModel = ReadToDxfModel(inputPath);
                    if (tgtModel != null)
                    {
                        // One context, tied to the target, serves every later file, so references
                        // cloned from all sources are gathered in one place and resolved together
                        // at the end.
                        cloneContext = new WW.Cad.Model.CloneContext(tgtModel, WW.Cad.Model.ReferenceResolutionType.KeepClonedReferences);
                        // Blocks from later files whose names already exist in the target are
                        // renamed instead of clashing.
                        cloneContext.RenameClashingBlocks = true;
                    }
                }
                else
                {
                    var srcModel = ReadToDxfModel(inputPath);
                    if (srcModel != null && srcModel.Entities != null)
                    {
                        foreach (var entity in srcModel.Entities)
                        {
                            try
                            {
                                tgtModel.Entities.Add((WW.Cad.Model.Entities.DxfEntity)entity.Clone(cloneContext));
                            }
                            catch
                            {
                                // If cloning an entity throws, the original entity object from the
                                // source model is added as it is.
                                tgtModel.Entities.Add(entity);
                            }
                        }
                        srcModel.Dispose();
                    }
                }
            }
            if (tgtModel != null)
            {
                // Runs only after every file has been merged, so references between cloned objects
                // are resolved once over the whole result before the handles are reset.
                cloneContext.ResolveReferences();
                tgtModel.ResetHandles();
            }
            return tgtModel;
        }

        /// <summary>
        /// 读取文件转换为CAD模型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WW.Cad.Model.DxfModel ReadToDxfModel(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("The file does not exist.", filePath);

            // Each call replaces the read logs, so after the multi-file read they describe only
            // the last path read.
            _readLogs = new LogCollection();
            WW.Cad.Model.DxfModel cadModel = null;
            _readLogs.AddLog("开始读取：" + filePath, LogLevel.Info);
            try
            {
                CadReader cadReader = Reader as CadReader;
                cadModel = cadReader.ReadToDxfModel(filePath);

                _readLogs.AddRange(Reader.Logs);
            }
            catch (Exception e)
            {
                // On failure, the reader's logs are kept and the exception is recorded as a
                // warning, preferring its inner exception. The method then returns null instead of
                // throwing.
                _readLogs.AddRange(Reader.Logs);
                if (e.InnerException != null)
                    _readLogs.AddLog(e.Message, e.InnerException, LogLevel.Warning);
                else
                    _readLogs.AddLog(e.Message, e, LogLevel.Warning);
            }
            _readLogs.AddLog("结束读取：" + filePath, LogLevel.Info);
            return cadModel;
        }

        /// <summary>
        /// 写入文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="model"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteDxfModel(string filePath, WW.Cad.Model.DxfModel model, Coord.CoordTrans coordTrans = null)
        {
            _writeLogs = new LogCollection();

            bool isWriteSuccess = false;
            try
            {
                CadWriter cadWriter = Writer as CadWriter;
                // Success means only that Write returned without throwing; on that path the
                // writer's logs are not copied into the write logs.
                cadWriter.Write(filePath, model, coordTrans);

                isWriteSuccess = true;
            }
            catch (Exception e)
            {
                _writeLogs.AddRange(Writer.Logs);

                if (e.InnerException != null)
                    _writeLogs.AddLog(e.Message, e.InnerException, LogLevel.Warning);
                else
                    _writeLogs.AddLog(e.Message, e, LogLevel.Warning);
                isWriteSuccess = false;
            }
            return isWriteSuccess;
        }
    }
}
