// Stand-in for GMap.NET's WindowsForms map control, markers and internals. The project's files import
// these namespaces (AppContext also names GMapControl in an alias) but call none of their members, so each
// holds one empty class.
namespace GMap.NET.WindowsForms
{
    public class GMapControl
    {
    }
}

namespace GMap.NET.WindowsForms.Markers
{
    public class GMapMarker
    {
    }
}

namespace GMap.NET.Internals
{
    public class TileCache
    {
    }
}
