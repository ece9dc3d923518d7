/*
 * Renders feature layers, or an already built CAD model, to a raster image file. The layer path
 * validates through the base writer, transforms coordinates, has FeatureLayerDxfExporter build a
 * DxfModel, then lets ImageConverter draw that model onto a bitmap sized from PaperKind and encode
 * it in ImageFormat. Exporter progress is relayed through Dw_Progress, which reads
 * currentFilePath, so that field must be set before the model is built.
 */
namespace VeldaVia.IO
{
    using Conversion;
    using NetTopologySuite.Geometries;
    using VeldaVia.Coord;
    using NetTopologySuite.Features;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.Remoting.Contexts;
    using System.Web;
    using WW.Cad.Drawing;
    using WW.Cad.Drawing.GDI;
    using WW.Cad.IO;
    using WW.Cad.Model;
    using WW.Cad.Model.Entities;
    using WW.Math;

    /// <summary>
    /// 图像输出
    /// </summary>
    public class ImageWriter : MultiLayerWriter
    {
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// Chooses the encoder in ImageConverter; anything other than Bmp, Gif, Tiff, Png or Jpeg
        /// makes the write throw NotSupportedException.
        /// </summary>
        public ImageFormat ImageFormat { get; set; } = ImageFormat.Jpeg;

        /// <summary>
        /// Sets the bitmap's pixel size through the CAD library's paper table.
        /// </summary>
        public PaperKind PaperKind { get; set; } = PaperKind.A4;

        private string currentFilePath;

        public ImageWriter(ImageFormat imageFormat)
        {
            ImageFormat = imageFormat;
        }

        /// <summary>
        /// 多层somelayers输出
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            // Used for validation only: it clears the log and throws on a blank path, missing
            // layers, or a directory path with an unnamed collection. Its return value is ignored.
            base.Write(filePath, featureLayerCollection, coordTrans);


            // A directory gets a file named after the collection, so folder "D:\out" with Name
            // "city" gives "D:\out\city.jpg".
            if (Directory.Exists(filePath))
                filePath = Path.Combine(filePath, featureLayerCollection.Name + ".jpg");
            currentFilePath = filePath;

            FeatureLayerDxfExporter dxfWriter = new FeatureLayerDxfExporter();
            dxfWriter.Progress += Dw_Progress;

            // model空间
            DxfModel model = null;
            // The transformed collection is the one that is drawn and returned.
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
            model = dxfWriter.BuildModel(featureLayerCollection);

            ImageConverter(model, filePath);

            return featureLayerCollection;
        }

        public void Write(string filePath, DxfModel model)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException("图层标识为空");

            _logs.Clear();
            if (Directory.Exists(filePath))
            {
                // A directory path takes the model's file name without its extension, and
                // GetUniqueFilePath then picks a name that does not collide with an existing file.
                filePath = Path.Combine(filePath, Path.GetFileNameWithoutExtension(model.Filename) + ".jpg");
                filePath = Common.GetUniqueFilePath(filePath);
            }
            _logs.AddLog("开始写入dxf文件，路径为：" + filePath, LogLevel.Info);
            // This overload has no exporter, so progress is reported once, as 1, before rendering.
            Progress?.Invoke(filePath, new ProgressEventArgs(1));

            ImageConverter(model, filePath);

            _logs.AddLog("写入dxf文件结束，路径为：" + filePath, LogLevel.Info);
        }

        /// <summary>
        /// 生成并输出图像
        /// </summary>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        private void ImageConverter(DxfModel model, string filePath)
        {
            GDIGraphics3D Graphics = new GDIGraphics3D(GraphicsConfig.BlackBackgroundCorrectForBackColor);
            Graphics.NonTextPenWidth = 0.1f;
            Graphics.TextPenWidth = 0.1f;

            // Paper dimensions come from the CAD library's paper table, as for PDF output: a
            // printer's paper list need not exist (Mono without CUPS) or name the kind.
            PaperSize paperSize = PaperSizes.GetPaperSize(PaperKind);
            Size imageSize = new Size(paperSize.Width, paperSize.Height);

            // The model is auto-sized into a bitmap of the paper size on a white background, with
            // an identity transform so it is not moved or scaled first.
            Bitmap bitmap = ImageExporter.CreateAutoSizedBitmap(model, Graphics, Matrix4D.Identity, System.Drawing.Color.White, imageSize);

            // File.Create replaces any file already at the path.
            using (FileStream fileStream = File.Create(filePath))
            {
                if (ImageFormat == ImageFormat.Bmp)
                    ImageExporter.EncodeImageToBmp(bitmap, fileStream);
                else if (ImageFormat == ImageFormat.Gif)
                    ImageExporter.EncodeImageToGif(bitmap, fileStream);
                else if (ImageFormat == ImageFormat.Tiff)
                    ImageExporter.EncodeImageToTiff(bitmap, fileStream);
                else if (ImageFormat == ImageFormat.Png)
                    ImageExporter.EncodeImageToPng(bitmap, fileStream);
                else if (ImageFormat == ImageFormat.Jpeg)
                    ImageExporter.EncodeImageToJpeg(bitmap, fileStream);
                else
                    throw new NotSupportedException("不支持格式：" + ImageFormat?.ToString() + "解码。");
            }
        }

        private void Dw_Progress(object sender, ProgressEventArgs e)
        {
            // Reports the exporter's progress under the image path rather than the exporter's own
            // sender.
            Progress?.Invoke(currentFilePath, e);
        }
    }
}
