/*
 * Output-only format model that writes a DxfModel to an image file through ImageWriter. The
 * constructor maps the given ImageFormat to a display name and extension and throws for any other
 * format before a writer exists. Write starts a fresh write log, runs the writer, and copies the
 * writer's log in on both success and failure, returning false instead of throwing.
 */
using VeldaVia.Coord;
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class ImageFormatModel : FileFormatModel
    {
        /// <summary>
        /// The constructor always overwrites this initial value with its argument.
        /// </summary>
        private ImageFormat _format = ImageFormat.Jpeg;

        private PaperKind _paperKind = PaperKind.A4;

        public ImageFormatModel(ImageFormat format)
        {

            _format = format;
            IsSingleFile = true;
            IsInputEnabled = false;
            IsOutputEnabled = true;


            // Bmp and Png both get the same display name, so only Extension distinguishes those
            // two models.
            if (_format == ImageFormat.Bmp)
            {
                Name = "图片";
                Extension = ".bmp";
            }
            else if (_format == ImageFormat.Gif)
            {
                Name = "GIF";
                Extension = ".gif";
            }
            else if (_format == ImageFormat.Tiff)
            {
                Name = "Tiff";
                Extension = ".tiff";
            }
            else if (_format == ImageFormat.Png)
            {
                Name = "图片";
                Extension = ".png";
            }
            else if (_format == ImageFormat.Jpeg)
            {
                Name = "JPG";
                Extension = ".jpg";
            }
            else
            {
                // Thrown for any format not matched above, so no model is ever built without a
                // Name, Extension and Writer.
                throw new NotSupportedException("不支持的图片输出格式：" + _format);
            }

            Writer = new ImageWriter(_format);
        }

        public System.Drawing.Imaging.ImageFormat Format { get => _format; set => _format = value; }
        public PaperKind PaperKind { get => _paperKind; set => _paperKind = value; }


        public bool Write(string filePath, DxfModel model)
        {
            // Each call replaces the log, so entries from an earlier write are dropped.
            _writeLogs = new LogCollection();
            bool success = false;
            try
            {
                var writer = this.Writer as ImageWriter;
                writer.Write(filePath, model);
                _writeLogs.AddRange(this.Writer.Logs);
                success = true;
            }
            catch (Exception ex)
            {
                // The writer's entries gathered before the failure are kept ahead of the error
                // entry.
                _writeLogs.AddRange(this.Writer.Logs);

                // When an inner exception exists it is logged in place of the outer one, with the
                // outer message kept as the text.
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);

                success = false;
            }
            return success;
        }
    }
}
