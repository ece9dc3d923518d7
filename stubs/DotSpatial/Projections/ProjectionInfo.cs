// Stand-in for DotSpatial.Projections' ProjectionInfo: the coordinate system a data set says it is
// in. It is kept as given; the stand-in map draws coordinates as they are and reprojects nothing.
namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        public string Name { get; set; }
    }
}
