/*
 * Plain data holder pairing an item count with a file size.
 */
namespace VeldaVia.Client.Common
{
    public class VectorDataInfo
    {
        // Properties
        public int Count { get; set; }

        public double FileSize { get; set; }
    }
}
