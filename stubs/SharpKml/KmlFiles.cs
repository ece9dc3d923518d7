// Stand-in for SharpKml's Engine: a KML file (loaded from a stream, or created around a DOM element and
// saved) and a KMZ package (a zip archive whose first .kml entry is the document; saved as doc.kml).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public sealed class KmlFile
    {
        private KmlFile(Element root)
        {
            Root = root;
        }

        /// <summary>The document's root element: a Kml, or whatever KML element the file starts with (null when unknown).</summary>
        public Element Root { get; }

        /// <summary>Reads KML from the stream, leaving the stream open. External entities and DTDs are not fetched.</summary>
        public static KmlFile Load(Stream input)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(input, settings))
            {
                return new KmlFile(KmlXml.Read(XDocument.Load(reader).Root));
            }
        }

        /// <summary>Wraps a DOM element; the element ids are not checked, so duplicates are allowed either way.</summary>
        public static KmlFile Create(Element root, bool duplicates)
        {
            return new KmlFile(root);
        }

        /// <summary>Writes the document as UTF-8 KML 2.2; a root other than Kml is put inside a kml element.</summary>
        public void Save(Stream stream)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                if (Root is Kml)
                {
                    KmlXml.Write(writer, Root);
                }
                else
                {
                    writer.WriteStartElement("kml", KmlXml.Namespace);
                    if (Root != null) KmlXml.Write(writer, Root);
                    writer.WriteEndElement();
                }
            }
        }
    }

    public sealed class KmzFile
    {
        /// <summary>The bytes of the package's KML document, null when it holds none.</summary>
        private readonly byte[] kml;

        private KmzFile(byte[] kml)
        {
            this.kml = kml;
        }

        /// <summary>Reads a KMZ archive from the stream, leaving the stream open.</summary>
        public static KmzFile Open(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                var entry = zip.Entries.FirstOrDefault(e => e.FullName.EndsWith(".kml", StringComparison.OrdinalIgnoreCase));
                if (entry == null) return new KmzFile(null);
                using (var input = entry.Open())
                using (var bytes = new MemoryStream())
                {
                    input.CopyTo(bytes);
                    return new KmzFile(bytes.ToArray());
                }
            }
        }

        public static KmzFile Create(KmlFile file)
        {
            using (var bytes = new MemoryStream())
            {
                file.Save(bytes);
                return new KmzFile(bytes.ToArray());
            }
        }

        /// <summary>The text of the package's KML document, decoded as its XML declaration says; null when there is none.</summary>
        public string ReadKml()
        {
            if (kml == null) return null;
            Encoding encoding;
            using (var probe = new XmlTextReader(new MemoryStream(kml)) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null })
            {
                probe.Read();
                encoding = probe.Encoding ?? Encoding.UTF8;
            }
            using (var reader = new StreamReader(new MemoryStream(kml), encoding, true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Writes the package as a zip archive holding doc.kml, leaving the stream open.</summary>
        public void Save(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry("doc.kml").Open())
            {
                if (kml != null) entry.Write(kml, 0, kml.Length);
            }
        }
    }
}
