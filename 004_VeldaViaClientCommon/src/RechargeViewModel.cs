/*
 * Runs a recharge dialog where the user picks a coin-price tier, gets a payment QR code for it and
 * then confirms the payment. LoadedCommand loads the tier list, builds the button labels, starts a
 * 300-second countdown that ends with a false DialogResult, and preselects tier three or tier two
 * depending on the user's IsPay flag. Each tier command stores its tier in
 * _currentConvertCoinPrice and calls SetQRPrice, which fetches a QR model through GetQR once per
 * tier and caches it in dic. PayConfirmCommand reads the cached model for the selected tier and
 * polls the server until the order is found or the attempts run out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SimpleMvvmToolkit;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// Every property setter raises a change notification through NotifyPropertyChanged, so the
    /// bound view refreshes on each assignment, including assignments made from background work.
    /// </summary>
    public class RechargeViewModel : ViewModelBase<RechargeViewModel>
    {
        /// <summary>
        /// Passed on to the login, user and request helpers so that each server call names the same
        /// product.
        /// </summary>
        private ProductName _productName;

        /// <summary>
        /// Button label text for the tiers, filled by LoadedCommand from lst entries 0 to 3.
        /// </summary>
        private string _coin1;
        private string _coin2;
        private string _coin3;
        private string _coin4;
        private string _coin5;
        private BitmapImage _qrCode;

        /// <summary>
        /// Amount to pay with two decimals inserted by SetQRPrice, e.g. a raw "1000" is shown as
        /// "10.00".
        /// </summary>
        private string _payPrice;
        /// <summary>
        /// Hidden while SetQRPrice works and shown again once a model is applied.
        /// </summary>
        private Visibility _isPayPriceVisibility;

        private string _discount;
        private Visibility _isDiscountVisibility;

        /// <summary>
        /// Countdown text, rewritten about once a second by the worker that ShowExpireTime starts.
        /// </summary>
        private string _expire_in;

        /// <summary>
        /// Selection flags for the tier buttons; the constructor sets only tier two, and
        /// LoadedCommand sets tier three for users whose IsPay is true.
        /// </summary>
        private bool _isCoin1Checked;
        private bool _isCoin2Checked;
        private bool _isCoin3Checked;
        private bool _isCoin4Checked;
        private bool _isCoin5Checked;

        /// <summary>
        /// Set to true after a confirmed payment, an expired order or a failed QR fetch, and to
        /// false when the countdown ends.
        /// </summary>
        private bool? _dialogResult;

        private bool _isBusy;
        private string _busyContent;

        /// <summary>
        /// Coins per yuan of the first tier, used as the baseline for GetDiscount, e.g. 100 coins
        /// for a Price of 1000 gives 100 / 10 = 10.
        /// </summary>
        private double _baseDiscount;

        /// <summary>
        /// Tier chosen by the last tier command; SetQRPrice and PayConfirmCommand both key into dic
        /// with it.
        /// </summary>
        private ConvertCoinPrice _currentConvertCoinPrice;

        /// <summary>
        /// Tiers from the server; index 0 to 4 map to the buttons Coin1 to Coin5.
        /// </summary>
        private List<ConvertCoinPrice> lst = new List<ConvertCoinPrice>();

        /// <summary>
        /// Cache of one QR model per tier, so choosing a tier again reuses the same order instead
        /// of requesting a new one.
        /// </summary>
        private Dictionary<ConvertCoinPrice, QRCodeModel> dic = new Dictionary<ConvertCoinPrice, QRCodeModel>();

        /// <summary>
        /// Serializes SetQRPrice so that two tier commands can't both miss the cache and add the
        /// same key to dic, which would make Dictionary.Add throw.
        /// </summary>
        private readonly object _qrLock = new object();

        /// <summary>
        /// Pay price and discount stay hidden until a tier is applied, and tier two is the default
        /// selection.
        /// </summary>
        public RechargeViewModel(ProductName productName)
        {
            this._productName = productName;
            _isPayPriceVisibility = Visibility.Collapsed;
            _isDiscountVisibility = Visibility.Collapsed;
            _isCoin2Checked = true;
        }

        public string Coin1
        {
            get
            {
                return _coin1;
            }
            set
            {
                _coin1 = value;
                this.NotifyPropertyChanged(m => m.Coin1);
            }
        }

        public string Coin2
        {
            get
            {
                return _coin2;
            }
            set
            {
                _coin2 = value;
                this.NotifyPropertyChanged(m => m.Coin2);
            }
        }

        public string Coin3
        {
            get
            {
                return _coin3;
            }
            set
            {
                _coin3 = value;
                this.NotifyPropertyChanged(m => m.Coin3);
            }
        }

        public string Coin4
        {
            get
            {
                return _coin4;
            }
            set
            {
                _coin4 = value;
                this.NotifyPropertyChanged(m => m.Coin4);
            }
        }

        public string Coin5
        {
            get
            {
                return _coin5;
            }
            set
            {
                _coin5 = value;
                this.NotifyPropertyChanged(m => m.Coin5);
            }
        }

        public BitmapImage QRCodeImage
        {
            get
            {
                return _qrCode;
            }
            set
            {
                _qrCode = value;
                this.NotifyPropertyChanged(m => m.QRCodeImage);
            }
        }
                
        public string PayPrice
        {
            get
            {
                return _payPrice;
            }
            set
            {
                _payPrice = value;
                this.NotifyPropertyChanged(m => m.PayPrice);
            }
        }

        public Visibility IsPayPriceVisibility
        {
            get
            {
                return _isPayPriceVisibility;
            }
            set
            {
                _isPayPriceVisibility = value;
                this.NotifyPropertyChanged(m => m.IsPayPriceVisibility);
            }
        }

        public string Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                _discount = value;
                this.NotifyPropertyChanged(m => m.Discount);
            }
        }

        public Visibility IsDiscountVisibility
        {
            get
            {
                return _isDiscountVisibility;
            }
            set
            {
                _isDiscountVisibility = value;
                this.NotifyPropertyChanged(m => m.IsDiscountVisibility);
            }
        }

        public string expire_in
        {
            get
            {
                return _expire_in;
            }
            set
            {
                _expire_in = value;
                this.NotifyPropertyChanged(m => m.expire_in);
            }
        }

        public bool IsCoin1Checked
        {
            get
            {
                return _isCoin1Checked;
            }
            set
            {
                _isCoin1Checked = value;
                this.NotifyPropertyChanged(m => m.IsCoin1Checked);
            }
        }

        public bool IsCoin2Checked
        {
            get
            {
                return _isCoin2Checked;
            }
            set
            {
                _isCoin2Checked = value;
                this.NotifyPropertyChanged(m => m.IsCoin2Checked);
            }
        }

        public bool IsCoin3Checked
        {
            get
            {
                return _isCoin3Checked;
            }
            set
            {
                _isCoin3Checked = value;
                this.NotifyPropertyChanged(m => m.IsCoin3Checked);
            }
        }

        public bool IsCoin4Checked
        {
            get
            {
                return _isCoin4Checked;
            }
            set
            {
                _isCoin4Checked = value;
                this.NotifyPropertyChanged(m => m.IsCoin4Checked);
            }
        }

        public bool IsCoin5Checked
        {
            get
            {
                return _isCoin5Checked;
            }
            set
            {
                _isCoin5Checked = value;
                this.NotifyPropertyChanged(m => m.IsCoin5Checked);
            }
        }

        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                _dialogResult = value;
                this.NotifyPropertyChanged(m => m.DialogResult);
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                this.NotifyPropertyChanged(m => m.IsBusy);
            }
        }

        public string BusyContent
        {
            get
            {
                return _busyContent;
            }
            set
            {
                _busyContent = value;
                this.NotifyPropertyChanged(m => m.BusyContent);
            }
        }
        

        /// <summary>
        /// Each read of this property builds a new command, and the same holds for the tier and
        /// confirm commands below.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {                      

                    ClientCommon.CheckTokenAndLogin(AppContext.RechargeWindow, _productName);

                    lst = ClientCommon.GetConvertCoinList();
                    // With fewer than four tiers nothing is labelled, no countdown starts and the
                    // price stays hidden; the tier commands further need five entries before they
                    // act.
                    if (lst.Count >= 4)
                    {
                        //根据当前价格获取基础折扣
                        _baseDiscount = lst[0].ConvertCoin / (lst[0].Price / 100d);

                        // Price is divided by 100 and rounded for display, e.g. a Price of 1000
                        // gives "10元"; Coin4 shows only the starting price of entry 3.
                        Coin1 = lst[0].ConvertCoin.ToString() + "\n" + Math.Round(lst[0].Price / 100d).ToString() + "元";
                        Coin2 = lst[1].ConvertCoin.ToString() + "\n" + Math.Round(lst[1].Price / 100d).ToString() + "元\n\n" + GetDiscount(lst[1]).ToString() + "折";
                        Coin3 = lst[2].ConvertCoin.ToString() + "\n" + Math.Round(lst[2].Price / 100d).ToString() + "元\n\n" + GetDiscount(lst[2]).ToString() + "折";
                        Coin4 = "自定义\n" + Math.Round(lst[3].Price / 100d).ToString() + "起";
                        
                        // The countdown starts here, before the user lookup and the first QR
                        // fetch.
                        ShowExpireTime();

                        UserModel user = ClientCommon.GetUser(AppContext.RechargeWindow, _productName, ClientContext.CallExeVersion.ToString());
                        if (user != null)
                        {
                            // A null IsPay or a null user falls through to tier two, so only an
                            // explicit true picks tier three.
                            if (user.IsPay.HasValue && user.IsPay.Value)
                            {
                                IsCoin3Checked = true;
                                Coin3ClickCommand.Execute(null);
                            }
                            else
                                Coin2ClickCommand.Execute(null);
                        }
                        else
                            Coin2ClickCommand.Execute(null);
                        this.IsPayPriceVisibility = Visibility.Visible;                        
                    }
                    
                });
            } 
        }

        /// <summary>
        /// Counts down from 300 seconds on a BackgroundWorker, updating expire_in each second and
        /// closing the dialog with a false result when the count reaches zero.
        /// </summary>
        private void ShowExpireTime()
        {
            int expireSeconds = 300;

            BackgroundWorker expireTimeWorker = new BackgroundWorker();
            expireTimeWorker.DoWork += (sender1, e1) =>
            {
                while (true)
                {
                    if (expireSeconds == 0)
                        break;
                    DateTime now = DateTime.Now;
                    // Today's midnight plus the remaining seconds turns the count into a clock
                    // time, e.g. 299 seconds becomes 00:04:59, which the minute-precision format
                    // shows as "00:04".
                    now = DateTime.Parse(now.ToString("yyyy-MM-dd 00:00"));
                    now = now.AddSeconds(expireSeconds);
                    this.expire_in = now.ToString("yyyy-MM-dd HH:mm");

                    Thread.Sleep(1000);

                    // The count drops after each one-second sleep, so the loop runs about 300
                    // times before the zero check breaks it.
                    if (--expireSeconds <= 30)
                    {
                        string expire_txt = "二维码将在 " + expireSeconds + "秒 后过期";
                    }

                    
                }
            };
            // Any exception from setting DialogResult here is swallowed, so the worker ends
            // silently either way.
            expireTimeWorker.RunWorkerCompleted += (sender1, e1) =>
            {
                try
                {
                    this.DialogResult = false;
                }
                catch
                {

                }
            };
            expireTimeWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The tier commands share one pattern: act only with at least five tiers, show the busy
        /// text, store the tier, apply its QR model and clear busy; tiers one, four and five hide
        /// the discount.
        /// </summary>
        public ICommand Coin1ClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {
                    if (lst.Count >= 5)
                    {
                        this.BusyContent = "获取支付二维码...";
                        this.IsBusy = true;

                        _currentConvertCoinPrice = lst[0];

                        SetQRPrice();
                        IsDiscountVisibility = Visibility.Collapsed;

                        this.IsBusy = false;
                    }
                });
            }
        }

        public ICommand Coin2ClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {
                    if (lst.Count >= 5)
                    {
                        this.BusyContent = "获取支付二维码...";
                        this.IsBusy = true;

                        _currentConvertCoinPrice = lst[1];
                        // The discount is computed against the first tier; see GetDiscount for a
                        // worked example.
                        Discount = GetDiscount(lst[1]).ToString();

                        SetQRPrice();
                        IsDiscountVisibility = Visibility.Visible;

                        this.IsBusy = false;
                    }
                });
            }
        }

        public ICommand Coin3ClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {
                    if (lst.Count >= 5)
                    {
                        this.BusyContent = "获取支付二维码...";
                        this.IsBusy = true;

                        _currentConvertCoinPrice = lst[2];
                        Discount = GetDiscount(lst[2]).ToString();

                        SetQRPrice();
                        IsDiscountVisibility = Visibility.Visible;

                        this.IsBusy = false;
                    }
                });
            }
        }

        public ICommand Coin4ClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {
                    if (lst.Count >= 5)
                    {
                        this.BusyContent = "获取支付二维码...";
                        this.IsBusy = true;

                        _currentConvertCoinPrice = lst[3];

                        SetQRPrice();
                        IsDiscountVisibility = Visibility.Collapsed;

                        this.IsBusy = false;
                    }
                });
            }
        }

        public ICommand Coin5ClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {
                    if (lst.Count >= 5)
                    {
                        this.BusyContent = "获取支付二维码...";
                        this.IsBusy = true;

                        _currentConvertCoinPrice = lst[4];

                        SetQRPrice();   
                        IsDiscountVisibility = Visibility.Collapsed;

                        this.IsBusy = false;
                    }
                });
            }
        }
        
        /// <summary>
        /// Divides the baseline rate by this tier's coins per yuan and scales by ten, rounded to
        /// one decimal; e.g. baseline 10 and a tier of 600 coins for Price 5000 (12 per yuan) gives
        /// 10 / 12 × 10 = 8.3.
        /// </summary>
        private double GetDiscount(ConvertCoinPrice convertCoinPrice)
        {
            return Math.Round(_baseDiscount / (convertCoinPrice.ConvertCoin / (convertCoinPrice.Price / 100d)) * 10d, 1);
        }

        /// <summary>
        /// Confirms payment for the selected tier from its cached QR model, polling the server for
        /// the order and closing the dialog with true on success.
        /// </summary>
        public ICommand PayConfirmCommand
        {
            get
            {
                return new AsyncRelayCommand(() => {

                    // Nothing happens when no model is cached for the current tier.
                    if (dic.ContainsKey(_currentConvertCoinPrice))
                    {
                        QRCodeModel model = dic[_currentConvertCoinPrice];
                        // The fallback model from GetQR carries no order_sn, so it always ends in
                        // the expired-order branch below.
                        if (!string.IsNullOrEmpty(model.order_sn))
                        {                            
                            this.BusyContent = "验证支付结果...";
                            this.IsBusy = true;

                            if (!string.IsNullOrEmpty(model.order_sn) && !string.IsNullOrEmpty(model.out_order_sn))
                            {
                                // Up to 20 lookups one second apart, so the wait is about 20
                                // seconds plus the time of the calls.
                                int retrySeconds = 20;
                                int i = 0;
                                while (i < retrySeconds)
                                {
                                    if (ClientCommon.GetOrderExist(model.order_sn, model.out_order_sn))
                                    {
                                        IsBusy = false;
                                        
                                        // The balance comes from a fresh user lookup; if that
                                        // returns null, the message shows the coins of the tier
                                        // instead.
                                        UserModel user = ClientCommon.GetUser(AppContext.RechargeWindow, _productName, ClientContext.CallExeVersion.ToString());
                                        if(user != null)
                                        {
                                            RadMessageBoxHelper.Show(AppContext.RechargeWindow, "充值成功！当前余额： " + user.ConvertCoin.ToString(), null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        }
                                        else
                                            RadMessageBoxHelper.Show(AppContext.RechargeWindow, "充值成功！充值金额：  " + _currentConvertCoinPrice.ConvertCoin.ToString() + "币值", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                                        this.DialogResult = true;
                                        break;
                                    }
                                    Thread.Sleep(1000);
                                    ++i;
                                }
                                // The break on success leaves i below 20, so this failure message
                                // appears only when every lookup missed.
                                if (i == retrySeconds)
                                {
                                    IsBusy = false;
                                    RadMessageBoxHelper.Show(AppContext.RechargeWindow, "支付失败，请进行支付后在试！\r\n如果您已完成支付，请联系客服。", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }                                
                            }
                            else
                            {
                                IsBusy = false;
                                RadMessageBoxHelper.Show(AppContext.RechargeWindow, "未能获取订单支付信息，充值失败", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                            
                        }
                        else
                        {
                            RadMessageBoxHelper.Show(AppContext.RechargeWindow, "订单已过期，请重新获取二维码！", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            this.DialogResult = true;
                        }
                    }
                });
            }
        }
        
        /// <summary>
        /// Applies the model of _currentConvertCoinPrice to the QR image and pay price, fetching it
        /// through GetQR on first use and caching it in dic.
        /// </summary>
        private void SetQRPrice()
        {
            lock (_qrLock)
            {
                // Read once under the lock, so a tier command that changes the field meanwhile
                // doesn't mix two tiers within one call.
                ConvertCoinPrice current = _currentConvertCoinPrice;

                IsPayPriceVisibility = Visibility.Collapsed;

                QRCodeModel model = null;

                if (dic.ContainsKey(current))
                {
                    model = dic[current];
                }
                else
                {
                    model = GetQR(current);
                    // A null model is still added to dic, so later selections of this tier find it
                    // in the cache, skip the fetch and leave the display unchanged.
                    if (model == null)
                    {
                        RadMessageBoxHelper.Show(AppContext.RechargeWindow, "未能获取支付二维码，请隔几分钟在试！", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        this.DialogResult = true;
                    }
                    dic.Add(current, model);
                }

                if (model != null)
                {
                    // An empty qr, as in the fallback model, clears the image instead of
                    // generating one.
                    if (!string.IsNullOrEmpty(model.qr))
                        QRCodeImage = ClientCommon.GeneratorQRCode(model.qr);
                    else
                        QRCodeImage = null;

                    // Only strings longer than two characters are reformatted; a value like "99"
                    // leaves the previous PayPrice in place, though the price is still made
                    // visible.
                    if (model.pay_price.Length > 2)
                        PayPrice = model.pay_price.Insert(model.pay_price.Length - 2, ".");
                    IsPayPriceVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Posts the tier's coin count to the recharge URL with the "ajaxGetWxQr" action and
        /// returns the QR data on a matching reply, or otherwise a fallback model built from the
        /// tier price.
        /// </summary>
        private QRCodeModel GetQR(ConvertCoinPrice convertCoinPrice)
        {
            bool flag = false;
            StringBuilder stringBuilder = new StringBuilder();
            // The request body carries only the coin count of the tier as need_card.
            stringBuilder.Append("&need_card=" + convertCoinPrice.ConvertCoin.ToString());

            JsonResponse jsonResponse = ClientCommon.PostDataDecryptAndAutoLogin(AppContext.RechargeWindow, _productName, ClientContext.CallExeVersion.ToString(), stringBuilder.ToString(), ClientContext.RechargeURL, "ajaxGetWxQr", null);
            if (jsonResponse.success)
            {
                // The response data is itself JSON text and is deserialized a second time into
                // JsonResponseQR.
                string getQRUrl = jsonResponse.data.ToString();
                JsonResponseQR jsonResponseQR = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonResponseQR>(getQRUrl);
                if (jsonResponseQR != null)
                {
                    // Both the code and the message have to match exactly; any other reply,
                    // including a null result from deserialization, goes on to the fallback.
                    if (jsonResponseQR.code == "0001" && jsonResponseQR.msg == "余额充足")
                        return jsonResponseQR.data;
                    flag = false;
                }
            }
            else
                flag = false;

            // flag stays false on every path, so each reply that isn't a match returns the
            // fallback model.
            if (!flag)
            {
                string price = convertCoinPrice.Price.ToString();
                // The fallback keeps the raw Price as pay_price, which SetQRPrice formats, and has
                // an empty qr and no order numbers.
                return new QRCodeModel() { pay_price = convertCoinPrice.Price.ToString(), qr = "" };
            }

            return null;
        }
    }
}
