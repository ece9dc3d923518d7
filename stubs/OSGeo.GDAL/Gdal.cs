// Stand-in for OSGeo.GDAL.Gdal, Access and DataType of GDAL's C# bindings: registering the drivers,
// opening a dataset and finding a driver, handed on to the GDAL C library (GdalNative).
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    /// <summary>GDAL's access modes (GDALAccess).</summary>
    public enum Access
    {
        GA_ReadOnly = 0,
        GA_Update = 1
    }

    /// <summary>GDAL's pixel data types (GDALDataType), with the C library's values.</summary>
    public enum DataType
    {
        GDT_Unknown = 0,
        GDT_Byte = 1,
        GDT_UInt16 = 2,
        GDT_Int16 = 3,
        GDT_UInt32 = 4,
        GDT_Int32 = 5,
        GDT_Float32 = 6,
        GDT_Float64 = 7,
        GDT_CInt16 = 8,
        GDT_CInt32 = 9,
        GDT_CFloat32 = 10,
        GDT_CFloat64 = 11,
        GDT_UInt64 = 12,
        GDT_Int64 = 13
    }

    public static class Gdal
    {
        /// <summary>Progress callback (GDALProgressFunc): return 0 to stop the operation.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GDALProgressFuncDelegate(double Complete, IntPtr Message, IntPtr Data);

        /// <summary>Registers every format driver; needed once before any Open or GetDriverByName.</summary>
        public static void AllRegister()
        {
            GdalNative.GDALAllRegister();
        }

        /// <summary>Opens a raster; throws ApplicationException with GDAL's message when it can't.</summary>
        public static Dataset Open(string utf8_path, Access eAccess)
        {
            return new Dataset(GdalNative.Check(GdalNative.GDALOpen(utf8_path, eAccess), "Open " + utf8_path));
        }

        /// <summary>The driver of that short name ("GTiff", "PNG", ...), or null when there is none.</summary>
        public static Driver GetDriverByName(string name)
        {
            IntPtr handle = GdalNative.GDALGetDriverByName(name);
            return handle == IntPtr.Zero ? null : new Driver(handle);
        }
    }
}
