/*
 * Backs the member account window with properties that raise change notices for bindings. Loading
 * fetches the user for one product, picks that product's VIP expiry date, and turns it into a date
 * label and a member level by comparing it with server time. Other commands open modal password
 * and top-up dialogs owned by the member window. Logout clears the token and stored password, then
 * sets DialogResult to true. After the top-up dialog closes, loading runs again so the shown
 * details refresh.
 */
using System;
using System.Text;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using SimpleMvvmToolkit;
using System.Windows;
using VeldaVia;

namespace VeldaVia.Client.Common
{
    public class MemberUserInfoViewModel : ViewModelBase<MemberUserInfoViewModel>
    {
        #region Property and Field

        private ProductName _productName;
        private UserModel _user;
        private string _memberLevel;
        private string _VIPExpireDate;
        private Visibility _isRechargeVisibility;
        private bool? _dialogResult;

        /// <summary>
        /// Starts as visitor (游客) with the top-up button visible and an empty user, so bindings
        /// have values before LoadedCommand runs.
        /// </summary>
        public MemberUserInfoViewModel(ProductName productName)
        {
            _memberLevel = "游客";
            _isRechargeVisibility = Visibility.Visible;
            User = new UserModel();
            _productName = productName;
        }

        public UserModel User
        {
            get { return _user; }
            set { _user = value; this.NotifyPropertyChanged(m => m.User); }
        }

        public string MemberLevel
        {
            get { return _memberLevel; }
            set { _memberLevel = value; this.NotifyPropertyChanged(m => m.MemberLevel); }
        }

        public string VIPExpireDate
        {
            get { return _VIPExpireDate; }
            set { _VIPExpireDate = value; this.NotifyPropertyChanged(m => m.VIPExpireDate); }
        }

        public Visibility IsRechargeVisibility
        {
            get { return _isRechargeVisibility; }
            set { _isRechargeVisibility = value; this.NotifyPropertyChanged(m => m.IsRechargeVisibility); }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; this.NotifyPropertyChanged(m => m.DialogResult); }
        }

        #endregion

        #region Command

        /// <summary>
        /// Every read of this property returns a new command object.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    User = ClientCommon.GetUser(AppContext.MemberUserInfoWindow, _productName, ClientContext.CallExeVersion.ToString());
                    // A null user ends the load here, leaving the level, date and button state as
                    // they were.
                    if (User == null) return;
                    DateTime? dtExpire = null;
                    // Each product has its own expiry field. A product not listed here leaves
                    // dtExpire null, so nothing below runs.
                    switch (_productName)
                    {
                        case ProductName.MapBrowser:
                            dtExpire = User.MapBrowserVIPExpireDate;
                            break;
                        case ProductName.MapDownloader:
                            dtExpire = User.MapDownloaderVIPExpireDate;
                            break;
                        case ProductName.GIS4CAD:
                            dtExpire = User.GIS4CADVIPExpireDate;
                            break;
                        case ProductName.Map3DBrowser:
                            dtExpire = User.Map3DBrowserVIPExpireDate;
                            // Nothing in this class sets the button back to Visible, so it stays
                            // hidden for later loads too.
                            IsRechargeVisibility = Visibility.Collapsed;
                            break;
                    }
                    // Without an expiry date the level keeps its earlier value, for example 游客 on
                    // a first load.
                    if (dtExpire != null)
                    {
                        VIPExpireDate = dtExpire.Value.Date.ToString("yyyy-MM-dd");
                        DateTime? dtNow = ClientCommon.GetServerTime();
                        // Server time is preferred, and the local clock is used only when server
                        // time cannot be obtained.
                        if (dtNow == null) dtNow = DateTime.Now;
                        // Only calendar dates are compared, so an expiry falling on today still
                        // counts as active. From the next day the label gets the (过期) suffix and
                        // the level is left unchanged.
                        if (dtExpire.Value.Date < dtNow.Value.Date)
                            VIPExpireDate += "(过期)";
                        else
                        {
                            // An expiry after the start of year 2100 counts as a lifetime plan, so
                            // the date label is replaced by 永久免费 instead of showing the date.
                            if (dtExpire.Value > new DateTime(2100, 1, 1))
                            {
                                MemberLevel = "私人定制";
                                VIPExpireDate = "永久免费";
                            }
                            else
                            {
                                MemberLevel = "VIP会员";
                            }
                        }
                    }
                });
            }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ChangePasswordView win = new ChangePasswordView();
                    win.DataContext = new ChangePasswordViewModel(_productName);
                    win.Owner = AppContext.MemberUserInfoWindow;
                    // ShowDialog blocks the command until the password dialog closes.
                    win.ShowDialog();
                });
            }
        }

        public ICommand LogoutCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    //退出登录
                    StringBuilder sb = new StringBuilder();
                    // The token is cleared after the request, and the result is not checked, so logout
                    // finishes locally even if the request fails.
                    JsonResponse jsonResponse = ClientCommon.PostDataAddToken(sb.ToString(), ClientContext.LogoutURL, null);
                    //清空登陆状态
                    ClientContext.TokenID = null;
                    // The new default user keeps only the email, so the password is dropped
                    // together with the token.
                    UserModel.Default = new UserModel() { Email = UserModel.Default.Email, Password = null };
                    // This raises a change notice on DialogResult, signalling to the bound view
                    // that logout has finished.
                    this.DialogResult = true;
                });
            }
        }

        public ICommand RechargeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MemberRechargeView win = new MemberRechargeView(_productName);
                    win.DataContext = new MemberRechargeViewModel(_productName, 3);
                    win.Owner = AppContext.MemberUserInfoWindow;
                    // Because the dialog is modal, the reload below starts only after the top-up
                    // window closes.
                    win.ShowDialog();
                    // Re-fetches the user after the top-up window closes so a new expiry and
                    // level can be picked up.
                    LoadedCommand.Execute(null);
                });
            }
        }

        #endregion
    }
}
