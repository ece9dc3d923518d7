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
            Controls.Add(area);
            Controls.Add(MainMenu);
            MainMenuStrip = MainMenu;
        }

        private static NumericUpDown AreaBox(double value)
        {
            return new NumericUpDown { Minimum = -180, Maximum = 180, DecimalPlaces = 6, Increment = 0.1m, Width = 100, Value = (decimal)value };
        }
    }
}
