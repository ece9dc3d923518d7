using System;
using System.Threading;
using System.Windows.Forms;
using GMap.NET;
using GMap.NET.MapProviders;
using GMapDownload;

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
        internal readonly GMapProvider MapProvider = new OpenStreetMapProvider();

        public MainForm()
        {
            Text = "地图下载器";
            Width = 640;
            Height = 200;
            var area = new FlowLayoutPanel { Dock = DockStyle.Fill };
            foreach (var (label, box) in new[] { ("西", AreaLeft), ("北", AreaTop), ("东", AreaRight), ("南", AreaBottom) })
            {
                area.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(3, 6, 0, 0) });
                area.Controls.Add(box);
            }
            Controls.Add(area);
            Controls.Add(MainMenu);
            MainMenu.Items.Add(DownloadMenu());
            MainMenu.Items.Add(new ToolStripMenuItem("行政区划地图", null, (sender, e) => OpenRegionMap()));
            MainMenu.Items.Add(JobMenu("账号", ("登录", () => OpenDialog(new LoginForm())), ("修改密码", () => OpenDialog(new ChangePasswordForm())),
                ("忘记密码", () => OpenDialog(new ForgetPasswordForm())), ("VIP充值", () => OpenDialog(new RechargeForm()))));
            MainMenu.Items.Add(JobMenu("安装", ("地图浏览器", () => Common.InstallMapBrowser(this)), ("三维地图浏览器", () => Common.InstallMap3DBrowser(this)),
                (".NET 4.8", () => Common.InstallDotNet48(this))));
            MainMenuStrip = MainMenu;
        }

        /// <summary>
        /// 下载菜单：每种下载类型一项，为窗口的范围与地图源打开下载设置对话框。
        /// </summary>
        private ToolStripMenuItem DownloadMenu()
        {
            var menu = new ToolStripMenuItem("下载");
            foreach (DownloadType type in Enum.GetValues(typeof(DownloadType)))
            {
                // type is the foreach variable, and C# 5 and later give each pass its own copy. So
                // every item opens the download type it was built for.
                menu.DropDownItems.Add(EnumHelper.GetEnumItemText(type), null, (sender, e) => OpenDownloadCfgForm(type));
            }
            return menu;
        }

        private void OpenDownloadCfgForm(DownloadType type)
        {
            try
            {
                // FromLTRB takes west, north, east, south. With the default boxes this is 116.2 to
                // 116.6 east and 39.8 to 40.0 north, which is 0.4 by 0.2 degrees.
                var area = RectLatLng.FromLTRB((double)AreaLeft.Value, (double)AreaTop.Value, (double)AreaRight.Value, (double)AreaBottom.Value);
                using (var form = new DownloadCfgForm(area, MapProvider))
                {
                    form.ShowDialog(type);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// 在单独的窗口中打开行政区划地图（MapControl）。控件的构造函数询问 ClientCommon，其校验拒绝本程序
        /// （在没有 WPF 的 Mono 下，加载 ClientContext 先已失败）：此时不打开窗口，只显示原因。
        /// </summary>
        internal void OpenRegionMap()
        {
            var window = new Form { Text = "行政区划地图", Width = 1000, Height = 700 };
            try
            {
                window.Controls.Add(new VeldaVia.Controls.MapControl { Dock = DockStyle.Fill });
            }
            catch (Exception error)
            {
                // The half-built window is disposed here, so a throwing control constructor leaves
                // no hidden form behind.
                window.Dispose();
                ShowError(error);
                return;
            }
            window.Show(this);
        }

        /// <summary>
        /// 一个菜单：每项运行一件工作，工作停下时显示原因（账号对话框与组件安装经 ClientCommon，其校验拒绝本程序）。
        /// </summary>
        private ToolStripMenuItem JobMenu(string text, params (string Text, Action Job)[] items)
        {
            var menu = new ToolStripMenuItem(text);
            foreach (var item in items)
            {
                // Each entry captures its own item, and a job that throws is shown here instead of
                // leaving the click handler.
                menu.DropDownItems.Add(item.Text, null, (sender, e) =>
                {
                    try
                    {
                        item.Job();
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                });
            }
            return menu;
        }

        /// <summary>
        /// 打开对话框；对话框里的工作停下时（例如 ClientCommon 的校验拒绝本程序），由本窗口显示原因。
        /// </summary>
        private void OpenDialog(Form dialog)
        {
            // Unhandled exceptions from the dialog's event handlers surface through
            // Application.ThreadException, not through ShowDialog. The handler is attached only
            // while this dialog is open, and finally removes it even when ShowDialog throws.
            ThreadExceptionEventHandler showError = (sender, e) => ShowError(e.Exception);
            Application.ThreadException += showError;
            try
            {
                using (dialog)
                {
                    dialog.ShowDialog(this);
                }
            }
            finally
            {
                Application.ThreadException -= showError;
            }
        }

        /// <summary>
        /// 显示某项工作停下的原因，例如对话框的校验拒绝了本程序。
        /// </summary>
        internal virtual void ShowError(Exception ex)
        {
            // GetBaseException shows the innermost cause, for example the exception wrapped in a
            // TargetInvocationException.
            MessageBox.Show(this, ex.GetBaseException().Message, Text);
        }

        private static NumericUpDown AreaBox(double value)
        {
            // Value is set after Minimum and Maximum in the initializer. Set first, 116.2 would be
            // checked against the default range of 0 to 100. The same range of -180 to 180 serves
            // both the longitude and the latitude boxes.
            return new NumericUpDown { Minimum = -180, Maximum = 180, DecimalPlaces = 6, Increment = 0.1m, Width = 100, Value = (decimal)value };
        }
    }
}
