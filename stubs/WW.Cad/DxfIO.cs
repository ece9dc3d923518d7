// Stand-in for the DXF/DWG readers and writers (WW.Cad.IO) and their progress event (WW.Cad.Base) of the
// WW.Cad CAD library (not served). Files are plain ASCII DXF, DWG files too: a ".dwg" written here is the
// same ASCII DXF with a 999 comment saying so at its top, and the DWG reader reads that. Kept to what the
// project makes: layers with their colours, text styles, application ids, and POINT, LWPOLYLINE (with
// widths and bulges) and TEXT entities with colours and extended data (codes 1000, 1040, 1041, 1070, 1071).
// Other sections and entity kinds are skipped when read. Characters outside printable ASCII are written
// as \U+XXXX escapes and read back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using WW.Cad.Base;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.Base
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(float progress)
        {
            Progress = progress;
        }

        /// <summary>0 to 1.</summary>
        public float Progress { get; }
    }
}

namespace WW.Cad.IO
{
    public class DxfReader : IDisposable
    {
        private readonly string filename;
        private StreamReader stream;

        public DxfReader(string filename)
        {
            this.filename = filename;
            stream = new StreamReader(filename, Encoding.UTF8);
        }

        public event EventHandler<ProgressEventArgs> Progress;

        public DxfModel Read()
        {
            DxfModel model = DxfFile.Read(stream, p => Progress?.Invoke(this, new ProgressEventArgs(p)));
            model.Filename = filename;
            return model;
        }

        public void Dispose()
        {
            stream?.Dispose();
            stream = null;
        }
    }

    /// <summary>Reads the ASCII DXF that DwgWriter writes.</summary>
    public class DwgReader : DxfReader
    {
        public DwgReader(string filename) : base(filename) { }
    }

    public static class DxfWriter
    {
        public static void Write(string filename, DxfModel model)
        {
            DxfFile.Write(filename, model, null);
        }
    }

    /// <summary>Writes ASCII DXF under the DWG name, saying so in a comment at the top of the file.</summary>
    public static class DwgWriter
    {
        public static void Write(string filename, DxfModel model)
        {
            DxfFile.Write(filename, model, "DWG stand-in: this file is plain ASCII DXF");
        }
    }

    internal static class DxfFile
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        #region writing
        internal static void Write(string filename, DxfModel model, string comment)
        {
            // Layers and application ids that entities use but the tables lack are written too.
            List<DxfLayer> layers = new List<DxfLayer>(model.Layers);
            List<DxfAppId> appIds = new List<DxfAppId>(model.AppIds);
            HashSet<string> layerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> appNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            layers.ForEach(l => layerNames.Add(l.Name));
            appIds.ForEach(a => appNames.Add(a.Name));
            foreach (DxfEntity entity in model.Entities)
            {
                if (entity.Layer != null && layerNames.Add(entity.Layer.Name))
                    layers.Add(entity.Layer);
                foreach (DxfExtendedData data in entity.ExtendedDataCollection)
                {
                    if (data.AppId != null && appNames.Add(data.AppId.Name))
                        appIds.Add(data.AppId);
                }
            }

            using (StreamWriter w = new StreamWriter(filename, false, new ASCIIEncoding()))
            {
                w.NewLine = "\r\n";
                if (comment != null)
                    Pair(w, 999, comment);
                Pair(w, 0, "SECTION");
                Pair(w, 2, "HEADER");
                Pair(w, 9, "$ACADVER");
                Pair(w, 1, "AC1021");
                Pair(w, 0, "ENDSEC");

                Pair(w, 0, "SECTION");
                Pair(w, 2, "TABLES");
                Table(w, "LAYER", layers, l =>
                {
                    Pair(w, 70, "0");
                    Colour(w, l.Color);
                    Pair(w, 6, "CONTINUOUS");
                });
                Table(w, "STYLE", new List<DxfTextStyle>(model.TextStyles), s =>
                {
                    Pair(w, 70, "0");
                    Pair(w, 40, "0");
                    Pair(w, 41, "1");
                    Pair(w, 3, s.TrueTypeFontDescriptor?.FontFilename ?? s.FontFilename ?? "");
                });
                Table(w, "APPID", appIds, a => Pair(w, 70, "0"));
                Pair(w, 0, "ENDSEC");

                Pair(w, 0, "SECTION");
                Pair(w, 2, "ENTITIES");
                foreach (DxfEntity entity in model.Entities)
                    WriteEntity(w, entity);
                Pair(w, 0, "ENDSEC");
                Pair(w, 0, "EOF");
            }
        }

        private static void Table<T>(StreamWriter w, string name, List<T> records, Action<T> body) where T : DxfTableRecord
        {
            Pair(w, 0, "TABLE");
            Pair(w, 2, name);
            Pair(w, 70, records.Count.ToString(Invariant));
            foreach (T record in records)
            {
                Pair(w, 0, name);
                Pair(w, 2, record.Name);
                body(record);
            }
            Pair(w, 0, "ENDTAB");
        }

        private static void WriteEntity(StreamWriter w, DxfEntity entity)
        {
            // Every other entity kind throws here, lines included, although the painter draws
            // them; the library's DXF writer writes lines and the other entity kinds.
            if (!(entity is DxfPoint || entity is DxfLwPolyline || entity is DxfText) || entity is DxfAttribute || entity is DxfAttributeDefinition)
                throw new NotSupportedException("This DXF writer writes points, lightweight polylines and texts only, not " + entity.EntityType + ".");

            Pair(w, 0, entity.EntityType);
            if (entity.Handle != 0)
                Pair(w, 5, entity.Handle.ToString("X", Invariant));
            Pair(w, 8, entity.Layer?.Name ?? "0");
            if (!entity.Color.IsByLayer)
                Colour(w, entity.Color);

            if (entity is DxfPoint)
            {
                Point(w, 10, ((DxfPoint)entity).Position);
            }
            else if (entity is DxfLwPolyline)
            {
                DxfLwPolyline polyline = (DxfLwPolyline)entity;
                Pair(w, 90, polyline.Vertices.Count.ToString(Invariant));
                Pair(w, 70, polyline.Closed ? "1" : "0");
                NonZero(w, 38, polyline.Elevation);
                NonZero(w, 43, polyline.ConstantWidth);
                foreach (DxfLwPolyline.Vertex v in polyline.Vertices)
                {
                    Pair(w, 10, Number(v.X));
                    Pair(w, 20, Number(v.Y));
                    NonZero(w, 40, v.StartWidth);
                    NonZero(w, 41, v.EndWidth);
                    NonZero(w, 42, v.Bulge);
                }
            }
            else
            {
                DxfText text = (DxfText)entity;
                Point(w, 10, text.AlignmentPoint1);
                Pair(w, 40, Number(text.Height));
                Pair(w, 1, text.Text ?? "");
                if (text.Style != null)
                    Pair(w, 7, text.Style.Name);
                if (text.AlignmentPoint2.HasValue)
                    Point(w, 11, text.AlignmentPoint2.Value);
            }

            foreach (DxfExtendedData data in entity.ExtendedDataCollection)
            {
                if (data.AppId == null)
                    continue;
                Pair(w, 1001, data.AppId.Name);
                foreach (IExtendedDataValue value in data.Values)
                {
                    if (value is DxfExtendedData.String)
                        Pair(w, 1000, ((DxfExtendedData.String)value).Value ?? "");
                    else if (value is DxfExtendedData.Double)
                        Pair(w, 1040, Number(((DxfExtendedData.Double)value).Value));
                    else if (value is DxfExtendedData.Distance)
                        Pair(w, 1041, Number(((DxfExtendedData.Distance)value).Value));
                    else if (value is DxfExtendedData.Int16)
                        Pair(w, 1070, ((DxfExtendedData.Int16)value).Value.ToString(Invariant));
                    else if (value is DxfExtendedData.Int32)
                        Pair(w, 1071, ((DxfExtendedData.Int32)value).Value.ToString(Invariant));
                }
            }
        }

        private static void Colour(StreamWriter w, Color color)
        {
            Pair(w, 62, color.Index.ToString(Invariant));
            if (color.IsRgb)
                Pair(w, 420, color.Rgb.ToString(Invariant));
        }

        private static void Point(StreamWriter w, int code, Point3D p)
        {
            Pair(w, code, Number(p.X));
            Pair(w, code + 10, Number(p.Y));
            Pair(w, code + 20, Number(p.Z));
        }

        private static void NonZero(StreamWriter w, int code, double value)
        {
            if (value != 0)
                Pair(w, code, Number(value));
        }

        private static string Number(double value)
        {
            return value.ToString("R", Invariant);
        }

        private static void Pair(StreamWriter w, int code, string value)
        {
            w.WriteLine(code.ToString(Invariant).PadLeft(3));
            StringBuilder escaped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c < ' ' || c > '~')
                    escaped.Append("\\U+").Append(((int)c).ToString("X4", Invariant));
                else
                    escaped.Append(c);
            }
            w.WriteLine(escaped.ToString());
        }
        #endregion

        #region reading
        internal static DxfModel Read(TextReader reader, Action<float> progress)
        {
            // Group code/value pairs, cut into records that each start at a code 0.
            List<List<KeyValuePair<int, string>>> records = new List<List<KeyValuePair<int, string>>>();
            string codeLine;
            while ((codeLine = reader.ReadLine()) != null)
            {
                string value = reader.ReadLine();
                if (value == null)
                    break;
                int code = int.Parse(codeLine.Trim(), Invariant);
                if (code == 0 || records.Count == 0)
                    records.Add(new List<KeyValuePair<int, string>>());
                records[records.Count - 1].Add(new KeyValuePair<int, string>(code, Unescape(value)));
            }

            DxfModel model = new DxfModel(DxfVersion.Dxf21);
            string section = null;
            int reported = 0;
            for (int i = 0; i < records.Count; i++)
            {
                List<KeyValuePair<int, string>> record = records[i];
                string kind = record[0].Key == 0 ? record[0].Value.Trim() : null;
                if (kind == "SECTION")
                    section = Text(record, 2)?.Trim();
                else if (kind == "ENDSEC")
                    section = null;
                else if (section == "TABLES")
                    ReadTableRecord(model, kind, record);
                else if (section == "ENTITIES")
                    ReadEntity(model, kind, record);

                int percent = (i + 1) * 100 / records.Count;
                if (percent > reported)
                {
                    reported = percent;
                    progress((float)(i + 1) / records.Count);
                }
            }
            return model;
        }

        private static void ReadTableRecord(DxfModel model, string kind, List<KeyValuePair<int, string>> record)
        {
            string name = Text(record, 2);
            if (name == null)
                return;
            if (kind == "LAYER")
            {
                DxfLayer layer = Layer(model, name);
                layer.Color = ReadColour(record, layer.Color);
            }
            else if (kind == "STYLE" && model.TextStyles.Find(name) == null)
            {
                string font = Text(record, 3) ?? "";
                DxfTextStyle style = new DxfTextStyle(name, font);
                string extension = Path.GetExtension(font).ToLowerInvariant();
                if (extension == ".ttf" || extension == ".ttc" || extension == ".otf")
                    style.TrueTypeFontDescriptor = new Model.Text.TrueTypeFontDescriptor { FontFilename = font };
                model.TextStyles.Add(style);
            }
            else if (kind == "APPID")
            {
                AppId(model, name);
            }
        }

        private static void ReadEntity(DxfModel model, string kind, List<KeyValuePair<int, string>> record)
        {
            DxfEntity entity;
            if (kind == "POINT")
            {
                entity = new DxfPoint(Number(record, 10), Number(record, 20), Number(record, 30));
            }
            else if (kind == "LWPOLYLINE")
            {
                DxfLwPolyline polyline = new DxfLwPolyline();
                polyline.Closed = ((int)Number(record, 70) & 1) == 1;
                polyline.Elevation = Number(record, 38);
                polyline.ConstantWidth = Number(record, 43);
                DxfLwPolyline.Vertex vertex = null;
                foreach (KeyValuePair<int, string> pair in record)
                {
                    if (pair.Key >= 1000)
                        break;
                    if (pair.Key == 10)
                    {
                        vertex = new DxfLwPolyline.Vertex(new Point2D(Parse(pair.Value), 0), 0);
                        polyline.Vertices.Add(vertex);
                    }
                    else if (vertex != null && pair.Key == 20)
                        vertex.Y = Parse(pair.Value);
                    else if (vertex != null && pair.Key == 40)
                        vertex.StartWidth = Parse(pair.Value);
                    else if (vertex != null && pair.Key == 41)
                        vertex.EndWidth = Parse(pair.Value);
                    else if (vertex != null && pair.Key == 42)
                        vertex.Bulge = Parse(pair.Value);
                }
                entity = polyline;
            }
            else if (kind == "TEXT")
            {
                DxfText text = new DxfText(Text(record, 1) ?? "", new Point3D(Number(record, 10), Number(record, 20), Number(record, 30)), Number(record, 40));
                if (Text(record, 11) != null)
                    text.AlignmentPoint2 = new Point3D(Number(record, 11), Number(record, 21), Number(record, 31));
                string style = Text(record, 7);
                if (style != null)
                    text.Style = model.TextStyles.Find(style);
                entity = text;
            }
            else
            {
                return;
            }

            string handle = Text(record, 5);
            if (handle != null)
                entity.Handle = ulong.Parse(handle.Trim(), NumberStyles.HexNumber, Invariant);
            entity.Layer = Layer(model, Text(record, 8) ?? "0");
            entity.Color = ReadColour(record, entity.Color);

            DxfExtendedData data = null;
            foreach (KeyValuePair<int, string> pair in record)
            {
                if (pair.Key == 1001)
                {
                    data = new DxfExtendedData(AppId(model, pair.Value));
                    entity.ExtendedDataCollection.Add(data);
                }
                else if (data != null && pair.Key == 1000)
                    data.Values.Add(new DxfExtendedData.String(pair.Value));
                else if (data != null && pair.Key == 1040)
                    data.Values.Add(new DxfExtendedData.Double(Parse(pair.Value)));
                else if (data != null && pair.Key == 1041)
                    data.Values.Add(new DxfExtendedData.Distance(Parse(pair.Value)));
                else if (data != null && pair.Key == 1070)
                    data.Values.Add(new DxfExtendedData.Int16(short.Parse(pair.Value.Trim(), Invariant)));
                else if (data != null && pair.Key == 1071)
                    data.Values.Add(new DxfExtendedData.Int32(int.Parse(pair.Value.Trim(), Invariant)));
            }
            model.Entities.Add(entity);
        }

        private static Color ReadColour(List<KeyValuePair<int, string>> record, Color color)
        {
            string index = Text(record, 62);
            // In DXF a negative colour number on a layer means the layer is off. The sign is
            // dropped here, so a layer read back is never off.
            if (index != null)
                color = Color.FromIndex(System.Math.Abs(short.Parse(index.Trim(), Invariant)));
            string rgb = Text(record, 420);
            if (rgb != null)
            {
                int value = int.Parse(rgb.Trim(), Invariant);
                color = Color.CreateFromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
            }
            return color;
        }

        private static DxfLayer Layer(DxfModel model, string name)
        {
            DxfLayer layer = model.Layers.Find(name);
            if (layer == null)
            {
                layer = new DxfLayer(name);
                model.Layers.Add(layer);
            }
            return layer;
        }

        private static DxfAppId AppId(DxfModel model, string name)
        {
            DxfAppId appId = model.AppIds.Find(name);
            if (appId == null)
            {
                appId = new DxfAppId(name);
                model.AppIds.Add(appId);
            }
            return appId;
        }

        /// <summary>The value of the first pair with this code before any extended data, or null.</summary>
        private static string Text(List<KeyValuePair<int, string>> record, int code)
        {
            foreach (KeyValuePair<int, string> pair in record)
            {
                if (pair.Key >= 1000)
                    break;
                if (pair.Key == code)
                    return pair.Value;
            }
            return null;
        }

        private static double Number(List<KeyValuePair<int, string>> record, int code)
        {
            string value = Text(record, code);
            return value == null ? 0 : Parse(value);
        }

        private static double Parse(string value)
        {
            return double.Parse(value.Trim(), NumberStyles.Float, Invariant);
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf("\\U+", StringComparison.Ordinal) < 0)
                return value;
            StringBuilder text = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                int code;
                if (value[i] == '\\' && i + 6 < value.Length && value[i + 1] == 'U' && value[i + 2] == '+'
                    && int.TryParse(value.Substring(i + 3, 4), NumberStyles.HexNumber, Invariant, out code))
                {
                    text.Append((char)code);
                    i += 6;
                }
                else
                {
                    text.Append(value[i]);
                }
            }
            return text.ToString();
        }
        #endregion
    }
}
