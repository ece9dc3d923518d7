// Stand-in for the native half of GDAL's C# bindings: the GDAL C API functions the stand-in calls, by
// P/Invoke to Debian's libgdal32 (libgdal.so.32; Debian ships no libgdal.so link, so the file is named).
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    internal static class GdalNative
    {
        private const string Lib = "libgdal.so.32";

        [DllImport(Lib)] internal static extern void GDALAllRegister();
        [DllImport(Lib)] internal static extern IntPtr GDALOpen([MarshalAs(UnmanagedType.LPStr)] string fileName, Access access);
        [DllImport(Lib)] internal static extern void GDALClose(IntPtr dataset);
        [DllImport(Lib)] internal static extern void GDALFlushCache(IntPtr dataset);
        [DllImport(Lib)] internal static extern IntPtr GDALGetDriverByName([MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport(Lib)]
        internal static extern IntPtr GDALCreate(IntPtr driver, [MarshalAs(UnmanagedType.LPStr)] string fileName,
            int xSize, int ySize, int bands, DataType type,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] options);

        [DllImport(Lib)]
        internal static extern IntPtr GDALCreateCopy(IntPtr driver, [MarshalAs(UnmanagedType.LPStr)] string fileName,
            IntPtr source, int strict, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] options,
            Gdal.GDALProgressFuncDelegate progress, [MarshalAs(UnmanagedType.LPStr)] string progressData);

        [DllImport(Lib)] internal static extern int GDALGetRasterXSize(IntPtr dataset);
        [DllImport(Lib)] internal static extern int GDALGetRasterYSize(IntPtr dataset);
        [DllImport(Lib)] internal static extern int GDALGetRasterCount(IntPtr dataset);
        [DllImport(Lib)] internal static extern IntPtr GDALGetRasterBand(IntPtr dataset, int band);
        [DllImport(Lib)] internal static extern int GDALGetGeoTransform(IntPtr dataset, [Out] double[] transform);
        [DllImport(Lib)] internal static extern int GDALSetGeoTransform(IntPtr dataset, double[] transform);
        [DllImport(Lib)] internal static extern IntPtr GDALGetProjectionRef(IntPtr dataset);
        [DllImport(Lib)] internal static extern int GDALSetProjection(IntPtr dataset, [MarshalAs(UnmanagedType.LPStr)] string wkt);

        [DllImport(Lib)]
        internal static extern int GDALDatasetRasterIO(IntPtr dataset, int rwFlag, int xOff, int yOff, int xSize, int ySize,
            [In, Out] byte[] buffer, int bufXSize, int bufYSize, DataType bufType, int bandCount, int[] bandMap,
            int pixelSpace, int lineSpace, int bandSpace);

        [DllImport(Lib)]
        internal static extern int GDALRasterIO(IntPtr band, int rwFlag, int xOff, int yOff, int xSize, int ySize,
            [In, Out] byte[] buffer, int bufXSize, int bufYSize, DataType bufType, int pixelSpace, int lineSpace);

        [DllImport(Lib)] internal static extern DataType GDALGetRasterDataType(IntPtr band);
        [DllImport(Lib)] internal static extern int GDALSetRasterNoDataValue(IntPtr band, double value);
        [DllImport(Lib)] internal static extern IntPtr GDALGetRasterColorTable(IntPtr band);
        [DllImport(Lib)] internal static extern IntPtr GDALGetColorEntry(IntPtr table, int index);

        [DllImport(Lib)] internal static extern IntPtr CPLGetLastErrorMsg();

        internal const int Read = 0, Write = 1;
        private const int CE_Failure = 3;

        /// <summary>GDAL's option lists are NULL-terminated string arrays.</summary>
        internal static string[] OptionList(string[] options)
        {
            if (options == null)
                return null;
            var list = new string[options.Length + 1];
            Array.Copy(options, list, options.Length);
            return list;
        }

        /// <summary>Throws GDAL's last error message, as the bindings do when a call fails.</summary>
        internal static ApplicationException Error(string what)
        {
            string message = Marshal.PtrToStringAnsi(CPLGetLastErrorMsg());
            return new ApplicationException(string.IsNullOrEmpty(message) ? what + " failed" : message);
        }

        internal static IntPtr Check(IntPtr handle, string what)
        {
            if (handle == IntPtr.Zero)
                throw Error(what);
            return handle;
        }

        internal static void Check(int cplErr, string what)
        {
            if (cplErr >= CE_Failure)
                throw Error(what);
        }
    }
}
