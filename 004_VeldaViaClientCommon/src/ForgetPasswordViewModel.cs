/*
 * View model for a password-reset dialog. It holds the entered user data and the busy and enabled
 * flags bound by the view, and every setter raises change notification. SendValideCodeCommand
 * validates the email and posts it to ClientContext.PasswordURL with "SendValideCode".
 * ConfirmCommand revalidates, then posts the email, the hashed password and the code with
 * "ConfirmReset", and sets DialogResult to true on success. Validation errors and server replies
 * appear in message boxes owned by AppContext.ForgetPasswordWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SimpleMvvmToolkit;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using System.Web;
using System.Text;

namespace VeldaVia.Client.Common
{
    public class ForgetPasswordViewModel : ViewModelBase<ForgetPasswordViewModel>
    {
        UserModel _user;
        /// <summary>
        /// Starts true, is cleared when a code is requested, and is set back to true only after a
        /// failed request or a failed reset.
        /// </summary>
        bool _isSendValideEnabled;

        /// <summary>
        /// Stays null until a reset succeeds, then becomes true; neither command ever sets it to
        /// false.
        /// </summary>
        bool? _dialogResult;
        bool _isBusy;
        string m_BusyContent;

        public ForgetPasswordViewModel()
        {
            _isSendValideEnabled = true;
            // Same text that SendValideCodeCommand sets; ConfirmCommand replaces it with its own
            // message.
            m_BusyContent = "正在发送重置密码邮件...";

            User = new UserModel();
        }

        public UserModel User
        {
            get { return _user; }
            set
            {
                _user = value;
                NotifyPropertyChanged(vm => vm.User);
            }
        }

        public bool IsSendValideEnabled
        {
            get { return _isSendValideEnabled; }
            set
            {
                _isSendValideEnabled = value;
                NotifyPropertyChanged(p => p.IsSendValideEnabled);
            }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                NotifyPropertyChanged(p => p.DialogResult);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                this.NotifyPropertyChanged(m => m.IsBusy);
            }
        }

        public string BusyContent
        {
            get { return m_BusyContent; }
            set
            {
                m_BusyContent = value;
                this.NotifyPropertyChanged(m => m.BusyContent);
            }
        }


        /// <summary>
        /// Each read of this property builds a new command around a new closure.
        /// </summary>
        public ICommand SendValideCodeCommand
        {
            get
            {
                Action action = () =>
                {
                    // Emptiness is checked before format, so whitespace-only input gets the
                    // "cannot be empty" message rather than the format one.
                    if (string.IsNullOrWhiteSpace(User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        "电子邮箱不能为空！", "友情提示",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    if (!ClientCommon.IsEmail(User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                      "电子邮箱格式不正确！", "友情提示",
                      MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    BusyContent = "正在发送重置密码邮件...";
                    IsBusy = true;
                    // Disabling before the post stops repeat requests; on success it stays
                    // disabled, so only a failure lets the user request again.
                    IsSendValideEnabled = false;
                    StringBuilder postBuilder = new StringBuilder();
                    postBuilder.Append("email=" + HttpUtility.UrlEncode(User.Email));

                    JsonResponse result = ClientCommon.PostData(postBuilder.ToString(), ClientContext.PasswordURL, "SendValideCode");
                    // The busy flag is cleared before the result is inspected, so the indicator
                    // goes away on both success and failure.
                    IsBusy = false;
                    if (result.success)
                    {
                        string message = "系统已发送重置密码验证码至您注册的邮箱，请注意查收验证！";
                        // When the main window exists, success is shown as a toast there;
                        // otherwise a message box over the reset dialog is used.
                        if (ClientContext.GeoConvertMainWindow != null)
                            ToastHelper.ShowSuccessToast(ClientContext.GeoConvertMainWindow, message);
                        else
                            RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                            message, "友情提示",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        result.message, "友情提示",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        // Lets the user request a new code after the server reports an error.
                        IsSendValideEnabled = true;
                    }
                };
                return new AsyncRelayCommand(action);
            }

        }

        public ICommand ConfirmCommand
        {
            get
            {
                Action action = () =>
                {
                    if (string.IsNullOrWhiteSpace(User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        "电子邮箱不能为空！", "友情提示",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    if (!ClientCommon.IsEmail(User.Email))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                      "电子邮箱格式不正确！", "友情提示",
                      MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // Checks run in a fixed order (email, code, password present, password rule,
                    // passwords match), and only the first failure is reported.
                    if (string.IsNullOrWhiteSpace(User.ValideCode))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        "验证码不能为空！", "友情提示",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }


                    if (string.IsNullOrWhiteSpace(User.Password))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        "密码不能为空！", "友情提示",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // The rule itself lives in PasswordValide; the message shown states a minimum
                    // of 6 characters.
                    if (!ClientCommon.PasswordValide(User.Password))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                      "密码至少为6位！", "友情提示",
                      MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    // Ordinal comparison is exact and case-sensitive, so "Abc123" and "abc123"
                    // differ; a null Password2 also counts as a mismatch.
                    if (!User.Password.Equals(User.Password2, StringComparison.Ordinal))
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                     "两次输入的密码不一致！", "友情提示",
                     MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    BusyContent = "正在更新用户密码信息...";
                    IsBusy = true;
                    // The value returned by Pellatix_MD5.HashEncrypt, not the typed password, is
                    // what gets posted.
                    string password = Pellatix_MD5.HashEncrypt(User.Password);

                    StringBuilder postBuilder = new StringBuilder();
                    // Each of the three fields is URL-encoded separately, so '&' or '=' inside a
                    // value cannot split or add fields.
                    postBuilder.Append("email=" + HttpUtility.UrlEncode(User.Email));
                    postBuilder.Append("&password=" + HttpUtility.UrlEncode(password));
                    postBuilder.Append("&code=" + HttpUtility.UrlEncode(User.ValideCode));
                    JsonResponse result = ClientCommon.PostData(postBuilder.ToString(), ClientContext.PasswordURL, "ConfirmReset");
                    IsBusy = false;

                    if (result.success)
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        "更新密码成功，请重新登录系统！", "友情提示",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        // Setting DialogResult is the only success signal this view model raises.
                        DialogResult = true;
                    }
                    else
                    {
                        RadMessageBoxHelper.Show(AppContext.ForgetPasswordWindow,
                        result.message, "更新密码失败",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                        // After a failed reset the user may request a fresh code, for example when
                        // the old one was rejected.
                        IsSendValideEnabled = true;
                    }
                };
                return new AsyncRelayCommand(action);
            }
        }
    }

}
