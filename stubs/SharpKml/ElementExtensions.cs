// Stand-in for SharpKml.Engine.ElementExtensions: Clone, a deep copy of an element that belongs to no
// parent, so one copy can be given to each placemark.
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public static class ElementExtensions
    {
        public static T Clone<T>(this T element) where T : Element
        {
            return (T)element.CopyElement();
        }
    }
}
