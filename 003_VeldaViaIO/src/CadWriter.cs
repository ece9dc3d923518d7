/*
 * Writes either a FeatureLayerCollection or an existing DxfModel to a DXF or DWG file, chosen by
 * the constructor flag, which also fixes the extension used for directory targets. For a
 * collection, the path is resolved and stored in SavePath and special characters are handled
 * through Common.DealSpecialChar. Coordinates are then transformed, CadWriterHelper builds a
 * model, and the model is saved and disposed. The model overload can instead transform each entity
 * with DxfModelWriter and reports per-entity progress. Progress is passed on with the target path
 * as the sender.
 */
using VeldaVia.Coord;
using VeldaVia.IO.Base;
using System;
using System.IO;

namespace VeldaVia.IO
{
    public class CadWriter : MultiLayerWriter
    {
        private bool _isDxf;
        private string _ext;
        private string _filePath;

        #region over write
        public override event ProgressEventHandler Progress;
        #endregion

        public CadWriter(bool isDxf = false)
        {
            _isDxf = isDxf;
            if (_isDxf)
                _ext = ".dxf";
            else
                _ext = ".dwg";
        }


        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection, coordTrans);
            // When the path is an existing directory, the file is named after the collection, each
            // character not allowed in a file name made "_". For example, collection "site/a"
            // written to dir becomes dir\site_a.dwg. An existing file with that name is not renamed
            // to avoid it.
            if (Directory.Exists(filePath))
                this._filePath = Path.Combine(filePath, string.Join("_", featureLayerCollection.Name.Split(Path.GetInvalidFileNameChars())) + _ext);
            else
                this._filePath = filePath;
            
            // Records the resolved file path, so the caller can see which file was actually
            // written when a directory was given.
            featureLayerCollection.SavePath = this._filePath;

            // handle the special char.
            var specialChar = new char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' };
            Common.DealSpecialChar(featureLayerCollection, specialChar);

            var cadWriter = new CadWriterHelper();
            // Subscribed before WriteDxfModel so that the helper's progress is passed on through
            // CadWriter_Progress.
            cadWriter.Progress += new ProgressEventHandler(CadWriter_Progress);
            WW.Cad.Model.DxfModel model = null;

            // The collection returned by TransCoord replaces the local one, and that transformed
            // collection is what this method returns.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
            model = cadWriter.WriteDxfModel(featureLayerCollection);

            // The helper's logs are appended to the existing logs, which this overload does not
            // clear.
            this._logs.AddRange(cadWriter.Logs);
            if (_isDxf)
                WW.Cad.IO.DxfWriter.Write(_filePath, model);
            else
                WW.Cad.IO.DwgWriter.Write(_filePath, model);
            model.Dispose();
            
            return featureLayerCollection;
        }

        void CadWriter_Progress(object sender, ProgressEventArgs e)
        {
            if (Progress != null)
                Progress(this._filePath, e);
        }

        /// <summary>
        /// Accepts a model that already exists, such as one from CadReader.ReadToDxfModel, and
        /// disposes it after saving.
        /// </summary>
        public void Write(string filePath, WW.Cad.Model.DxfModel model, CoordTrans coordTrans = null)
        {
            // A null, empty or whitespace-only path is rejected before anything is logged or
            // written.
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException("filePath");

            this._logs.Clear();

            // For a directory, the name comes from the stem of model.Filename plus this writer's
            // extension, so "a.dxf" written by a DWG writer becomes dir\a.dwg.
            // Common.GetUniqueFilePath is then applied.
            if (Directory.Exists(filePath))
            {
                filePath = Path.Combine(filePath, Path.GetFileNameWithoutExtension(model.Filename) +
                    _ext);
                filePath = Common.GetUniqueFilePath(filePath);
            }


            this._logs.AddLog("开始保存文件：" + filePath, LogLevel.INFO);
            if (coordTrans != null)
            {
                var dxfModelWriter = new DxfModelWriter(coordTrans);
                // Progress is reported before each entity is transformed as (i+1)/Count. With 4
                // entities this gives 0.25, 0.5, 0.75 and 1. The float cast avoids integer
                // division, which would give 0 until the last entity.
                for (int i = 0; i < model.Entities.Count; i++)
                {
                    if (this.Progress != null)
                        this.Progress(filePath, new ProgressEventArgs((float)(i + 1) / model.Entities.Count, 0, 0));
                    // Each entity is replaced in the model by the one SetEntity returns.
                    model.Entities[i] = dxfModelWriter.SetEntity(model.Entities[i]);
                }
            }
            else
            {
                // With no transform there is no per-entity work, so a single progress of 1 is
                // reported.
                if (this.Progress != null)
                    this.Progress(filePath, new ProgressEventArgs(1, 0, 0));
            }               

            if (_isDxf) WW.Cad.IO.DxfWriter.Write(filePath, model);
            else WW.Cad.IO.DwgWriter.Write(filePath, model);
            model.Dispose();

            this._logs.AddLog("文件保存完成：" + filePath, LogLevel.INFO);
        }
    }
}
