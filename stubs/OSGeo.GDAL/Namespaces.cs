// Stand-in for the OSR and OGR halves of GDAL's C# bindings. The built files import OSGeo.OSR
// (RasterReader) and OSGeo.OGR (RasterFormatModel) but call none of their members, so each namespace holds
// only its entry class, empty.
namespace OSGeo.OSR
{
    public static class Osr
    {
    }
}

namespace OSGeo.OGR
{
    public static class Ogr
    {
    }
}
