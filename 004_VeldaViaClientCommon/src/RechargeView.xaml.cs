using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// The top-up dialog that UserInfoViewModel's recharge command opens over a RechargeViewModel.
    /// </summary>
    public partial class RechargeView : RadWindow
    {
        public RechargeView()
        {
            InitializeComponent();
            // The view model's messages and requests name this window as their owner.
            AppContext.RechargeWindow = this;
        }
    }
}
