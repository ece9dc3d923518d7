/*
 * Plain data holder pairing a DEM name with its download URL.
 */
namespace VeldaVia.Client.Common
{
    public class DEMModel
    {
        // Properties
        public string DEMDownloadUrl { get; set; }

        public string Name { get; set; }
    }
}
