/*
 * Backs a change-password dialog. The bound properties hold the old password, the new password and
 * its confirmation, and each setter raises a change notification for its own property. The command
 * checks these values in a fixed order and stops at the first failure, showing a prompt. When all
 * checks pass, it sends both passwords, passed through Pellatix_MD5.HashEncrypt, as a form-encoded
 * body to ClientContext.PasswordURL through ClientCommon.PostDataAndAutoLogin. IsBusy is set to
 * true just before that post and back to false after it returns. On success DialogResult becomes
 * true; on failure the result's message is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NetTopologySuite.Geometries;
using SimpleMvvmToolkit;
using Telerik.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System.Text;
using System.Web;

namespace VeldaVia.Client.Common
{
    public class ChangePasswordViewModel : ViewModelBase<ChangePasswordViewModel>
    {
        /// <summary>
        /// Kept only so it can be passed to PostDataAndAutoLogin.
        /// </summary>
        private ProductName _productName;
        private string _password;
        private string _newPassword;
        private string _newPassword2;
        private bool _isBusy;        
        /// <summary>
        /// Nullable, so null stands for no outcome yet; the only place that sets it is the success
        /// path, and it sets it to true.
        /// </summary>
        private bool? _dialogResult;

        public ChangePasswordViewModel(ProductName productName)
        {
            _productName = productName;
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyPropertyChanged(vm => vm.Password);
            }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                _newPassword = value;
                NotifyPropertyChanged(vm => vm.NewPassword);
            }
        }        

        public string NewPassword2
        {
            get { return _newPassword2; }
            set
            {
                _newPassword2 = value;
                NotifyPropertyChanged(vm => vm.NewPassword2);
            }
        }
        
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyPropertyChanged(vm => vm.IsBusy);
            }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                NotifyPropertyChanged(vm => vm.DialogResult);
            }
        }



        #region 命令


        public ICommand ChangePasswordCommand
        {
            get
            {
                // The checks run in this order: old password present, new password present,
                // confirmation matches, strength rule. Each failure shows a prompt and returns
                // before IsBusy is set.
                return new AsyncRelayCommand(() =>
                {
                    if (string.IsNullOrWhiteSpace(this.Password))
                    {
                        RadMessageBoxHelper.Show(AppContext.ChangePasswordWindow, "请输入原密码。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(this.NewPassword))
                    {
                        RadMessageBoxHelper.Show(AppContext.ChangePasswordWindow, "请输入新密码。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // An ordinal comparison treats "Abc123" and "abc123" as different. A null
                    // NewPassword2 also fails here, because Equals with null returns false.
                    if (!this.NewPassword.Equals(this.NewPassword2, StringComparison.Ordinal))
                    {
                        RadMessageBoxHelper.Show(AppContext.ChangePasswordWindow, "新密码与确认新密码不一致，请重新确认是否输入正确。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // The prompt describes the rule: at least six characters, with at least one
                    // letter and one digit. For example, "abc123" fits that rule and "abcdef" does
                    // not.
                    if (!ClientCommon.PasswordValide(this.NewPassword))
                    {
                        RadMessageBoxHelper.Show(AppContext.ChangePasswordWindow, "密码要求长度不小于6，且至少必含一个字母（a-z,A-Z）和一个数字（0-9）。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    this.IsBusy = true;

                    // The body takes the form "oldpass=<encoded hash>&newpass=<encoded hash>".
                    // UrlEncode escapes characters such as + or = in the hashes, which would
                    // otherwise be read as form syntax.
                    StringBuilder postData = new StringBuilder();
                    postData.Append("oldpass=" + HttpUtility.UrlEncode(Pellatix_MD5.HashEncrypt(this.Password)));
                    postData.Append("&newpass=" + HttpUtility.UrlEncode(Pellatix_MD5.HashEncrypt(this.NewPassword)));
                    var r = ClientCommon.PostDataAndAutoLogin(AppContext.ChangePasswordWindow, _productName, ClientContext.CallExeVersion.ToString(), postData.ToString(), ClientContext.PasswordURL, "修改密码过程中出现未知错误，请与技术服务人员联系。", null);                    

                    this.IsBusy = false;

                    // On failure the result's message is shown as is, DialogResult stays null, and
                    // the entered fields are kept, so the user can correct them and retry.
                    if (r.success)
                    {
                        RadMessageBoxHelper.Show(AppContext.ChangePasswordWindow, "您的密码已经修改成功，下次登录请使用新的密码。", "修改密码-成功", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        this.DialogResult = true;
                    }
                    else
                    {
                        RadMessageBoxHelper.Show(AppContext.ChangePasswordWindow, r.message, "修改密码-失败", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }

                });
            }
        }

        #endregion
    }
}
