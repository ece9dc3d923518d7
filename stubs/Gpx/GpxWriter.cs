// Stand-in for the Gpx library's writer: writes a GPX 1.1 document with System.Xml. Waypoints are
// written as they come; tracks are kept until Dispose and written after them, because GPX 1.1 puts every
// wpt before every trk. Dispose closes the document and leaves the stream open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Gpx
{
    public class GpxWriter : IDisposable
    {
        private const string Namespace = "http://www.topografix.com/GPX/1/1";

        private readonly XmlWriter xml;
        private readonly List<GpxTrack> tracks = new List<GpxTrack>();

        public GpxWriter(Stream stream)
        {
            xml = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false });
            xml.WriteStartDocument();
            xml.WriteStartElement("gpx", Namespace);
            xml.WriteAttributeString("version", "1.1");
            xml.WriteAttributeString("creator", "Gpx");
        }

        public void WriteWayPoint(GpxWayPoint wayPoint)
        {
            WritePoint("wpt", wayPoint);
        }

        public void WriteTrack(GpxTrack track)
        {
            tracks.Add(track);
        }

        public void Dispose()
        {
            foreach (var track in tracks)
            {
                xml.WriteStartElement("trk", Namespace);
                WriteDescription(track.Name, track.Comment, track.Description, track.Source, track.Links);
                WriteText("type", track.Type);
                foreach (var segment in track.Segments)
                {
                    xml.WriteStartElement("trkseg", Namespace);
                    foreach (var point in segment.TrackPoints) WritePoint("trkpt", point);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            tracks.Clear();
            xml.WriteEndDocument();
            xml.Dispose();
        }

        /// <summary>The wptType children in the schema's order.</summary>
        private void WritePoint(string name, GpxPoint point)
        {
            xml.WriteStartElement(name, Namespace);
            xml.WriteAttributeString("lat", XmlConvert.ToString(point.Latitude));
            xml.WriteAttributeString("lon", XmlConvert.ToString(point.Longitude));
            WriteNumber("ele", point.Elevation);
            if (point.Time.HasValue) WriteText("time", XmlConvert.ToString(point.Time.Value, XmlDateTimeSerializationMode.RoundtripKind));
            WriteNumber("magvar", point.MagneticVar);
            WriteNumber("geoidheight", point.GeoidHeight);
            WriteDescription(point.Name, point.Comment, point.Description, point.Source, point.Links);
            WriteText("sym", point.Symbol);
            WriteText("type", point.Type);
            WriteText("fix", point.FixType);
            if (point.Satelites.HasValue) WriteText("sat", XmlConvert.ToString(point.Satelites.Value));
            WriteNumber("hdop", point.Hdop);
            WriteNumber("vdop", point.Vdop);
            WriteNumber("pdop", point.Pdop);
            WriteNumber("ageofdgpsdata", point.AgeOfData);
            if (point.DgpsId.HasValue) WriteText("dgpsid", XmlConvert.ToString(point.DgpsId.Value));
            xml.WriteEndElement();
        }

        private void WriteDescription(string name, string comment, string description, string source, IEnumerable<GpxLink> links)
        {
            WriteText("name", name);
            WriteText("cmt", comment);
            WriteText("desc", description);
            WriteText("src", source);
            foreach (var link in links)
            {
                xml.WriteStartElement("link", Namespace);
                xml.WriteAttributeString("href", link.Href ?? string.Empty);
                xml.WriteEndElement();
            }
        }

        private void WriteNumber(string name, double? value)
        {
            if (value.HasValue) WriteText(name, XmlConvert.ToString(value.Value));
        }

        private void WriteText(string name, string value)
        {
            if (value != null) xml.WriteElementString(name, Namespace, value);
        }
    }
}
