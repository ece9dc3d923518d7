// Stand-in for DotSpatial.Data's image data: ImageData and InRamImageData, a bitmap placed on an
// extent in map units.
using System.Drawing;
using DotSpatial.Projections;

namespace DotSpatial.Data
{
    public class ImageData : IDataSet
    {
        public string Name { get; set; }
        public Extent Extent { get; set; }
        public ProjectionInfo Projection { get; set; }
        /// <summary>
        /// The picture, or null for an image without pixels yet.
        /// </summary>
        public Bitmap Bitmap { get; set; }
    }

    /// <summary>
    /// An image held in memory.
    /// </summary>
    public class InRamImageData : ImageData
    {
        public InRamImageData(Bitmap bitmap, Extent extent)
        {
            Bitmap = bitmap;
            Extent = extent;
        }
    }
}
