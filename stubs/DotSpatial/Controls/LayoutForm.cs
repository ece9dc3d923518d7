// Plain stand-in for DotSpatial.Controls' LayoutForm (the print layout): an empty window that keeps
// the map it is given; the library's layout and printing are not rebuilt.
using System.Windows.Forms;

namespace DotSpatial.Controls
{
    public class LayoutForm : Form
    {
        /// <summary>
        /// The map to lay out.
        /// </summary>
        public Map MapControl { get; set; }
    }
}
