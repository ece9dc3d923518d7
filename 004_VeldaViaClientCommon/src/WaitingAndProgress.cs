using System.Windows.Controls;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// The waiting form's indicator: it waits (indeterminate) until the first percent (0-100)
    /// arrives, then shows the progress.
    /// </summary>
    public class WaitingAndProgress : ProgressBar
    {
        public WaitingAndProgress()
        {
            Maximum = 100;
            IsIndeterminate = true;
        }

        public void setPrecent(double d)
        {
            IsIndeterminate = false;
            Value = d;
        }
    }
}
