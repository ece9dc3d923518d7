/*
 * Backs the login dialog by holding the entered email and password, checking them, hashing the
 * password with Pellatix_MD5 and calling ClientCommon.Login. On success it stores the returned
 * token in ClientContext, remembers the credentials in UserModel.Default and sets DialogResult to
 * true for the view. The Enter key and the login button both run the same _login method, and each
 * command getter builds a new RelayCommand on every read.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Input;
using VeldaVia.IO;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;

namespace VeldaVia.Client.Common
{
    public class LoginViewModel : SimpleMvvmToolkit.ViewModelBase<LoginViewModel>
    {
        private ProductName _productName;
        private UserModel _user;
        private bool? _dialogResult;
        private bool _isBusy;

        /// <summary>
        /// The email is prefilled from the remembered user only when it is not blank, so the field
        /// starts empty otherwise.
        /// </summary>
        public LoginViewModel(ProductName productName)
        {
            _productName = productName;
            this.User = new UserModel();
            if (!string.IsNullOrWhiteSpace(UserModel.Default.Email))
                this.User.Email = UserModel.Default.Email;
        }

        public UserModel User
        {
            get { return _user; }
            set { _user = value; this.NotifyPropertyChanged(x => x.User); }
        }
        public bool? DialogResult
        {
            get { return _dialogResult; }
            set { _dialogResult = value; this.NotifyPropertyChanged(x => x.DialogResult); }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; this.NotifyPropertyChanged(x => x.IsBusy); }
        }

        public ICommand RegisterCommand
        {
            // Registration opens as a modal dialog owned by the login window, so the login window
            // stays blocked until it closes.
            get { return new RelayCommand(() => { new UserRegisterView() { Owner = AppContext.LoginWindow }.ShowDialog(); }); }
        }
        public ICommand LoginCommand
        {
            get { return new RelayCommand(_login); }
        }
        public ICommand KeyDownCommand
        { get { return new RelayCommand<KeyEventArgs>(e => { if (e.Key == Key.Return) this.LoginCommand.Execute(null); }); } }

        /// <summary>
        /// The checks run in order (empty email, email format, empty password) and stop at the
        /// first failure with a message, so the service is called only when all three pass.
        /// </summary>
        private void _login()
        {
            if (string.IsNullOrWhiteSpace(User.Email))
            {
                RadMessageBoxHelper.Show(AppContext.LoginWindow, "邮箱不能为空！", "消息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (!ClientCommon.IsEmail(User.Email))
            {
                RadMessageBoxHelper.Show(AppContext.LoginWindow, "邮箱格式不正确,请重新输入！", "消息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (string.IsNullOrWhiteSpace(User.Password))
            {
                RadMessageBoxHelper.Show(AppContext.LoginWindow, "密码不能为空！", "消息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            this.IsBusy = true;
            string pwd = Pellatix_MD5.HashEncrypt(User.Password);
            var responseResult = ClientCommon.Login(User.Email, pwd, _productName, ClientContext.CallExeVersion.ToString(), null);
            this.IsBusy = false;
            if (responseResult.success)
            {
                ClientContext.TokenID = responseResult.data.ToString();
                // The remembered password is the hashed value, not the typed text.
                UserModel.Default = new UserModel { Email = User.Email, Password = pwd };
                this.DialogResult = true;
            }
            else
            {
                // A failed login keeps the remembered email but clears the remembered password.
                UserModel.Default = new UserModel { Email = UserModel.Default.Email, Password = null };
                RadMessageBoxHelper.Show(AppContext.LoginWindow, responseResult.message, "消息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}
