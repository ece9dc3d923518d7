/*
 * Exports either a FeatureLayerCollection or an existing DxfModel to one CAD file, DXF or DWG as
 * chosen at construction. For a collection it resolves the target file, transforms coordinates
 * through TransCoord, has FeatureLayerDxfExporter build a DxfModel, copies the exporter's log into
 * _logs, writes the model with DxfWriter or DwgWriter and then disposes it. For a model it
 * converts each entity in place through DxfCoordinateConverter when a CoordTrans is given, then
 * writes and disposes the model passed in. The exporter's progress events are re-raised with the
 * output path as sender.
 */
using VeldaVia.Coord;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WW.Cad.IO;
using WW.Cad.Model;
using CadCoordinateTransform;
using Conversion;

namespace VeldaVia.IO
{
    /// <summary>
    /// Cad转换类
    /// </summary>
    public class CadWriter : MultiLayerWriter
    {
        #region 私有字段
        /// <summary>
        /// 是否是dxf格式
        /// </summary>
        private bool _isDxf;
        /// <summary>
        /// Cad文件后缀
        /// </summary>
        private string _fileExtension;
        /// <summary>
        /// 输出文件完整路径
        /// </summary>
        private string _fullFilePath;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isDxf">是不是Dxf格式</param>
        public CadWriter(bool isDxf = false)
        {
            // _isDxf is fixed for the writer's lifetime and picks both the extension used for
            // folder targets and whether DxfWriter or DwgWriter writes the file.
            _isDxf = isDxf;

            if (_isDxf)
                _fileExtension = ".dxf";
            else
                _fileExtension = ".dwg";
        }
        #endregion

        #region 公有方法
        #region 写矢量图层
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 写矢量图层
        /// </summary>
        /// <param name="filePath">如果是文件路径则写到指定文件路径，若是文件夹路径则生成与原始图层相同的Dxf文件到文件路径指定的文件夹下</param>
        /// <param name="featureLayerCollection">待写的FeatureLayerCollection</param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);

            // A folder path gets a file named after the collection, each character not allowed in
            // a file name made "_"; an existing file there is overwritten, unlike the model
            // overload, which picks a unique name.
            if (Directory.Exists(filePath))
            {
                // For example, a collection named "roads/2" written to a folder by a DWG writer
                // gives "roads_2.dwg" there; the name is taken before DealSpecialChar runs on the
                // collection below.
                _fullFilePath = Path.Combine(filePath, string.Join("_", featureLayerCollection.Name.Split(Path.GetInvalidFileNameChars())) + _fileExtension);
            }
            else
            {
                _fullFilePath = filePath;
            }

            featureLayerCollection.SavePath = _fullFilePath;

            //过滤文件名中的特殊字符
            var chars = new char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' };
            Common.DealSpecialChar(featureLayerCollection, chars);

            FeatureLayerDxfExporter convertor = new FeatureLayerDxfExporter();
            // ConvertProgress reads _fullFilePath, so the path has to be resolved above before
            // BuildModel raises any progress.
            convertor.Progress += new ProgressEventHandler(ConvertProgress);

            DxfModel dxfModel = null;

            // The collection returned by TransCoord, not the argument, is what gets built into the
            // model and returned to the caller.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            dxfModel = convertor.BuildModel(featureLayerCollection);

            _logs.AddRange(convertor.GetLog());

            if (_isDxf)
                DxfWriter.Write(_fullFilePath, dxfModel);
            else
                DwgWriter.Write(_fullFilePath, dxfModel);

            // The built model is disposed right after writing; only the collection leaves this
            // method.
            dxfModel.Dispose();

            return featureLayerCollection;
        }

        /// <summary>
        /// 矢量图层转换进度事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ConvertProgress(object sender, ProgressEventArgs args)
        {
            Progress?.Invoke(_fullFilePath, args);
        }
        #endregion

        #region 写Model
        /// <summary>
        /// 写Model
        /// </summary>
        /// <param name="filePath">如果是文件路径则写到指定文件路径，若是文件夹路径则生成与原始图层相同的Dxf文件到文件路径指定的文件夹下</param>
        /// <param name="model">待写的DxfModel</param>
        public void Write(string filePath, DxfModel model, CoordTrans coordTrans = null)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException(nameof(filePath));
            // This overload does not call base.Write, so it clears _logs itself and logs from an
            // earlier write are dropped.
            _logs.Clear();

            if (Directory.Exists(filePath))
            {
                // For example, a model whose Filename is "plan.dxf" written by a DWG writer to a
                // folder becomes "plan.dwg" there, before GetUniqueFilePath is applied.
                filePath = Path.Combine(filePath, Path.GetFileNameWithoutExtension(model.Filename) + _fileExtension);
                filePath = Common.GetUniqueFilePath(filePath);
            }
            _logs.AddLog("Start Writing Cad Model Data : " + filePath, LogLevel.Info);

            //坐标转换
            if (coordTrans != null)
            {
                var transformer = new DxfCoordinateConverter(coordTrans);
                for (int i = 0; i < model.Entities.Count; i++)
                {
                    // Entities are replaced by index, and progress is (i + 1) / Count: 4 entities
                    // report 0.25, 0.5, 0.75 and 1. An empty entity list raises no event.
                    Progress?.Invoke(filePath, new ProgressEventArgs((float)(i + 1) / model.Entities.Count, 0, 0, null));

                    model.Entities[i] = transformer.ConvertEntity(model.Entities[i]);
                }
            }
            else
            {
                // Without a transform a single event at 1 is raised before the file is written.
                Progress?.Invoke(filePath, new ProgressEventArgs(1f, 0, 0, null));
            }

            if (_isDxf)
                DxfWriter.Write(filePath, model);
            else
                DwgWriter.Write(filePath, model);

            // The caller's model is disposed here, so it must not be used after this call.
            model.Dispose();

            _logs.AddLog("End : save " + filePath, LogLevel.Info);
        }
        #endregion
        #endregion
    }
}
