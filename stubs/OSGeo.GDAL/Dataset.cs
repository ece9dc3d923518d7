// Stand-in for OSGeo.GDAL.Dataset of GDAL's C# bindings: an open raster of the GDAL C library, its size,
// bands, geotransform and projection, and pixel reads and writes across bands (GDALDatasetRasterIO).
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    public class Dataset : IDisposable
    {
        internal IntPtr Handle { get; private set; }

        internal Dataset(IntPtr handle)
        {
            Handle = handle;
        }

        public int RasterXSize
        {
            get { return GdalNative.GDALGetRasterXSize(Handle); }
        }

        public int RasterYSize
        {
            get { return GdalNative.GDALGetRasterYSize(Handle); }
        }

        public int RasterCount
        {
            get { return GdalNative.GDALGetRasterCount(Handle); }
        }

        /// <summary>Band nBand, counted from 1.</summary>
        public Band GetRasterBand(int nBand)
        {
            return new Band(GdalNative.Check(GdalNative.GDALGetRasterBand(Handle, nBand), "GetRasterBand"));
        }

        /// <summary>Fills argout with the six geotransform terms; a raster without one gives (0, 1, 0, 0, 0, 1).</summary>
        public void GetGeoTransform(double[] argout)
        {
            GdalNative.GDALGetGeoTransform(Handle, argout);
        }

        public void SetGeoTransform(double[] argin)
        {
            GdalNative.Check(GdalNative.GDALSetGeoTransform(Handle, argin), "SetGeoTransform");
        }

        /// <summary>The coordinate system as WKT, empty when the raster has none.</summary>
        public string GetProjection()
        {
            return Marshal.PtrToStringAnsi(GdalNative.GDALGetProjectionRef(Handle)) ?? string.Empty;
        }

        public void SetProjection(string prj)
        {
            GdalNative.Check(GdalNative.GDALSetProjection(Handle, prj), "SetProjection");
        }

        /// <summary>Reads a window of the bands in bandMap into buffer as bytes; zero spacings mean packed.</summary>
        public void ReadRaster(int xOff, int yOff, int xSize, int ySize, byte[] buffer, int buf_xSize, int buf_ySize,
            int bandCount, int[] bandMap, int pixelSpace, int lineSpace, int bandSpace)
        {
            GdalNative.Check(GdalNative.GDALDatasetRasterIO(Handle, GdalNative.Read, xOff, yOff, xSize, ySize, buffer,
                buf_xSize, buf_ySize, DataType.GDT_Byte, bandCount, bandMap, pixelSpace, lineSpace, bandSpace), "ReadRaster");
        }

        /// <summary>Writes buffer's bytes to a window of the bands in bandMap; zero spacings mean packed.</summary>
        public void WriteRaster(int xOff, int yOff, int xSize, int ySize, byte[] buffer, int buf_xSize, int buf_ySize,
            int bandCount, int[] bandMap, int pixelSpace, int lineSpace, int bandSpace)
        {
            GdalNative.Check(GdalNative.GDALDatasetRasterIO(Handle, GdalNative.Write, xOff, yOff, xSize, ySize, buffer,
                buf_xSize, buf_ySize, DataType.GDT_Byte, bandCount, bandMap, pixelSpace, lineSpace, bandSpace), "WriteRaster");
        }

        public void FlushCache()
        {
            GdalNative.GDALFlushCache(Handle);
        }

        /// <summary>Closes the raster, writing what is left to its file.</summary>
        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
                GdalNative.GDALClose(Handle);
            Handle = IntPtr.Zero;
        }
    }
}
