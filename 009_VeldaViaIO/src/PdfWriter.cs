/*
 * Writes vector data to a single-page PDF by building a DXF model and drawing it scaled onto one
 * sheet of the chosen paper size. One Write overload converts a feature layer collection through
 * FeatureLayerDxfExporter after coordinate transformation; the other takes an existing DxfModel.
 * Both resolve a directory path to a file name and then call Exportfile. The helper's progress
 * events are re-raised through the filepath field, so that field must be set before the model is
 * built.
 */
using System;
using System.IO;
using VeldaVia.Coord;

using Conversion;
using WW.Cad.Base;
using WW.Cad.Drawing;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Math;

namespace VeldaVia.IO
{
    /// <summary>
    /// Pdf格式数据写入
    /// </summary>
    public class PdfWriter : MultiLayerWriter
    {
        public override event ProgressEventHandler Progress;

        /// <summary>
        ///     输出纸张规格
        /// </summary>
        public System.Drawing.Printing.PaperKind PaperKind { get; set; }

        /// <summary>
        /// Set only by the layer overload of Write and read by Helper_Progress as the event sender.
        /// </summary>
        string filepath;

        public PdfWriter()
        {
            // Sheet size defaults to A4 unless the caller sets PaperKind before Write.
            PaperKind = System.Drawing.Printing.PaperKind.A4;
        }

        /// <summary>
        /// 图层要素写入
        /// </summary>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            base.Write(filePath, featureLayerCollection,coordTrans);
            // A directory path becomes a file inside it named after the collection; an existing
            // file of that name is overwritten.
            if (Directory.Exists(filePath))
                filePath = Path.Combine(filePath, featureLayerCollection.Name + StringTable.StringTable.sKFWnlqMFu(22274));

            this.filepath = filePath;
            //创建pdf的helper
            FeatureLayerDxfExporter helper = new FeatureLayerDxfExporter();
            helper.Progress += Helper_Progress;
            WW.Cad.Model.DxfModel dxfModel = null;
            // The transformed collection is both exported and returned to the caller.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
            dxfModel = helper.BuildModel(featureLayerCollection);
            Exportfile(dxfModel, filePath);
            return featureLayerCollection;
        }

        /// <summary>
        /// 将Dxf模型写入Pdf文件
        /// </summary>
        public void Write(string filePath, DxfModel model)
        {
            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentNullException(StringTable.StringTable.sKFWnlqMFu(22286));
            _logs.Clear();
            if (Directory.Exists(filePath))
            {
                // The name comes from the model's Filename, and GetUniqueFilePath is applied here,
                // unlike the layer overload.
                filePath = Path.Combine(filePath, Path.GetFileNameWithoutExtension(model.Filename) + StringTable.StringTable.sKFWnlqMFu(22306));
                filePath = Common.GetUniqueFilePath(filePath);
            }

            _logs.AddLog(StringTable.StringTable.sKFWnlqMFu(22318) + filePath, LogLevel.Info);
            // Reports progress 1f before exporting, so this overload sends no intermediate
            // progress.
            if (Progress != null) Progress(filePath, new ProgressEventArgs(1f, 0, 0, null));
            Exportfile(model, filePath);
            _logs.AddLog(StringTable.StringTable.sKFWnlqMFu(22334) + filePath, LogLevel.Info);
        }

        private void Exportfile(DxfModel dxfModel, string filePath)
        {
            BoundsCalculator boundsCalculator = new BoundsCalculator();
            boundsCalculator.GetBounds(dxfModel);
            Bounds3D bounds = boundsCalculator.Bounds;

            // Fit to the paper size, leaving 0.5 inch border around the edges.
            System.Drawing.Printing.PaperSize paperSize = PaperSizes.GetPaperSize(this.PaperKind);
            // PaperSize is in hundredths of an inch, so A4's 827 by 1169 gives 8.27 by 11.69
            // inches; multiplying by 72 later gives PDF points.
            float width = paperSize.Width / 100.0f;
            float height = paperSize.Height / 100.0f;
            float borderSize = 0.5f;
            // Maps the drawing bounds into the page minus a 36-point border, pinning the drawing's
            // top-center (center X, Corner2.Y) to the page's top-center, e.g. (297.72, 805.68) on
            // A4.
            Matrix4D cadToPdfTransform = DxfUtil.GetScaleTransform(
              bounds.Corner1, bounds.Corner2,
              new Point3D(bounds.Center.X, bounds.Corner2.Y, 0),
              new Point3D(new Vector3D(borderSize, borderSize, 0) * 72),
              new Point3D(new Vector3D(width - borderSize, height - borderSize, 0) * 72),
              new Point3D(new Vector3D(width / 2d, height - borderSize, 0) * 72));

            // File.Create replaces any existing file at the path.
            using (FileStream fileStream = File.Create(filePath))
            {
                PdfExporter exporter = new PdfExporter(fileStream);
                exporter.DrawPage(
                  dxfModel, GraphicsConfig.WhiteBackgroundCorrectForBackColor,
                  cadToPdfTransform, paperSize);
                exporter.EndDocument();
            }
        }


        /// <summary>
        /// Forwards helper progress with filepath as the sender; does nothing when there are no
        /// subscribers.
        /// </summary>
        void Helper_Progress(object sender, ProgressEventArgs e)
        {
            if (Progress != null)
                Progress(filepath, e);
        }
    }// end Class
}
