namespace VeldaVia.Client.Common
{
    /// <summary>
    /// The products that share this client layer. A value's name is what the requests send
    /// (productName, softName) and what the install folders are called.
    /// </summary>
    public enum ProductName
    {
        GeoConverter,
        GeoConverter3D,
        GIS4CAD,
        MapBrowser,
        Map3DBrowser,
        MapDownloader,
        GIS_MapDownloader,
        Geo_EasyGISUnion_DD,
        VeldaVia,
        VeldaVia_MapDL,
        Map,
        VIPArea,
        Course,
        房屋建筑AE
    }
}
