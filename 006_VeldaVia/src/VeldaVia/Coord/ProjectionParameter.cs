/*
 * Holds one named numeric projection parameter as a name and value pair, set through the
 * constructor and writable afterwards.
 */
namespace VeldaVia.Coord
{
    /// <summary>投影参数</summary>
    internal class ProjectionParameter
    {
        public ProjectionParameter(string Name, double Value)
        {
            this.Name = Name;
            this.Value = Value;
        }

        /// <summary>名称</summary>
        public string Name { get; set; }

        /// <summary>值</summary>
        public double Value { get; set; }
    }
}
