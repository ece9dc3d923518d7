/*
 * Shows the member top-up window and, once it has loaded, asks the server for a notice for one
 * product. The reply's data is a JSON list of strings. A non-blank first item becomes the visible
 * notice text, and a second item, if present, becomes the link target. Clicking the link opens
 * that target with the shell's default handler. The constructor also publishes the new window
 * through AppContext.MemberRechargeWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VeldaVia;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace VeldaVia.Client.Common
{
    public partial class MemberRechargeView
    {
        private ProductName _productName;

        public MemberRechargeView(ProductName productName)
        {
            _productName = productName;
            InitializeComponent();
            // The shared reference is replaced each time a window is built, so it points at the
            // most recent instance.
            AppContext.MemberRechargeWindow = this;
        }

        private void RadWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The request runs on a worker thread so loading does not block the UI. The body is
            // one form-style pair, for example ProductName=MapBrowser.
            Task t = Task.Factory.StartNew(() =>
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("ProductName=" + this._productName.ToString());
                JsonResponse jsonResponse = ClientCommon.PostData(sb.ToString(), ClientContext.MemberRechargeURL, "请求会员充值信息");
                //返回成功 显示通知文本
                if (jsonResponse.success)
                {
                    string notice1 = jsonResponse.data.ToString();
                    if (!string.IsNullOrWhiteSpace(notice1))
                    {
                        List<string> lstNotice = JsonConvert.DeserializeObject<List<string>>(notice1);
                        if (lstNotice.Count > 0)
                        {
                            string notice = lstNotice[0];
                            if (!string.IsNullOrWhiteSpace(notice))
                            {
                                // The controls belong to the UI thread, so updates are marshalled
                                // through the Dispatcher. The message panel is made visible only
                                // here.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    spMessage.Visibility = Visibility.Visible;
                                    lblNotify.Text = notice;
                                    // The second item is parsed with new Uri, so it must be a
                                    // well-formed absolute address.
                                    if (lstNotice.Count > 1)
                                        linkNotify.NavigateUri = new Uri(lstNotice[1]);
                                }));
                            }
                        }
                    }
                }
            });
        }

        private void linkNotify_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // When no second item arrived, NavigateUri stays null and the click does nothing.
            if (link.NavigateUri != null && !string.IsNullOrWhiteSpace(link.NavigateUri.AbsoluteUri))
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link.NavigateUri.AbsoluteUri));
        }
    }
}
