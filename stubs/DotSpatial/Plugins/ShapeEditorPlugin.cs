// Plain stand-in for DotSpatial.Plugins.ShapeEditor: ShapeEditorPlugin, of which the project calls
// the vertex move tool; the library's editing is not rebuilt, so the tool does nothing.
using DotSpatial.Controls;

namespace DotSpatial.Plugins.ShapeEditor
{
    public class ShapeEditorPlugin : Extension
    {
        /// <summary>
        /// The library's vertex move tool: does nothing.
        /// </summary>
        public void MoveVertex()
        {
        }
    }
}
