/*
 * WPF window showing a progress percentage and a message; callers update it through setPercent and
 * setMessage, which forward to controls declared in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
    public partial class WaitingAndProgressForm : Window
    {
        public bool AllowDragMove { get; set; }
        public WaitingAndProgressForm()
        {
            // Dragging stays off until a caller sets AllowDragMove to true.
            AllowDragMove = false;
            InitializeComponent();
        }

        public void setPercent(double d)
        {
            MainControl.setPrecent(d);
        }

        public void setMessage(string message)
        {
            tbMessage.Text = message;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (AllowDragMove)
            {
                // Checking the left button first matters because DragMove requires it to be
                // pressed.
                if (e.LeftButton == MouseButtonState.Pressed) DragMove();
            }
        }
    }
}
