// Stand-in for ShapefileDataWriter of the NetTopologySuite 1.x shapefile API (with the old customised Progress
// event): writes features and the header's attributes as .shp/.shx/.dbf, handed on to the served
// NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Text;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace NetTopologySuite.IO
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(float progress)
        {
            Progress = progress;
        }

        /// <summary>Share of the features written, 0 to 1.</summary>
        public float Progress { get; private set; }
    }

    public class ShapefileDataWriter
    {
        private readonly string _fileName;
        private readonly Encoding _encoding;

        /// <summary>Raised after each feature is written.</summary>
        public event ProgressEventHandler Progress;

        /// <summary>The .dbf header; set it before Write.</summary>
        public DbaseFileHeader Header { get; set; }

        /// <param name="fileName">The file path without extension.</param>
        public ShapefileDataWriter(string fileName, GeometryFactory geometryFactory, Encoding encoding)
        {
            _fileName = fileName;
            _encoding = encoding;
        }

        /// <summary>Writes the features; the shape type is that of the first feature's geometry.</summary>
        public void Write(IList<IFeature> featureCollection)
        {
            if (Header == null) throw new InvalidOperationException("The header must be set before writing.");
            DbaseFieldDescriptor[] descriptors = Header.Fields;
            var fields = new DbfField[descriptors.Length];
            for (int i = 0; i < descriptors.Length; i++)
                fields[i] = ToDbfField(descriptors[i]);

            ShapeType shapeType = featureCollection.Count > 0 ? Shapefile.GetShapeType(featureCollection[0].Geometry) : ShapeType.NullShape;
            var options = new ShapefileWriterOptions(shapeType, fields) { Encoding = _encoding };
            using (ShapefileWriter writer = Shapefile.OpenWrite(_fileName + ".shp", options))
            {
                for (int n = 0; n < featureCollection.Count; n++)
                {
                    IFeature feature = featureCollection[n];
                    writer.Geometry = feature.Geometry;
                    for (int i = 0; i < fields.Length; i++)
                    {
                        string name = Header.AttributeNames[i];
                        object value = feature.Attributes != null && feature.Attributes.Exists(name) ? feature.Attributes[name] : null;
                        fields[i].Value = value is DBNull ? null : value;
                    }
                    writer.Write();
                    if (Progress != null) Progress(this, new ProgressEventArgs((n + 1f) / featureCollection.Count));
                }
            }
        }

        private static DbfField ToDbfField(DbaseFieldDescriptor field)
        {
            switch (char.ToUpperInvariant(field.DbaseType))
            {
                case 'D': return new DbfDateField(field.Name);
                case 'L': return new DbfLogicalField(field.Name);
                case 'F': return new DbfFloatField(field.Name, field.Length, field.DecimalCount);
                case 'N':
                    if (field.DecimalCount > 0) return new DbfNumericDoubleField(field.Name, field.Length, field.DecimalCount);
                    if (field.Length > 10) return new DbfNumericInt64Field(field.Name, field.Length);
                    return new DbfNumericInt32Field(field.Name, field.Length);
                default: return new DbfCharacterField(field.Name, field.Length);
            }
        }
    }
}
