/*
 * Backs the user-info window: LoadedCommand fetches the current user from ClientCommon and derives
 * a member-level label, while other commands open change-password and recharge dialogs owned by
 * AppContext.UserInfoWindow or log the user out. Every command property builds a new command
 * object on each read. Recharging re-runs the load afterwards so the shown status follows the
 * recharge, and logout clears ClientContext.TokenID, resets UserModel.Default and sets
 * DialogResult to true.
 */
using GalaSoft.MvvmLight.Command;
using SimpleMvvmToolkit;
using System.Windows.Input;
using System;
using System.Net.Mail;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Web;
using VeldaVia.Client.Common;

namespace VeldaVia.Client.Common

{
   public class UserInfoViewModel : ViewModelBase<UserInfoViewModel>
	{
		#region Private Fields
		private ProductName _productName;
		private bool _isMemberRecharge;
		private UserModel _user;
		private string _memberLevel;
		private bool? _dialogResult;
		#endregion

		#region Public Properties
		public UserModel User
		{
			get
			{
				return _user;
			}
			set
			{
				_user = value;
				NotifyPropertyChanged(x => User);
			}
		}

		/// <summary>
		/// 会员状态
		/// </summary>
		public string MemberLevel
		{
			get
			{
				return _memberLevel;
			}
			set
			{
				_memberLevel = value;
				NotifyPropertyChanged(x => MemberLevel);
			}
		}

		public bool? DialogResult
		{
			get { return _dialogResult; }
			set
			{
				_dialogResult = value;
				NotifyPropertyChanged(x => DialogResult);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Starts with an empty UserModel so bindings have an object before LoadedCommand replaces
		/// it.
		/// </summary>
		public UserInfoViewModel(ProductName productName)
		{
			_productName = productName;
			User = new UserModel();
		}

		public UserInfoViewModel(bool isMemberRecharge, ProductName productName)
			: this(productName)
		{
			_isMemberRecharge = isMemberRecharge;
		}
		#endregion

		#region Commands
		public ICommand LoadedCommand
		{
			get
			{
				return new AsyncRelayCommand (() =>
				{
					User = ClientCommon.GetUser(AppContext.UserInfoWindow, _productName, ClientContext.CallExeVersion.ToString());
					// If GetUser returns null, User becomes null and MemberLevel keeps its
					// previous value.
					if (User != null)
					{
						// Permanent status wins over expiry: IsPermanent true with an ExpireDate
						// still gives the lifetime label, IsPermanent null with ExpireDate set
						// gives the plain member label, and only with neither is the server asked.
						if (User.IsPermanent.HasValue && User.IsPermanent.Value)
						{
							//user is permanent member
							this.MemberLevel = "终身会员";
						}
						else if (User.ExpireDate.HasValue)
						{
							// user not a permanent member
							this.MemberLevel = "会员";
						}
						else
						{
							MemberLevel member = ClientCommon.GetMemberLevel(AppContext.UserInfoWindow, _productName, ClientContext.CallExeVersion.ToString());
							// A null level from the server leaves MemberLevel unchanged.
							if (member != null)
								this.MemberLevel = member.LevelName;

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
						ChangePasswordView view = new ChangePasswordView();
						view.DataContext = new ChangePasswordViewModel(_productName);
						view.Owner = AppContext.UserInfoWindow;
						view.ShowDialog();
					});
			}

		}



		public ICommand LogoutCommand
		{
			get
			{
				return new AsyncRelayCommand(() =>
					{
						// The token is cleared after the logout post, so the post still carries it.
						StringBuilder sb = new StringBuilder();
						JsonResponse response = ClientCommon.PostDataAddToken(sb.ToString(), ClientContext.LogoutURL, null);
						ClientContext.TokenID = null;
						// Replaces the default user object rather than editing it, carrying over
						// only Email and dropping the password.
						UserModel.Default = new UserModel()
						{
							Email = UserModel.Default.Email,
							Password = null
						};
						DialogResult = true;
					});
			}

		}

		public ICommand RechargeCommand
		{
			get
			{
				return new RelayCommand(() =>
				{
					RechargeView view = new RechargeView();
					view.DataContext = new RechargeViewModel(_productName);
					view.Owner = AppContext.UserInfoWindow;
					view.ShowDialog();
					// ShowDialog blocks until the recharge window closes, so the user and member
					// level are reloaded only after the recharge dialog is done.
					LoadedCommand.Execute(null);
				});
			}

		}

		#endregion

		
	}

  
}
