using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using GMap.NET;
using GMap.NET.MapProviders;
using GMapDownload;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.GMapDownload
{
    public class DownloadCfgFormTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        // The dialog's constructor starts with the licence check, which refuses here. This builds the
        // form without it and does what the constructor does after the check, the background worker's
        // level count included (the service calls behind ClientCommon's own guard are left out).
        private static DownloadCfgForm Behind(RectLatLng area, GMapProvider provider)
        {
            var form = (DownloadCfgForm)FormatterServices.GetUninitializedObject(typeof(DownloadCfgForm));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            Set(form, "downloadLevelCfgs", new List<DownloadLevelCfg>());
            Set(form, "tileDownloaderArgs", new TileDownloaderArgs { MapProvider = provider, DownloadArea = area });
            Set(form, "zoomLevels", new List<int>());
            Set(form, "memberMaxZoomLevel", 18);
            Set(form, "rectLatLng", area);
            Set(form, "mapProvider", provider);
            Call(form, "InitializeComponent");
            Call(form, "InitUI");
            Call(form, "backgroundWorker_DoWork", null, null);
            return form;
        }

        private static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, Private).SetValue(target, value);
        }

        private static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Private).GetValue(target);
        }

        private static void Call(object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, Private).Invoke(target, args.Length == 0 ? null : args);
        }

        private static readonly RectLatLng Beijing = RectLatLng.FromLTRB(116.2, 40.0, 116.6, 39.8);

        // The raster tab lists every level of the provider, deepest first, with the tiles that cover
        // the area (both corner tiles counted) and their size at 15 bytes a tile; OK opens once they are in.
        [Fact]
        public void LevelGrid_CountsTheTilesOfTheAreaAtEachLevel()
        {
            using (var form = Behind(Beijing, new OpenStreetMapProvider()))
            {
                var grid = Get<DataGridView>(form, "dataGridViewLevel");
                var rows = ((BindingList<DownloadLevelCfg>)grid.DataSource).ToList();

                Assert.Equal(Enumerable.Range(0, 20).Reverse(), rows.Select(r => r.ZoomLevel));
                // At level 10 the area spans tile columns 842-843 and rows 387-388.
                DownloadLevelCfg level10 = rows.Single(r => r.ZoomLevel == 10);
                Assert.Equal(new GPoint(842, 387), level10.TopLeft);
                Assert.Equal(new GPoint(843, 388), level10.RightBottom);
                Assert.Equal(4, level10.PreCount);
                Assert.Equal("预计大小:60byte", level10.PreSize);
                Assert.Equal(584 * 381, rows[0].PreCount);
                Assert.Equal("预计大小:3Mb", rows[0].PreSize);
                // The designer's columns show the rows' fields.
                Assert.Equal(19, grid.Rows[0].Cells[1].Value);
                Assert.Equal(222504L, grid.Rows[0].Cells[4].Value);
                Assert.True(Get<Button>(form, "buttonOK").Enabled);
            }
        }

        // "Select all" ticks every level below 18; the levels from 18 on stay for VIP members.
        [Fact]
        public void SelectAll_LeavesTheLevelsFrom18ToMembers()
        {
            using (var form = Behind(Beijing, new OpenStreetMapProvider()))
            {
                form.Show();
                Get<Button>(form, "button3").PerformClick();

                var levels = Get<List<DownloadLevelCfg>>(form, "downloadLevelCfgs");
                Assert.Equal(Enumerable.Range(0, 18).Reverse(), levels.Where(l => l.IsChecked).Select(l => l.ZoomLevel));
            }
        }

        // The region tab offers the formats the IO library can write, databases, PDF and images left
        // out, shown by their display names; the chosen one is the region's output format.
        [Fact]
        public void RegionTab_OffersTheWritableFileFormats()
        {
            using (var form = Behind(Beijing, new OpenStreetMapProvider()))
            {
                var combo = Get<ComboBox>(form, "cbFileFormat");
                var offered = combo.Items.Cast<FileFormatModel>().ToList();

                Assert.NotEmpty(offered);
                Assert.All(offered, f => Assert.True(f.IsOutputEnabled && !(f is DatabaseFormatModel || f is PDFFormatModel || f is ImageFormatModel)));
                Assert.Contains(offered, f => f.Extension == ".geojson" || f.Extension == ".json");
                combo.SelectedIndex = 1;
                Assert.Equal(offered[1].Display, combo.Text);
                Assert.Same(offered[1], form.RegionFileFormat);
            }
        }

        // With no coordinate system chosen, the chosen ones read as none.
        [Fact]
        public void SelectedCoordSys_WithNoSelection_IsNull()
        {
            using (var form = Behind(Beijing, new OpenStreetMapProvider()))
            {
                Assert.Null(form.SelectedCoordSys);
                Assert.Null(form.SelectedCoordSysRegion);
            }
        }

        // Opening the dialog for one vector layer shows the other-vectors tab with that layer ticked.
        [Fact]
        public void ShowDialog_ForALayer_OpensTheOtherVectorsTabWithTheLayerTicked()
        {
            using (var form = Behind(Beijing, new OpenStreetMapProvider()))
            {
                form.Shown += (sender, e) => form.BeginInvoke((Action)form.Close);
                form.ShowDialog(DownloadType.Railway);

                Assert.Equal(7, Get<TabControl>(form, "tabControl1").SelectedIndex);
                Assert.Equal(new List<DownloadType> { DownloadType.Railway }, form.OtherVectorTypes);
            }
        }

        // The installer window downloads in the background; cancelling it closes the window and
        // reports the cancel, so the caller stops.
        [Fact]
        public void Installer_CancelledDownload_ReportsTheCancel()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                string url = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/ace.exe";
                using (var win = new ProgressWin(url))
                using (var giveUp = new Timer { Interval = 10000 })
                {
                    win.Shown += (sender, e) => win.BeginInvoke((Action)(() => Get<Button>(win, "btnCancel").PerformClick()));
                    giveUp.Tick += (sender, e) => win.Close();
                    giveUp.Start();
                    win.ShowDialog();
                    Assert.True(win.IsCancelled);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
