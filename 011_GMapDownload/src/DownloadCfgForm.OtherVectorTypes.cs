/*
 * Builds a list of download types from the form's eight vector-layer checkboxes, adding one entry
 * per ticked box.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace GMapDownload
{
    public partial class DownloadCfgForm : Form
    {
        /// <summary>
        /// Read-only, and computed from the checkbox state at the moment of each read.
        /// </summary>
        public List<DownloadType> OtherVectorTypes
        {
            get
            {
                // A new list on every read, so callers can change it without affecting the form.
                var list=new List<DownloadType>();

                // The order of these checks sets the list order, so ticking Railway and Water
                // yields Water then Railway.
                if(chkWaterway.Checked)
                    list.Add(DownloadType.Waterway);
                if (chkWater.Checked)
                    list.Add(DownloadType.Water);
                if (chkRailway.Checked)
                    list.Add(DownloadType.Railway);
                if (chkLanduse.Checked)
                    list.Add(DownloadType.Landuse);
                if (chkTrafficPoint.Checked)
                    list.Add(DownloadType.TrafficPoint);
                if (chkTrafficPolygon.Checked)
                    list.Add(DownloadType.TrafficPolygon);
                if (chkTransportPoint.Checked)
                    list.Add(DownloadType.TransportPoint);
                if (chkTransportPolygon.Checked)
                    list.Add(DownloadType.TransportPolygon);

                // Empty, never null, when no box is ticked.
                return list;
            }
        }
    }
}
