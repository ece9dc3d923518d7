/*
 * Runs a recharge dialog: the user picks a subscription plan, the server returns a payment QR code
 * for it, and a "payment complete" button checks the order with the server. Load makes sure a user
 * is logged in, reads the price list, writes each plan's label, starts a five-minute countdown
 * that closes the form, and preselects a plan from CoinNum. Each plan click goes through
 * SetQRPrice, which caches the server's QRCodeModel per plan in dic, so switching back to a plan
 * reuses the first reply. A notice fetched on a background task and the countdown both reach the
 * controls only through BeginInvoke.
 */
using VeldaVia.Client.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VeldaVia.MapDownloader.Client
{
    public partial class RechargeForm : Form
    {
        /// <summary>
        /// The selected plan and the key into dic; set by the four radio click handlers and read by
        /// SetQRPrice and btnComplete_Click.
        /// </summary>
        ConvertCoinPrice _currentConvertCoinPrice;
        ConvertCoinPrice month1;
        ConvertCoinPrice month3;
        ConvertCoinPrice month6;
        ConvertCoinPrice month12;
        ConvertCoinPrice month1200;
        List<ConvertCoinPrice> lstPrice = new List<ConvertCoinPrice>();
        /// <summary>
        /// One QR reply per plan object, filled on first selection; btnComplete_Click only acts
        /// when the current plan has an entry here.
        /// </summary>
        Dictionary<ConvertCoinPrice, QRCodeModel> dic = new Dictionary<ConvertCoinPrice, QRCodeModel>();
        /// <summary>
        /// Makes the radio-button shift in the notice task happen once per form instance.
        /// </summary>
        bool isFirst = true;

        public RechargeForm()
        {
            InitializeComponent();
        }

        private void RechargeForm_Load(object sender, EventArgs e)
        {
            UserModel user = null;
            // A stored token is tried first; if GetUser returns null the token is cleared and the
            // login dialog is shown once before a second attempt.
            if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
            {
                user = ClientCommon.GetUser();
            }
            if (user == null)
            {
                ClientContext.TokenID = null;
                LoginForm frm = new LoginForm();
                frm.ShowDialog();
                if (!string.IsNullOrWhiteSpace(ClientContext.TokenID))
                {
                    user = ClientCommon.GetUser();
                }
            }
            // The user still cancelled or failed login, so the form stays open with no plans, no
            // QR code and no countdown.
            if (user == null)
            {
                return;
            }

            lstPrice = ClientCommon.GetConvertCoinList();
            // With fewer than four price entries nothing below runs: labels keep their designer
            // text and no plan is selected.
            if (lstPrice.Count >= 4)
            {
                // Entries tagged with this product take priority; the null checks below fall back
                // to untagged entries with the same Month.
                var query = lstPrice.Where(m => m.ProductName == VeldaVia.Client.Common.ProductName.VeldaVia_MapDL.ToString());
                month1 = query.FirstOrDefault(m => m.Month == 1);
                month3 = query.FirstOrDefault(m => m.Month == 3);
                month6 = query.FirstOrDefault(m => m.Month == 6);
                month12 = query.FirstOrDefault(m => m.Month == 12);
                month1200 = query.FirstOrDefault(m => m.Month == 1200);
                if (month1 == null)
                {
                    month1 = lstPrice.FirstOrDefault(m => m.Month == 1 && m.ProductName == null);
                }
                if (month3 == null)
                {
                    month3 = lstPrice.FirstOrDefault(m => m.Month == 3 && m.ProductName == null);
                }
                if (month6 == null)
                {
                    month6 = lstPrice.FirstOrDefault(m => m.Month == 6 && m.ProductName == null);
                }
                if (month12 == null)
                {
                    month12 = lstPrice.FirstOrDefault(m => m.Month == 12 && m.ProductName == null);
                }
                if (month1200 == null)
                {
                    month1200 = lstPrice.FirstOrDefault(m => m.Month == 1200 && m.ProductName == null);
                }

                // Prices are divided by 100 for display in yuan, e.g. Price 1000 shows as 10元.
                rbtnCoin1.Text = month1.Month.ToString() + "个月(原价" + Math.Round(month1.Price * 1.0 / 100) + "元)";
                // The discount is plan price over month1 price times months, rounded to two places
                // and scaled by ten: Price 2700 for 3 months against 1000 gives 2700/3000 = 0.9,
                // shown as 9折.
                rbtnCoin2.Text = month3.Month.ToString() + "个月(原价" + Math.Round(month3.Price * 1.0 / 100) + "元) 优惠" + (Math.Round(month3.Price * 1.0 / (month1.Price * month3.Month.Value * 1.0), 2) * 10) + "折";
                rbtnCoin3.Text = month12.Month.ToString() + "个月(原价" + Math.Round(month12.Price * 1.0 / 100) + "元) 优惠" + (Math.Round(month12.Price * 1.0 / (month1.Price * month12.Month.Value * 1.0), 2) * 10) + "折";
                rbtnCoin4.Text = "永久(原价" + Math.Round(month1200.Price * 1.0 / 100) + "元)";

                // The countdown starts here, so the five-minute close applies only when the price
                // list loaded.
                ShowExpireTime();
                // CoinNum must be set before the form loads for the preselection to take effect.
                SetCoin(CoinNum);
            }

            //检查是否有公告信息
            Task.Factory.StartNew(() =>
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("productType=" + VeldaVia.Client.Common.ProductName.VeldaVia_MapDL.ToString());
                // Posts the product type to the notice endpoint; the reply data is expected to be
                // a JSON list whose first item is the text and second, if present, the link
                // target.
                JsonResponse result = ClientCommon.PostData(sb.ToString(), ClientContext.MemberRechargeURL, ClientContext.GetNotice);
                if (result.success)
                {
                    var response = result.data.ToString();
                    if (!string.IsNullOrWhiteSpace(response))
                    {
                        List<string> lstNotice = JsonConvert.DeserializeObject<List<string>>(response);
                        if (lstNotice.Count > 0)
                        {
                            var notice = lstNotice[0];
                            if (!string.IsNullOrWhiteSpace(notice))
                            {
                                // Runs on the worker thread, so the label is updated on the UI
                                // thread.
                                this.BeginInvoke(new Action(() =>
                                {
                                    linkMessage.LinkBehavior = LinkBehavior.NeverUnderline;
                                    linkMessage.Visible = true;
                                    linkMessage.Text = notice;
                                    if (lstNotice.Count > 1)
                                    {
                                        // The whole notice text becomes the link area, with the
                                        // second list item as its LinkData for
                                        // linkMessage_LinkClicked.
                                        linkMessage.Links.Add(0, notice.Length, lstNotice[1]);
                                    }
                                }));
                            }
                        }
                    }
                }
                if (isFirst)
                {
                    // Queued after any notice update above, and BeginInvoke calls run in order on
                    // the UI thread, so Visible already reflects the notice when this runs.
                    this.BeginInvoke(new Action(() =>
                    {
                        if (!linkMessage.Visible)
                        {
                            // With no notice shown, the plan buttons move up 10 pixels into the
                            // space the notice would use.
                            rbtnCoin1.Location = new Point(rbtnCoin1.Location.X, rbtnCoin1.Location.Y - 10);
                            rbtnCoin2.Location = new Point(rbtnCoin2.Location.X, rbtnCoin2.Location.Y - 10);
                            rbtnCoin3.Location = new Point(rbtnCoin3.Location.X, rbtnCoin3.Location.Y - 10);
                            rbtnCoin4.Location = new Point(rbtnCoin4.Location.X, rbtnCoin4.Location.Y - 10);
                        }
                    }));
                    isFirst = false;
                }
            });
        }

        int bn = 0;
        /// <summary>
        /// Plan number used by SetCoin on load: 1, 2, 4 or anything else; the default 0 selects the
        /// 12-month plan.
        /// </summary>
        public int CoinNum
        {
            get { return bn; }
            set { bn = value; }
        }

        /// <summary>
        /// 设定年费按钮的状态
        /// </summary>
        public void SetCoin(int num)
        {
            // 1 is one month, 2 is three months, 4 is the permanent plan, and every other value
            // falls through to twelve months.
            if (num == 1)
            {
                rbtnCoin1.Checked = true;
                // The handlers ignore their arguments, so calling them with nulls runs the same
                // path as a user click.
                rbtnCoin1_Click(null, null);
            }
            else if (num == 2)
            {
                rbtnCoin2.Checked = true;
                rbtnCoin2_Click(null, null);
            }
            else if (num == 4)
            {
                rbtnCoin4.Checked = true;
                rbtnCoin4_Click(null, null);
            }
            else
            {
                rbtnCoin3.Checked = true;
                rbtnCoin3_Click(null, null);
            }
        }

        /// <summary>
        /// Kept as a field so FormClosing can cancel the countdown worker.
        /// </summary>
        BackgroundWorker bw;
        /// <summary>
        /// 二维码过期
        /// 1.显示过期信息
        /// 2.关闭充值窗口
        /// </summary>
        void ShowExpireTime()
        {
            //用于计时倒数
            int expireSeconds = 300;
            bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += (object sender1, DoWorkEventArgs e1) =>
            {
                BackgroundWorker wk = sender1 as BackgroundWorker;
                // Loops at most 300 times, once per second, unless cancelled.
                while (true)
                {
                    if (wk.CancellationPending)
                    {
                        e1.Cancel = true;
                        return;
                    }
                    if (expireSeconds == 0)
                    {
                        break;
                    }
                    this.BeginInvoke(new Action(() =>
                    {
                        // Shows now plus the remaining seconds; as now grows by one and
                        // expireSeconds drops by one each tick, the displayed expiry time stays
                        // about the same.
                        expire_in.Text = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).AddSeconds(1 * expireSeconds).ToString("yyyy-MM-dd HH:mm:ss");
                    }));
                    Thread.Sleep(1000);
                    --expireSeconds;
                }
            };
            // A cancelled run means the form is already closing, so only a natural end at zero
            // calls Close.
            bw.RunWorkerCompleted += (object sender1, RunWorkerCompletedEventArgs e1) =>
            {
                if (e1.Cancelled)
                {
                    return;
                }
                try
                {
                    this.Close();
                }
                catch
                {
                    //UI 可能已经被关闭
                }
            };
            bw.RunWorkerAsync();
        }

        private void RechargeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bw != null)
            {
                // Sets CancellationPending, which the loop checks once per second, so the
                // completed handler sees Cancelled and skips its own Close.
                bw.CancelAsync();
            }
        }

        private void rbtnCoin1_Click(object sender, EventArgs e)
        {
            _currentConvertCoinPrice = month1;
            // One-month and permanent plans show no discount; the three- and twelve-month handlers
            // compute and show it.
            lblDiscount.Visible = lblDiscountLeft.Visible = lblDiscountRight.Visible = false;
            SetQRPrice();
        }

        private void rbtnCoin2_Click(object sender, EventArgs e)
        {
            _currentConvertCoinPrice = month3;
            // Same formula as the radio label, e.g. 2700 for 3 months against 1000 per month gives
            // 9.
            this.lblDiscount.Text = (Math.Round(_currentConvertCoinPrice.Price * 1.0 / (month1.Price * _currentConvertCoinPrice.Month.Value * 1.0), 2) * 10).ToString();
            lblDiscount.Visible = lblDiscountLeft.Visible = lblDiscountRight.Visible = true;
            SetQRPrice();
        }

        private void rbtnCoin3_Click(object sender, EventArgs e)
        {
            _currentConvertCoinPrice = month12;
            this.lblDiscount.Text = (Math.Round(_currentConvertCoinPrice.Price * 1.0 / (month1.Price * _currentConvertCoinPrice.Month.Value * 1.0), 2) * 10).ToString();
            lblDiscount.Visible = lblDiscountLeft.Visible = lblDiscountRight.Visible = true;
            SetQRPrice();
        }

        private void rbtnCoin4_Click(object sender, EventArgs e)
        {
            _currentConvertCoinPrice = month1200;
            lblDiscount.Visible = lblDiscountLeft.Visible = lblDiscountRight.Visible = false;
            SetQRPrice();
        }

        private void btnComplete_Click(object sender, EventArgs e)
        {
            // Nothing happens if the current plan never got a QR reply cached.
            if (dic.ContainsKey(_currentConvertCoinPrice))
            {
                var model = dic[_currentConvertCoinPrice];
                if (!string.IsNullOrEmpty(model.order_sn))
                {
                    // Both order numbers are needed for the existence check; a reply built locally
                    // after a failed request carries neither.
                    if (!string.IsNullOrEmpty(model.order_sn) && !string.IsNullOrEmpty(model.out_order_sn))
                    {
                        int cnt = 5;
                        int tmpCnt = 0;
                        // Polls up to five times, one second apart, on the UI thread, so the form
                        // is unresponsive for up to about five seconds.
                        for (; tmpCnt < cnt; tmpCnt++)
                        {
                            var res = ClientCommon.GetOrderExist(model.order_sn, model.out_order_sn);
                            if (res)
                            {
                                // The user is reloaded so the message can show the new
                                // MapDownloaderVIPExpireDate.
                                var user = ClientCommon.GetUser();
                                if (user != null)
                                {
                                    MessageBox.Show("充值成功,到期时间:" + user.MapDownloaderVIPExpireDate.Value.ToString("yyyy-MM-dd"));
                                }
                                else
                                {
                                    MessageBox.Show("充值成功");
                                }
                                // Lets the caller of ShowDialog tell a completed recharge from a
                                // plain close.
                                this.DialogResult = DialogResult.OK;
                                this.Close();
                                break;
                            }
                            Thread.Sleep(1000 * 1);
                        }
                        // The counter only reaches five when every check returned false, because a
                        // success breaks out first.
                        if (tmpCnt == cnt)
                        {
                            MessageBox.Show("验证失败，如果你已成功支付，请联系客服");
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("验证失败,请重启客户端后重试或联系客服");
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("充值失败,请联系客服 100001 群100002");
                    Close();
                }
            }
        }

        private void SetQRPrice()
        {
            QRCodeModel model = null;
            // A plan already requested reuses its cached reply instead of creating a new order on
            // the server.
            if (dic.ContainsKey(_currentConvertCoinPrice))
            {
                model = dic[_currentConvertCoinPrice];
            }
            else
            {
                model = GetQR(_currentConvertCoinPrice);
                if (model == null)
                {
                    MessageBox.Show("请求二维码失败,请重启客户端重试");
                    this.Close();
                }
                dic.Add(_currentConvertCoinPrice, model);
            }
            if (model != null)
            {
                if (!string.IsNullOrEmpty(model.qr))
                {
                    // An empty qr string means no payable code was returned, so the image is
                    // cleared instead.
                    picQR.Image = GeneratorQRCode(model.qr);
                }
                else
                {
                    picQR.Image = null;
                }
                // pay_price is treated as a whole number of hundredths: "2700" becomes "27.00";
                // strings of two characters or fewer leave the label as it was.
                if (model.pay_price.Length > 2)
                {
                    lblPayPrice.Text = model.pay_price.Insert(model.pay_price.Length - 2, ".");
                }
            }
        }

        /// <summary>
        /// 发送服务端获取二维码信息
        /// </summary>
        /// <param name="convertCoinPrice">充值类型 套餐</param>
        private QRCodeModel GetQR(ConvertCoinPrice convertCoinPrice)
        {
            bool isSuccess = false;
            StringBuilder sb = new StringBuilder();
            // The request carries the plan price and product type; a failed or unexpected reply is
            // not an error here.
            sb.Append("total_fee=" + convertCoinPrice.Price.ToString());
            sb.Append("&productType=" + VeldaVia.Client.Common.ProductName.VeldaVia_MapDL.ToString());
            //加密算法
            var result = ClientCommon.PostDataDecryptAddToken(sb.ToString(), ClientContext.MemberRechargeURL, "数据加密10");
            if (result.success)
            {
                JsonResponseQR obj = JsonConvert.DeserializeObject<JsonResponseQR>(result.data.ToString());
                if (obj != null)
                {
                    // Only code "0" with msg "success" counts as a real order; anything else falls
                    // through to the local reply below.
                    if (obj.code == "0" && obj.msg == "success")
                    {
                        return obj.data;
                    }
                    else
                    {
                        isSuccess = false;
                    }
                }
            }
            else
            {
                isSuccess = false;
            }

            if (!isSuccess)
            {
                // On failure the plan's own price is shown with no QR image.
                return new QRCodeModel() { pay_price = convertCoinPrice.Price.ToString(), qr = "" };
            }

            return null;
        }

        private Bitmap GeneratorQRCode(string txt)
        {
            ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
            writer.Format = ZXing.BarcodeFormat.QR_CODE;
            // Text is encoded as UTF-8 at the highest error-correction level H.
            writer.Options.Hints.Add(ZXing.EncodeHintType.CHARACTER_SET, "UTF-8");
            //指定纠错等级
            writer.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            // Renders 260×260 with no quiet-zone margin; picQR then stretches it to its 176×170
            // box.
            const int codeWidth = 260;
            writer.Options.Height = codeWidth;
            writer.Options.Width = codeWidth;
            writer.Options.Margin = 0;
            ZXing.Common.BitMatrix bitMatrix = writer.Encode(txt);
            return writer.Write(bitMatrix);
        }

        private void linkMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Marks the clicked link visited so the label shows it in the visited colour.
            linkMessage.Links[linkMessage.Links.IndexOf(e.Link)].Visited = true;
            var link = e.Link.LinkData as string;
            Uri uri;
            // Only an absolute http or https address from the notice is passed to the shell;
            // anything else does nothing.
            if (!string.IsNullOrWhiteSpace(link)
                && Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(link);
            }
        }

    }
}
