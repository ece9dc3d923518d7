/*
 * Reads a DWG or DXF drawing from disk, chosen by a constructor flag, into a CAD model. It then
 * either returns that model as it is or converts it into a feature layer collection named after
 * the file. Both read paths subscribe reader_Progress, so the CAD library's progress is raised
 * again through this class's own Progress event. _filePath is set at the start of each read so
 * that handler can pass the path as the event sender.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WW.Cad.Model;
using WW.Cad.IO;
using WW.Math;
using WW.Cad.Base;
using NetTopologySuite.Geometries;
using DxfConversion;

namespace VeldaVia.IO
{
    public class CadReader : ReaderBase
    {
        /// <summary>
        /// True reads the file with DxfReader; false, the default, reads it with DwgReader.
        /// </summary>
        private bool _isDxf;

        private string _filePath;

        public CadReader(bool isDxf =false)
        {
            _isDxf = isDxf;
        }

        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Read(string filePath)
        {
            _filePath = filePath;
            if (!File.Exists(filePath)) throw new FileNotFoundException("文件不存在", filePath);

            // Clears messages from earlier reads so _logs ends up holding only this file's
            // conversion logs.
            _logs.Clear();

            DxfModel dxfModel = null;
            if (_isDxf)
            {
                using (DxfReader reader = new DxfReader(filePath))
                {
                    reader.Progress += reader_Progress;
                    dxfModel = reader.Read();
                }
            }
            else
            {
                using (DwgReader reader = new DwgReader(filePath))
                {
                    reader.Progress += reader_Progress;
                    dxfModel = reader.Read();
                }
            }
            DxfToFeatures convertor = new DxfToFeatures();

            FeatureLayerCollection fcs = convertor.BuildFeatureLayers(dxfModel);

            // The collection takes the bare file name, so "site.dwg" gives "site".
            fcs.Name = Path.GetFileNameWithoutExtension(filePath);

            _logs.AddRange(convertor.GetLogs());

            return fcs;
        }

        /// <summary>
        /// Returns the model without conversion and leaves _logs untouched; the reader is disposed
        /// once Read has returned.
        /// </summary>
        public DxfModel ReadToDxfModel(string filePath)
        {
            _filePath = filePath;
            if (!File.Exists(filePath)) throw new FileNotFoundException("文件不存在", filePath);

            if (_isDxf)
            {
                using (DxfReader reader = new DxfReader(filePath))
                {
                    reader.Progress += reader_Progress;
                    DxfModel dxfModel = reader.Read();
                    return dxfModel;
                }
            }
            else
            {
                using (DwgReader reader = new DwgReader(filePath))
                {
                    reader.Progress += reader_Progress;
                    DxfModel dxfModel = reader.Read();
                    return dxfModel;
                }
            }
        }

        void reader_Progress(object arg1, WW.Cad.Base.ProgressEventArgs arg2)
        {
            // Only the percentage is forwarded; the other event fields are zero or null.
            if (Progress != null) Progress(_filePath, new ProgressEventArgs(arg2.Progress, 0,0, null));
        }
    }
}
