// Stand-in for DotSpatial.Data.Forms' attribute display: the map's Info tool shows the attributes
// of the features under the mouse in a message box.
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace DotSpatial.Data.Forms
{
    public static class FeatureInfoDialog
    {
        /// <summary>
        /// Shows each feature's layer name and its attribute values; nothing when the list is
        /// empty.
        /// </summary>
        public static void Show(IWin32Window owner, IList<(string Layer, IFeature Feature)> features)
        {
            if (features.Count == 0) return;
            var text = new StringBuilder();
            foreach (var (layer, feature) in features)
            {
                text.AppendLine("[" + layer + "]");
                DataRow row = feature.DataRow;
                if (row == null) continue;
                foreach (DataColumn column in row.Table.Columns)
                {
                    text.AppendLine(column.ColumnName + ": " + row[column]);
                }
            }
            MessageBox.Show(owner, text.ToString(), "Info");
        }
    }
}
