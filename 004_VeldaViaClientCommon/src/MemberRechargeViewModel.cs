/*
 * Runs the membership recharge dialog: it loads the price list, builds four plan labels, creates
 * and caches a payment QR code for the chosen plan, and polls the order status after the user
 * confirms payment. LoadedCommand must run first, because it fills lstPrice and the month fields
 * that every click command and discount formula read. Each plan click sets
 * _currentConvertCoinPrice and calls SetQRPrice, which stores one QRCodeModel per price entry in
 * dic. PayConfirmCommand later reads that same cached model for the current entry to get its order
 * numbers. A background countdown started at load sets DialogResult to false once 300 seconds have
 * passed.
 */
#region using

using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Text;
using Newtonsoft.Json;
#endregion

namespace VeldaVia.Client.Common
{
  #region Command

  public class MemberRechargeViewModel : SimpleMvvmToolkit.ViewModelBase<MemberRechargeViewModel>
  {
    #region Field

    /// <summary>
    /// Product whose prices, QR requests and VIP expiry date are used throughout; it is also sent
    /// in the QR request body.
    /// </summary>
    public ProductName _productName;
    /// <summary>
    /// Plan preselected at load: 1, 2 and 4 select Coin1, Coin2 and Coin4, and any other value,
    /// including the default 3, selects Coin3 (12 months).
    /// </summary>
    public int _coinNum;
    string _coin1;
    string _coin2;
    string _coin3;
    string _coin4;
   
    BitmapImage _qrCode;
    string _payPrice;
    Visibility _isPayPriceVisibility;
    string _discount;
    Visibility _isDiscountVisibility;
    string _expire_in;
    bool _isCoin1Checked;
    bool _isCoin2Checked;
    bool _isCoin3Checked;
    bool _isCoin4Checked;
    bool? _dialogResult;
    bool _isBusy;
    string _busyContent;
    /// <summary>
    /// Price entry of the plan picked last; SetQRPrice and PayConfirmCommand both use it as the key
    /// into dic.
    /// </summary>
    ConvertCoinPrice _currentConvertCoinPrice;
    ConvertCoinPrice month1;
    ConvertCoinPrice month3;
    ConvertCoinPrice month6;
    ConvertCoinPrice month12;
    ConvertCoinPrice month1200;
    List<ConvertCoinPrice> lstPrice;
    /// <summary>
    /// Cache of QR results per price entry, so selecting a plan again reuses its QR code and order
    /// numbers instead of asking the server again.
    /// </summary>
    Dictionary<ConvertCoinPrice,QRCodeModel> dic;

    /// <summary>
    /// Guards the cache check, the fetch and the add in SetQRPrice so they run as one step.
    /// </summary>
    readonly object _qrLock = new object();
    #endregion

    #region Contructor

    public MemberRechargeViewModel(ProductName productName,int coinNum=3)
    {
      _isPayPriceVisibility = Visibility.Collapsed;
      _isDiscountVisibility = Visibility.Collapsed;

      // Coin2 starts checked until LoadedCommand applies _coinNum.
      _isCoin2Checked = true;//默认选中
      lstPrice = new List<ConvertCoinPrice>();
      dic = new Dictionary<ConvertCoinPrice, QRCodeModel>();
      _productName = productName;
      _coinNum = coinNum;
    }

    #endregion

    #region Public Properties

    public string Coin1
    {
      get { return _coin1; }
      set { _coin1 = value; NotifyPropertyChanged(m => m.Coin1); }
    }

    public string Coin2
    {
      get { return _coin2; }
      set { _coin2 = value; NotifyPropertyChanged(m => m.Coin2); }
    }

    public string Coin3
    {
      get { return _coin3; }
      set { _coin3 = value; NotifyPropertyChanged(m => m.Coin3); }
    }

    public string Coin4
    {
     
      get { return _coin4; }
      set { _coin4 = value; NotifyPropertyChanged(m => m.Coin4); }
    }
    

    public BitmapImage QRCodeImage
    {
      get { return _qrCode; }
      set { _qrCode = value; NotifyPropertyChanged(m => m.QRCodeImage); }
    }

    public string PayPrice
    {
      get { return _payPrice; }
      set { _payPrice = value; NotifyPropertyChanged(m => m.PayPrice); }
    }

    public Visibility IsPayPriceVisibility
    {
      get { return _isPayPriceVisibility; }
      set { _isPayPriceVisibility = value; NotifyPropertyChanged(m => m.IsPayPriceVisibility); }
    }

    public string Discount
    {
      get { return _discount; }
      set { _discount = value; NotifyPropertyChanged(m => m.Discount); }
    }

    public Visibility IsDiscountVisibility
    {
      get { return _isDiscountVisibility; }
      set { _isDiscountVisibility = value; NotifyPropertyChanged(m => m.IsDiscountVisibility); }
    }

    public string expire_in
    {
      get { return _expire_in; }
      set { _expire_in = value; NotifyPropertyChanged(m => m.expire_in); }
    }

    public bool IsCoin1Checked
    {
      get { return _isCoin1Checked; }
      set { _isCoin1Checked = value; NotifyPropertyChanged(m => m.IsCoin1Checked); }
    }

    public bool IsCoin2Checked
    {
      get { return _isCoin2Checked; }
      set { _isCoin2Checked = value; NotifyPropertyChanged(m => m.IsCoin2Checked); }
    }

    public bool IsCoin3Checked
    {
      get { return _isCoin3Checked; }
      set { _isCoin3Checked = value; NotifyPropertyChanged(m => m.IsCoin3Checked); }
    }
    public bool IsCoin4Checked
    {
      get { return _isCoin4Checked; }
      set { _isCoin4Checked = value; NotifyPropertyChanged(m => m.IsCoin4Checked); }
    }

    public bool? DialogResult
    {
      get { return _dialogResult; }
      set { _dialogResult = value; NotifyPropertyChanged(m => m.DialogResult); }
    }

    public bool IsBusy
    {
      get { return _isBusy; }
      set { _isBusy = value; NotifyPropertyChanged(m => m.IsBusy); }
    }

    public string BusyContent
    {
      get { return _busyContent; }
      set { _busyContent = value; NotifyPropertyChanged(m => m.BusyContent); }
    }
    #endregion

    #region Command

    public ICommand LoadedCommand
    {
      get
      {
        // Each time this getter is read it returns a new command; the work only happens when the
        // view executes it.
        return new AsyncRelayCommand(() =>
        {
        
          // Confirms the login first, because the price list and QR calls below are made on behalf
          // of the logged-in user.
          ClientCommon.CheckTokenAndLogin(AppContext.MemberRechargeWindow, _productName);
          lstPrice = ClientCommon.GetConvertCoinList();
          // With fewer than four entries nothing is shown and no plan is selected, so
          // IsPayPriceVisibility stays collapsed.
          if (lstPrice.Count >= 4)
          {
           
            var query = lstPrice.Where(m => m.ProductName == _productName.ToString());

            month1 = query.FirstOrDefault(m => m.Month == 1);

            month3 = query.FirstOrDefault(m => m.Month == 3);

            month6 = query.FirstOrDefault(m => m.Month == 6);

            month12 = query.FirstOrDefault(m => m.Month == 12);
            month1200 = query.FirstOrDefault(m => m.Month == 1200);

            // Falls back to a generic entry whose ProductName is null when the product has no
            // price of its own for that length.
            if (month1 == null)
              month1 = lstPrice.FirstOrDefault(m => m.Month == 1 && m.ProductName == null);

            if (month3 == null)
              month3 = lstPrice.FirstOrDefault(m => m.Month == 3 && m.ProductName == null);

            if (month6 == null)
              month6 = lstPrice.FirstOrDefault(m => m.Month == 6 && m.ProductName == null);

            if (month12 == null)
              month12 = lstPrice.FirstOrDefault(m => m.Month == 12 && m.ProductName == null);

            if (month1200 == null)
              month1200 = lstPrice.FirstOrDefault(m => m.Month == 1200 && m.ProductName == null);

            // Prices are in cents and shown as whole yuan: a Price of 3000 becomes "1 ¥30 ".
            Coin1 = month1.Month.ToString() + " ¥" + Math.Round((month1.Price * 1.0) / 100).ToString() + " ";
            // The discount compares this plan with buying month1 repeatedly: for 7200 over 3
            // months against 3000 per month, 7200 / (3000 × 3) = 0.8, which is rounded to two
            // places and times 10 gives "3 ¥72 8折".
            Coin2 = month3.Month.ToString() + " ¥" + Math.Round((month3.Price * 1.0) / 100).ToString() + " " + (Math.Round(((month3.Price * 1.0) / ((month1.Price * month3.Month.Value * 1.0))), 2) * 10).ToString() + "折";
            Coin3 = month12.Month.ToString() + " ¥" + Math.Round((month12.Price * 1.0) / 100).ToString() + " " + (Math.Round(((month12.Price * 1.0) / ((month1.Price * month12.Month.Value * 1.0))), 2) * 10).ToString() + "折" + "";
            Coin4 = "  ¥" + Math.Round((month1200.Price * 1.0) / 100).ToString() + " ";
            // Starts the 300-second QR validity countdown at the moment the prices are shown.
            ShowExpireTime();

            // Calls the matching click command directly so the preselected plan also gets its QR
            // code, not just its checked state.
            if (_coinNum == 1)
            {
              IsCoin1Checked = true;
              this.Coin1ClickCommand.Execute(null);
            }
            else if (_coinNum == 2)
            {
              IsCoin2Checked = true;
              this.Coin2ClickCommand.Execute(null);
            }
            else if (_coinNum == 4)
            {
              IsCoin4Checked = true;
              this.Coin4ClickCommand.Execute(null);
            }
            else
            {
              IsCoin3Checked = true;
              this.Coin3ClickCommand.Execute(null);
            }
            IsPayPriceVisibility = Visibility.Visible;

           
          }
        });
      }
    }

    #region 展示刷新时间

    void ShowExpireTime()
    {

      // The countdown is shown as a time of day: today's midnight plus the remaining seconds, so
      // 300 appears as "…00:05:00" and 61 as "…00:01:01".
      int expireSeconds = 300;
      BackgroundWorker backGroundWorker = new BackgroundWorker();
      backGroundWorker.DoWork += (sender1, e1) =>
        {
          // Ticks once a second on the worker thread until it reaches zero; the loop has no other
          // way out.
          while (expireSeconds != 0)
          {
            this.expire_in = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd 00:00:00")).AddSeconds(expireSeconds).ToString("yyyy-MM-dd HH:mm:ss");
            Thread.Sleep(1000);
            expireSeconds--;
            if (expireSeconds <= 30)
            {
              string t = "";
              t = "当前充值码" + expireSeconds.ToString() + "秒后过期";
            
            }
          }
        };
      // Runs when the countdown ends and sets DialogResult to false; any exception from that is
      // swallowed.
      backGroundWorker.RunWorkerCompleted += (sender1, e1) =>
        {
          try
          {
            DialogResult = false;
          }
          catch { }
        };

      backGroundWorker.RunWorkerAsync();
    }
    #endregion	

    public ICommand Coin1ClickCommand
    {
      get
      {
        return new AsyncRelayCommand(() =>
        {
          // Click commands do nothing unless at least five price entries were loaded, which is one
          // more than LoadedCommand requires.
          if (lstPrice.Count >= 5)
          {
            BusyContent = "正在获取月会员信息,请稍候...";
            IsBusy = true;
            // The single-month plan has no discount, so the discount text is hidden.
            _currentConvertCoinPrice = month1;
            SetQRPrice();
            IsDiscountVisibility = Visibility.Collapsed;
            IsBusy = false;
          }
        });
      }
    }

    public ICommand Coin2ClickCommand
    {
      get
      {
        return new AsyncRelayCommand(() =>
        {
          if (lstPrice.Count >= 5)
          {
            BusyContent = "正在获取季度会员信息,请稍候...";
            IsBusy = true;
            _currentConvertCoinPrice = month3;
            // Same ratio as in the Coin2 label: plan price divided by month1 price times the
            // number of months, rounded to two places, times 10.
            Discount = (Math.Round(((_currentConvertCoinPrice.Price * 1.0) / ((month1.Price * _currentConvertCoinPrice.Month.Value * 1.0))), 2) * 10).ToString();
            SetQRPrice();
            IsDiscountVisibility = Visibility.Visible;
            IsBusy = false;
          }
        });
      }
    }

    public ICommand Coin3ClickCommand
    {
      get
      {
        return new AsyncRelayCommand(() =>
        {
          if (lstPrice.Count >= 5)
          {
            BusyContent = "正在获取年会员信息,请稍候...";
            IsBusy = true;
            _currentConvertCoinPrice = month12;
            Discount = (Math.Round(((_currentConvertCoinPrice.Price * 1.0) / ((month1.Price * _currentConvertCoinPrice.Month.Value * 1.0))), 2) * 10).ToString();
            SetQRPrice();
            IsDiscountVisibility = Visibility.Visible;
            IsBusy = false;
          }
        });
      }
    }

    public ICommand Coin4ClickCommand
    {
      get
      {
        return new AsyncRelayCommand(() =>
        {
          if (lstPrice.Count >= 5)
          {
            BusyContent = "正在获取终身会员信息,请稍候...";
            IsBusy = true;
            _currentConvertCoinPrice = month1200;
            // The ratio is computed for the lifetime plan too, but the discount stays hidden.
            Discount = (Math.Round(((_currentConvertCoinPrice.Price * 1.0) / ((month1.Price * _currentConvertCoinPrice.Month.Value * 1.0))), 2) * 10).ToString();
            SetQRPrice();
            IsDiscountVisibility = Visibility.Collapsed;
            IsBusy = false;
          }
        });
      }
    }

    /// <summary>
    /// Shows the QR code and pay price for _currentConvertCoinPrice, fetching and caching them on
    /// first use; the price stays hidden while this runs.
    /// </summary>
    void SetQRPrice()
    {
      lock (_qrLock)
      {
        // Copies the current entry once so the lookup, the fetch and the cache key all use the
        // same plan even if another click changes the field.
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

          // A null result shows an error and sets DialogResult to true, yet it is still cached
          // under this entry.
          if (model == null)
          {
            RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "获取产品信息出错，请稍后再试！", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            this.DialogResult = true;
          }
          dic.Add(current, model);
        }

        if (model != null)
        {
          // An empty qr string, which is what GetQR's fallback returns, clears the image but still
          // shows the price.
          if (!string.IsNullOrEmpty(model.qr))
            QRCodeImage = ClientCommon.GeneratorQRCode(model.qr);
          else
            QRCodeImage = null;

          // pay_price is in cents, so "7200" becomes "72.00"; a value of two characters or fewer
          // leaves PayPrice as it was.
          if (model.pay_price.Length > 2)
            PayPrice = model.pay_price.Insert(model.pay_price.Length - 2, ".");
       
          IsPayPriceVisibility = Visibility.Visible;
        }
      }
    }

    /// <summary>
    /// Asks the server for a payment QR code for one price entry and returns its data only when
    /// code is "200" with the expected message.
    /// </summary>
    QRCodeModel GetQR(ConvertCoinPrice convertCoinPrice)
    {
      bool isSuccess = false;
      StringBuilder jsonObject = new StringBuilder();
      // Builds the body by hand as {"price":"<cents>","product_name":"<product>"}.
      jsonObject.Append("{ " + "\"price\"" + ":" + "\"" + convertCoinPrice.Price.ToString() + "\"");
      jsonObject.Append(", " + "\"product_name\"" + ":" + "\"" + _productName.ToString() + "\" }");
      var response = ClientCommon.PostDataDecryptAndAutoLogin(AppContext.MemberRechargeWindow,_productName, ClientContext.CallExeVersion.ToString(), jsonObject.ToString(),
                                                              ClientContext.MemberRechargeURL, PostJosnOperation.GetMemberRechargeQRCode);

      if (response.success)
      {
        // response.data holds a second JSON document that has to be parsed on its own.
        string QR = response.data.ToString();
        JsonResponseQR responseQR = JsonConvert.DeserializeObject<JsonResponseQR>(QR);
        if (responseQR != null)
        {
          if (responseQR.code == "200" && responseQR.msg == "操作成功")
            return responseQR.data;
          else
            isSuccess = false;
        }
      }
      else
      {
        isSuccess = false;
      }

      if (!isSuccess)
      {
        // On any failure it returns a model with the list price and an empty qr, so the dialog can
        // still show the price without an image.
        return new QRCodeModel() { pay_price = convertCoinPrice.Price.ToString(), qr = "" };

       
      }
      return null;
    }
    public ICommand PayConfirmCommand
    {
      get
      {
        return new AsyncRelayCommand(() =>
        {
          // Needs SetQRPrice to have cached a model for the current plan; without one the command
          // does nothing.
          if (dic.ContainsKey(_currentConvertCoinPrice))
          {
            QRCodeModel qrCodeModel = dic[_currentConvertCoinPrice];
            // An order_sn is needed before payment can be checked; without it the user is told to
            // start payment again and the dialog result is set to true.
            if (!string.IsNullOrEmpty(qrCodeModel.order_sn))
            {
              BusyContent = "正在确认支付状态，请稍后...";
              IsBusy = true;
              if (!string.IsNullOrEmpty(qrCodeModel.order_sn) && !string.IsNullOrEmpty(qrCodeModel.out_order_sn))
              {
                // Polls the order up to 20 times, one second apart, so the user waits at most
                // about 20 seconds.
                int totalTime = 20;
                int times = 0;
                while (times < totalTime)
                {
                  bool isExist = ClientCommon.GetOrderExist(qrCodeModel.order_sn, qrCodeModel.out_order_sn);
                  if (isExist)
                  {
                    IsBusy = false;
                    UserModel userModel = ClientCommon.GetUser(AppContext.MemberRechargeWindow,_productName, ClientContext.CallExeVersion.ToString());
                    if(userModel != null)
                    {
                      DateTime? vipTime = null;
                      // Reads the expiry field that belongs to this product; any other product
                      // leaves vipTime null, and the generic success message is shown.
                      switch (_productName)
                      {
                        case ProductName.MapBrowser:
                          vipTime = userModel.MapBrowserVIPExpireDate;
                          break;
                        case ProductName.Map3DBrowser:
                          vipTime = userModel.Map3DBrowserVIPExpireDate;
                          break;
                        case ProductName.MapDownloader:
                          vipTime = userModel.MapDownloaderVIPExpireDate;
                          break;
                        case ProductName.GIS4CAD:
                          vipTime = userModel.GIS4CADVIPExpireDate;
                          break;
                        default:
                          break;
                      }
                      if(vipTime != null)
                      {
                        // An expiry date after 1 January 2100 is reported as permanent, which is
                        // how the lifetime plan shows up.
                        if (vipTime.Value.Date> new DateTime(2100, 1, 1))
                        {
                          RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "支付成功,终身VIP到期日期为永久" , null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                         
                        }
                        else
                        {
                          RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "支付成功,VIP到期日期为" + vipTime.Value.ToString("yyyy年MM月dd日"), null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                          }
                      }
                      else
                      {
                        RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "支付成功，VIP到期日期，祝您使用愉快！", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                      }
                    }
                    else
                    {
                      RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "支付成功，VIP到期日期，祝您使用愉快！", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    DialogResult = true;
                    break;
                  }
                  Thread.Sleep(1000);
                  times++;
                }
                // times reaches 20 only when no poll found the order, because a successful poll
                // breaks out of the loop earlier.
                if(times == totalTime)
                {
                  IsBusy = false;
                  RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "支付超时", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
              }
              else
              {
                IsBusy = false;
                RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "订单信息出错，请稍后再试", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
              }
            }
            else
            {
              RadMessageBoxHelper.Show(AppContext.MemberRechargeWindow, "您还没有发起付款请求，请重新发起付款", null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
              DialogResult = true;
            }
          }
         
        });
      }
    }

    #endregion
  }
  #endregion
}
