// Stand-in for OSGeo.GDAL.Band, ColorTable and ColorEntry of GDAL's C# bindings: one band of a raster of the
// GDAL C library, its data type, pixel reads and writes (GDALRasterIO), no-data value and colour table.
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    public class Band
    {
        private readonly IntPtr _handle;

        internal Band(IntPtr handle)
        {
            _handle = handle;
        }

        public DataType DataType
        {
            get { return GdalNative.GDALGetRasterDataType(_handle); }
        }

        /// <summary>Reads a window of the band into buffer as bytes; zero spacings mean packed.</summary>
        public void ReadRaster(int xOff, int yOff, int xSize, int ySize, byte[] buffer, int buf_xSize, int buf_ySize,
            int pixelSpace, int lineSpace)
        {
            GdalNative.Check(GdalNative.GDALRasterIO(_handle, GdalNative.Read, xOff, yOff, xSize, ySize, buffer,
                buf_xSize, buf_ySize, DataType.GDT_Byte, pixelSpace, lineSpace), "ReadRaster");
        }

        /// <summary>Writes buffer's bytes to a window of the band; zero spacings mean packed.</summary>
        public void WriteRaster(int xOff, int yOff, int xSize, int ySize, byte[] buffer, int buf_xSize, int buf_ySize,
            int pixelSpace, int lineSpace)
        {
            GdalNative.Check(GdalNative.GDALRasterIO(_handle, GdalNative.Write, xOff, yOff, xSize, ySize, buffer,
                buf_xSize, buf_ySize, DataType.GDT_Byte, pixelSpace, lineSpace), "WriteRaster");
        }

        public void SetNoDataValue(double d)
        {
            GdalNative.Check(GdalNative.GDALSetRasterNoDataValue(_handle, d), "SetNoDataValue");
        }

        /// <summary>The band's palette, or null when the band has none.</summary>
        public ColorTable GetRasterColorTable()
        {
            IntPtr table = GdalNative.GDALGetRasterColorTable(_handle);
            return table == IntPtr.Zero ? null : new ColorTable(table);
        }
    }

    /// <summary>A band's palette, owned by its band.</summary>
    public class ColorTable
    {
        private readonly IntPtr _handle;

        internal ColorTable(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>The entry at that index, or null past the table's end.</summary>
        public ColorEntry GetColorEntry(int entry)
        {
            IntPtr e = GdalNative.GDALGetColorEntry(_handle, entry);
            if (e == IntPtr.Zero)
                return null;
            return new ColorEntry
            {
                c1 = Marshal.ReadInt16(e, 0),
                c2 = Marshal.ReadInt16(e, 2),
                c3 = Marshal.ReadInt16(e, 4),
                c4 = Marshal.ReadInt16(e, 6)
            };
        }
    }

    /// <summary>One palette colour (GDALColorEntry): red, green, blue, alpha for RGB tables.</summary>
    public class ColorEntry
    {
        public short c1;
        public short c2;
        public short c3;
        public short c4;
    }
}
