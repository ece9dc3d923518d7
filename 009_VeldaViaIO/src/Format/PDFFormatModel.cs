/*
 * Output-only format model that writes a DxfModel to ".pdf" through PdfWriter; the fourth base
 * argument false disables input, so no Reader is assigned. Write follows the image model's
 * pattern: a new write log per call, writer logs copied in on both success and failure, and
 * exceptions turned into an error entry and a false result.
 */
using VeldaVia.Coord;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class PDFFormatModel : FileFormatModel
    {
        public PDFFormatModel() : base("PDF", ".pdf", true, false)
        {
            Writer = new PdfWriter();
        }

        private PaperKind _paperKind = PaperKind.A4;
        public PaperKind PaperKind { get => _paperKind; set => _paperKind = value; }



        public bool Write(string filePath, DxfModel model)
        {
            _writeLogs = new LogCollection();
            bool success = false;
            try
            {
                var writer = this.Writer as PdfWriter;
                writer.Write(filePath, model);
                _writeLogs.AddRange(this.Writer.Logs);
                success = true;
            }
            catch (Exception ex)
            {
                // Copied before the error entry, so the log keeps the writer's own order followed
                // by the failure.
                _writeLogs.AddRange(this.Writer.Logs);

                // An inner exception, when present, is logged in place of the outer one while the
                // outer message stays as the text.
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
