/*
 * Loads a DXF (text) or DWG (binary) CAD file through the WW.Cad readers into a DxfModel. The
 * format is fixed when the reader is constructed. Read hands the model to CadReaderHelper to get a
 * named FeatureLayerCollection. ReadToDxfModel returns the raw model instead. In both cases the
 * library's progress events are passed on through Progress, with the stored file path as the
 * sender.
 */
using System.IO;
using VeldaVia.Coord;
using VeldaVia.IO.Base;

namespace VeldaVia.IO
{
    /// <summary>
    /// Cad reader.
    /// </summary>
    public class CadReader : ReaderBase
    {
        private bool _isDxf;    // dxf is text and dwg is binary
        private string _filePath;

        #region over write
        public override event ProgressEventHandler Progress;
        #endregion

        /// <summary>
        /// The default of false selects the DWG reader for every call on this instance.
        /// </summary>
        public CadReader(bool isDxf = false)
        {
            _isDxf = isDxf;
        }

        public override FeatureLayerCollection Read(string filePath)
        {
            // Stored before reading starts, so that reader_Progress reports this path while the
            // library reads.
            this._filePath = filePath;
            if (!File.Exists(filePath))
                throw new System.IO.FileNotFoundException("Load failed, file does not exist", filePath);

            // Cleared on each call, so the logs hold only this read's messages, with the helper's
            // logs appended after conversion.
            this._logs.Clear();
            WW.Cad.Model.DxfModel model = null;
            if (_isDxf)
            {
                // The using block disposes the library reader once Read returns, but the model it
                // produced is kept and converted afterwards.
                using (WW.Cad.IO.DxfReader reader = new WW.Cad.IO.DxfReader(filePath))
                {
                    reader.Progress += new WW.Cad.Base.ProgressEventHandler(reader_Progress);
                    model = reader.Read();
                }
            }
            else
            {
                using (WW.Cad.IO.DwgReader reader = new WW.Cad.IO.DwgReader(filePath))
                {
                    reader.Progress += new WW.Cad.Base.ProgressEventHandler(reader_Progress);
                    model = reader.Read();
                }
            }

            var cadReader = new CadReaderHelper();
            FeatureLayerCollection featureLayerCollection = cadReader.ReadDxfModel(model);
            // The collection is named after the file without its extension, so "C:\maps\site.dwg"
            // gives "site".
            featureLayerCollection.Name = Path.GetFileNameWithoutExtension(filePath);
            this._logs.AddRange(cadReader.Logs);
            return featureLayerCollection;
        }

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public WW.Cad.Model.DxfModel ReadToDxfModel(string filePath)
        {
            // Unlike Read, this neither clears the logs nor converts the model. The returned model
            // is not disposed here.
            this._filePath = filePath;
            if (!File.Exists(filePath))
                throw new System.IO.FileNotFoundException("Load failed, file does not exist", filePath);

            if (_isDxf)
            {
                using (WW.Cad.IO.DxfReader reader = new WW.Cad.IO.DxfReader(filePath))
                {
                    reader.Progress += new WW.Cad.Base.ProgressEventHandler(reader_Progress);
                    WW.Cad.Model.DxfModel model = reader.Read();
                    return model;
                }
            }
            else
            {
                using (WW.Cad.IO.DwgReader reader = new WW.Cad.IO.DwgReader(filePath))
                {
                    reader.Progress += new WW.Cad.Base.ProgressEventHandler(reader_Progress);
                    WW.Cad.Model.DxfModel model = reader.Read();
                    return model;
                }
            }   
        }        

        /// <summary>
        /// Only the library's progress value is passed on, and the other two arguments are passed
        /// as 0. The sender is replaced with the file path.
        /// </summary>
        private void reader_Progress(object sender, WW.Cad.Base.ProgressEventArgs e)
        {
            if (Progress != null)
                Progress(this._filePath, new ProgressEventArgs(e.Progress, 0, 0));
        }
    }
}
