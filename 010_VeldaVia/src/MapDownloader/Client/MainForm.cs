using System;
using System.Windows.Forms;

namespace VeldaVia.MapDownloader.Client
{
    /// <summary>
    /// 主窗口：保存下载范围（经纬度）与地图源，菜单把它们交给各个对话框。
    /// </summary>
    public class MainForm : Form
    {
        internal readonly MenuStrip MainMenu = new MenuStrip();
        internal readonly NumericUpDown AreaLeft = AreaBox(116.2);
        internal readonly NumericUpDown AreaTop = AreaBox(40.0);
        internal readonly NumericUpDown AreaRight = AreaBox(116.6);
        internal readonly NumericUpDown AreaBottom = AreaBox(39.8);

        public MainForm()
        {
            Text = "VeldaVia Map Downloader";
            Width = 640;
            Height = 200;
            var area = new FlowLayoutPanel { Dock = DockStyle.Fill };
            foreach (var (label, box) in new[] { ("West", AreaLeft), ("North", AreaTop), ("East", AreaRight), ("South", AreaBottom) })
            {
                area.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(3, 6, 0, 0) });
                area.Controls.Add(box);
            }
            MainMenu.Items.Add(new ToolStripMenuItem("Region map", null, (sender, e) => OpenRegionMap()));
            Controls.Add(area);
            Controls.Add(MainMenu);
            MainMenuStrip = MainMenu;
        }

        /// <summary>
        /// Shows why the region map did not open (tests put their own here: a MessageBox would wait for a click).
        /// </summary>
        internal static Action<Exception> ShowRegionMapError = error => MessageBox.Show(error.GetBaseException().Message, "Region map");

        /// <summary>
        /// Opens the region map (MapControl) in its own window. The control's constructor asks ClientCommon,
        /// which refuses our build (its licence check; under Mono, which has no WPF, loading ClientContext
        /// fails first): then no window opens and the reason is shown.
        /// </summary>
        internal void OpenRegionMap()
        {
            var window = new Form { Text = "Region map", Width = 1000, Height = 700 };
            try
            {
                window.Controls.Add(new VeldaVia.Controls.MapControl { Dock = DockStyle.Fill });
            }
            catch (Exception error)
            {
                window.Dispose();
                ShowRegionMapError(error);
                return;
            }
            window.Show(this);
        }

        private static NumericUpDown AreaBox(double value)
        {
            return new NumericUpDown { Minimum = -180, Maximum = 180, DecimalPlaces = 6, Increment = 0.1m, Width = 100, Value = (decimal)value };
        }
    }
}
