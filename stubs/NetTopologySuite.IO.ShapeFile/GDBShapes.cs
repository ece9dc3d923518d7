// Stand-in for GDBReader and GDBWriter of the NetTopologySuite 1.x shapefile API: a personal geodatabase keeps
// each shape as a shapefile record's content (type and coordinates); these hand it on to the served
// NetTopologySuite.IO.Esri.Shapefile by framing it as a one-record .shp in memory.
using System.IO;
using System.Linq;
using System.Net;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shp;
using NetTopologySuite.IO.Esri.Shp.Readers;
using NetTopologySuite.IO.Esri.Shp.Writers;

namespace NetTopologySuite.IO
{
    public class GDBReader
    {
        /// <summary>The geometry of one shape blob, or null for a null shape.</summary>
        public Geometry Read(byte[] bytes)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // .shp header: file code and length (16-bit words) big-endian, version and shape type little-endian.
            writer.Write(IPAddress.HostToNetworkOrder(9994));
            writer.Write(new byte[20]);
            writer.Write(IPAddress.HostToNetworkOrder((100 + 8 + bytes.Length) / 2));
            writer.Write(1000);
            writer.Write(bytes, 0, 4);
            writer.Write(new byte[64]);
            // Record header: number and content length (words), big-endian.
            writer.Write(IPAddress.HostToNetworkOrder(1));
            writer.Write(IPAddress.HostToNetworkOrder(bytes.Length / 2));
            writer.Write(bytes);
            stream.Position = 0;
            using (ShpReader reader = Shp.OpenRead(stream, new ShapefileReaderOptions()))
            {
                return reader.Read() ? reader.Geometry : null;
            }
        }
    }

    public class GDBWriter
    {
        /// <summary>The shape blob of a geometry: the content of its shapefile record.</summary>
        public byte[] Write(Geometry geometry)
        {
            var shp = new MemoryStream();
            var shx = new MemoryStream();
            ShapeType type = Shapefile.GetShapeType(geometry);
            GeometryFactory factory = geometry.Factory;
            if (geometry is Point)
                Write(new ShpPointWriter(shp, shx, type), (Point)geometry);
            else if (geometry is MultiPoint)
                Write(new ShpMultiPointWriter(shp, shx, type), (MultiPoint)geometry);
            else if (geometry is LineString)
                Write(new ShpPolyLineWriter(shp, shx, type), factory.CreateMultiLineString(new[] { (LineString)geometry }));
            else if (geometry is MultiLineString)
                Write(new ShpPolyLineWriter(shp, shx, type), (MultiLineString)geometry);
            else if (geometry is Polygon)
                Write(new ShpPolygonWriter(shp, shx, type), factory.CreateMultiPolygon(new[] { (Polygon)geometry }));
            else
                Write(new ShpPolygonWriter(shp, shx, type), (MultiPolygon)geometry);
            // Past the 100-byte file header and the 8-byte record header.
            return shp.ToArray().Skip(108).ToArray();
        }

        private static void Write<T>(ShpWriter<T> writer, T geometry) where T : Geometry
        {
            using (writer)
            {
                writer.Geometry = geometry;
                writer.Write();
            }
        }
    }
}
