/*
 * Backs the registration window: it holds the entered UserModel plus busy, button-enabled and
 * dialog-result flags that raise change notifications, and exposes two commands.
 * SendValideCodeCommand checks the email and posts it to ClientContext.UserURL under the
 * SendValideCodeForRegister action, and RegisterCommand checks the fields in a fixed order before
 * posting the form under Register. Both report through message boxes owned by
 * AppContext.UserRegisterWindow, so the view must be constructed before either command runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using SimpleMvvmToolkit;
using System.Web;

namespace VeldaVia.Client.Common
{
    public class UserRegisterViewModel : ViewModelBase<UserRegisterViewModel>
    {
        private UserModel _user;
        /// <summary>
        /// Bound enable flag for the send-code action: it is cleared when a send starts and set
        /// back only when a send or register request fails, so after a successful send it stays
        /// off.
        /// </summary>
        private bool _isSendValideEnabled;
        /// <summary>
        /// Nullable, so it stays null until a registration succeeds; it is only ever set to true.
        /// </summary>
        private bool? _dialogResult;
        private bool _isBusy;
        private string m_BusyContent;

        public UserRegisterViewModel()
        {
            _isSendValideEnabled = true;
            this.m_BusyContent = "正在处理注册，请稍候...";
            this.User = new UserModel();
        }

        public UserModel User
        {
            get { return _user; }
            set
            {
                _user = value;
                NotifyPropertyChanged(m => m.User);
            }
        }

        public bool IsSendValideEnabled
        {
            get { return _isSendValideEnabled; }
            set
            {
                _isSendValideEnabled = value;
                NotifyPropertyChanged(m => m.IsSendValideEnabled);
            }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                NotifyPropertyChanged(m => m.DialogResult);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyPropertyChanged(m => m.IsBusy);
            }
        }

        public string BusyContent
        {
            get { return m_BusyContent; }
            set
            {
                m_BusyContent = value;
                NotifyPropertyChanged(m => m.BusyContent);
            }
        }

        #region Command
        /// <summary>
        /// Each read of this property builds a new AsyncRelayCommand around a fresh closure; the
        /// closure reads User when it runs, so it sees whatever the bindings have written by then.
        /// </summary>
        public ICommand SendValideCodeCommand
        {
            get
            {
                Action command = () =>
                {
                    // The blank check comes first so IsEmail is only called on text, and both
                    // failures return before any busy state is set or any request is made.
                    if (string.IsNullOrWhiteSpace(this.User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "请输入Email地址", "提交验证码", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (!ClientCommon.IsEmail(this.User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "Email地址输入错误，请重新输入", "提交验证码", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }

                    this.BusyContent = "正在发送验证码，请稍候...";
                    this.IsBusy = true;
                    this.IsSendValideEnabled = false;
                    StringBuilder paraBuilder = new StringBuilder();
                    paraBuilder.Append("UserEmail=" + HttpUtility.UrlEncode(this.User.Email));

                    JsonResponse jsonResponse = ClientCommon.PostData(paraBuilder.ToString(), ClientContext.UserURL, "SendValideCodeForRegister");
                    // IsBusy is cleared before the result is examined, so it is already off when
                    // any message appears.
                    this.IsBusy = false;
                    if (jsonResponse.success)
                    {
                        string message = "验证码已发送，请在收件箱中查看";
                        // On success the confirmation goes to a toast on the main window when
                        // ClientContext.GeoConvertMainWindow is set, and otherwise to a message
                        // box over the registration window.
                        if (ClientContext.GeoConvertMainWindow != null)
                            ToastHelper.ShowSuccessToast(ClientContext.GeoConvertMainWindow, message);
                        else
                            RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, message, "提交验证码", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, jsonResponse.message, "提交验证码", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        // Failure re-enables sending so the user can correct the address and try
                        // again.
                        this.IsSendValideEnabled = true;
                    }
                };

                return new AsyncRelayCommand(command);
            }
        }

        public ICommand RegisterCommand
        {
            get
            {
                Action command = () =>
                {
                    // Checks run in a fixed order and stop at the first failure: name, email
                    // present, email format, code, password present, password format, then the
                    // confirmation match; each shows its own message and returns before anything
                    // is sent.
                    if (string.IsNullOrWhiteSpace(this.User.UserName))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "请输入用户名", "注册", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(this.User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "请输入Email地址", "注册", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (!ClientCommon.IsEmail(this.User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "Email地址输入错误, 请重新输入Email", "注册", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(this.User.ValideCode))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "请输入验证码", "注册", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(this.User.Password))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "请输入密码", "注册", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (!ClientCommon.PasswordValide(this.User.Password))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "密码中字母表示为大小写区分，请确认大小写是否正确。", "密码格式校验", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                    else if (!User.Password.Equals(User.Password2, StringComparison.Ordinal))
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "您两次输入的密码不一致，请检查后重试", "注册失败", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }

                    this.BusyContent = "正在处理注册，请稍候...";
                    this.IsBusy = true;
                    // Only the result of Pellatix_MD5.HashEncrypt is put into the form; the typed
                    // password itself never goes into the request.
                    string passwordEncrypt = Pellatix_MD5.HashEncrypt(this.User.Password);
                    StringBuilder paraBuilder = new StringBuilder();
                    paraBuilder.Append("UserName=" + HttpUtility.UrlEncode(this.User.UserName));
                    // Company is not checked; if it is null, UrlEncode returns null and the
                    // concatenation yields an empty value, so the body contains Company= with
                    // nothing after it.
                    paraBuilder.Append("&Company=" + HttpUtility.UrlEncode(this.User.Company));
                    paraBuilder.Append("&UserEmail=" + HttpUtility.UrlEncode(this.User.Email));
                    paraBuilder.Append("&PassWord=" + HttpUtility.UrlEncode(passwordEncrypt));
                    paraBuilder.Append("&ValideCode=" + HttpUtility.UrlEncode(this.User.ValideCode));
                    JsonResponse jsonResponse = ClientCommon.PostData(paraBuilder.ToString(), ClientContext.UserURL, "Register");
                    this.IsBusy = false;
                    if (jsonResponse.success)
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, "注册成功", "注册", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        // Raised only on success, after the success message has been shown.
                        this.DialogResult = true;
                    }
                    else
                    {
                        RadMessageBoxHelper.Show(AppContext.UserRegisterWindow, jsonResponse.message, "注册失败", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        // A failed registration also re-enables the send-code action, which lets
                        // the user request a new code.
                        this.IsSendValideEnabled = true;
                    }
                };

                return new AsyncRelayCommand(command);
            }
        }

        #endregion
    }
}
