// Stand-in for OSGeo.GDAL.Driver of GDAL's C# bindings: creating a raster, or a copy of one, through a
// format driver of the GDAL C library (GDALCreate, GDALCreateCopy).
using System;

namespace OSGeo.GDAL
{
    public class Driver
    {
        private readonly IntPtr _handle;

        internal Driver(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>Creates a new raster; options are the driver's creation options ("COMPRESS=DEFLATE").</summary>
        public Dataset Create(string utf8_path, int xsize, int ysize, int bands, DataType eType, string[] options)
        {
            IntPtr ds = GdalNative.GDALCreate(_handle, utf8_path, xsize, ysize, bands, eType, GdalNative.OptionList(options));
            return new Dataset(GdalNative.Check(ds, "Create " + utf8_path));
        }

        /// <summary>Copies a whole dataset to this driver's format; strict 1 fails where the format can't hold the source.</summary>
        public Dataset CreateCopy(string utf8_path, Dataset src, int strict, string[] options,
            Gdal.GDALProgressFuncDelegate callback, string callback_data)
        {
            IntPtr ds = GdalNative.GDALCreateCopy(_handle, utf8_path, src.Handle, strict, GdalNative.OptionList(options),
                callback, callback_data);
            GC.KeepAlive(callback);
            return new Dataset(GdalNative.Check(ds, "CreateCopy " + utf8_path));
        }
    }
}
