/*
 * Downloads one file from a URL into a temporary path and shows the download's progress. When the
 * download finishes, it starts the file if it is an .exe or .msi, or extracts it if it is a .zip,
 * and then closes the window. Window_Loaded starts the download, and WebClient events then drive
 * the progress bar and the completion handling. Those events run off the UI thread, so every UI
 * change goes through Dispatcher.Invoke. The Cancel button stops the download through the same
 * WebClient, and the completion handler records the outcome in IsCancelled before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ICSharpCode.SharpZipLib.Zip;
using VeldaVia.IO;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// Interaction logic for ProgressWin.xaml
    /// </summary>
    public partial class ProgressWin : Telerik.Windows.Controls.RadWindow
    {
        /// <summary>
        /// Created in Window_Loaded and stays null until then, which is why btnCancel_Click checks
        /// it.
        /// </summary>
        private WebClient client;

        private string downloadURL;

        private string fileExtension;

        private string installPath;

        public string Message
        {
            get { return tblMessage.Text; }
            set { tblMessage.Text = value; }
        }

        /// <summary>
        /// Only the setter exists. Setting true moves the progress grid, the cancel button and the
        /// message toward a top-aligned layout and keeps their horizontal margins. Setting false
        /// changes nothing.
        /// </summary>
        public bool Margin{
            set
            {
                if (value)
                {
                    grdProgressBar.Margin = new Thickness(grdProgressBar.Margin.Left, 8.0, grdProgressBar.Margin.Right, 25.0);

                    btnCancel.Margin = new Thickness(btnCancel.Margin.Left, btnCancel.Margin.Top, btnCancel.Margin.Right, 5.0);

                    tblMessage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    tblMessage.Margin = new Thickness(tblMessage.Margin.Left, 5.0, tblMessage.Margin.Right, tblMessage.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// Set just before the window closes: true if the download was cancelled or reported an
        /// error. Errors thrown while starting or extracting the file leave it false.
        /// </summary>
        public bool IsCancelled { get; set; }

        private string filePath;

        /// <param name="installPath">设置一个默认的安装地址</param>
        public ProgressWin(string downloadURL, string fileExtension = ".exe", string installPath = null)
        {
            InitializeComponent();

            this.downloadURL = downloadURL;
            // ClientCommon's installers pass the download's title here; the file then keeps its URL's
            // extension.
            this.fileExtension = fileExtension.StartsWith(".") ? fileExtension : System.IO.Path.GetExtension(downloadURL);
            this.installPath = installPath;
        }

        /// <summary>
        /// Runs from Window_Loaded because the window template's visual children can be searched by
        /// then. If no Grid named grdHeader is found, nothing changes.
        /// </summary>
        private void HideHeader()
        {
            Grid child = FindVisualChildren<Grid>(this).FirstOrDefault(elem => elem.Name == "grdHeader");

            if (child != null)
                child.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Walks the tree depth-first and yields each parent before its descendants. It also looks
        /// inside matches, so nested elements of type T are returned as well.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            Int32 childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (Int32 i = 0; i < childCount; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                T grandchild = child as T;
                if (grandchild != null)
                    yield return grandchild;
                foreach (T childOfChild in FindVisualChildren<T>(child))
                    yield return childOfChild;
            }
        }

        /// <summary>
        /// begins downloading the file
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HideHeader();
            
            // filePath is set before the thread starts, so the lambda and the completion handler
            // both use the same target path.
            client = new WebClient();
            filePath = ClientCommon.GetTempFilePath(fileExtension);
            System.Threading.Thread thread = new System.Threading.Thread(()=>
            {
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileAsync(new Uri(downloadURL), filePath);
            });
            thread.Start();
        }

        /// <summary>
        /// runs when the file download is complete and the window closes
        /// </summary>
        void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // Rethrowing sends download errors to the same message box as failures in starting
                // or extracting the file.
                if (e.Error != null)
                    throw e.Error;
                if (e.Cancelled == false)
                {
                    if (!string.IsNullOrWhiteSpace(filePath) && System.IO.File.Exists(filePath))
                    {
                        // Any other extension leaves the downloaded file in its temporary location
                        // without doing anything else with it.
                        if (fileExtension.Equals(".exe", StringComparison.OrdinalIgnoreCase) || fileExtension.Equals(".msi", StringComparison.OrdinalIgnoreCase))
                        {
                            System.Diagnostics.Process.Start(filePath);
                        }
                        else if (fileExtension.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(installPath))
                                installPath = AppDomain.CurrentDomain.BaseDirectory + "EGISLiteUpgradePackages";

                            
                            // Existing files in installPath are overwritten without asking. The
                            // null filters let every entry through, and file timestamps are not
                            // restored.
                            FastZip fz = new FastZip();
                            //这个用于对ZIP文件解压缩
                            fz.ExtractZip(filePath, installPath, FastZip.Overwrite.Always, null, null, null, false);
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // This handler runs off the UI thread, so the message box is shown through the
                // Dispatcher. Invoke blocks until the user closes the box, and only then is the
                // window closed below.
                this.Dispatcher.Invoke(new Action(() =>
                    RadMessageBoxHelper.Show(this, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Asterisk)));
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // Uses the event's own flags, so an error from the download counts as cancelled
                // even though it was already shown to the user.
                IsCancelled = e.Cancelled || e.Error != null;
                this.Close();
            }));
        }

        void client_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled == false)
                {
                    //保存文件
                    string filePath = ClientCommon.GetTempFilePath(fileExtension);
                    byte[] data = e.Result;
                    System.IO.BinaryWriter sw = new System.IO.BinaryWriter(new System.IO.FileStream(filePath, System.IO.FileMode.Create));
                    sw.Write(data);
                    sw.Flush();
                    sw.Close();
                    if (System.IO.File.Exists(filePath))
                    {
                        if (fileExtension.Equals(".exe", StringComparison.OrdinalIgnoreCase) || fileExtension.Equals(".msi", StringComparison.OrdinalIgnoreCase))
                        {
                            System.Diagnostics.Process.Start(filePath);
                        }
                        else if (fileExtension.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(installPath))
                                installPath = AppDomain.CurrentDomain.BaseDirectory + "EGISLiteUpgradePackages";

                            FastZip fz = new FastZip();
                            //这个用于对ZIP文件解压缩
                            fz.ExtractZip(filePath, installPath, FastZip.Overwrite.Always, null, null, null, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RadMessageBoxHelper.Show(this, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            this.Close();
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Maximum and Value are both raw byte counts. For example, 1,250,000 bytes received
            // out of 5,000,000 fills a quarter of the bar.
            this.Dispatcher.Invoke(new Action(() =>
            {
                //更新进度条
                pbDownload.Maximum = e.TotalBytesToReceive;
                pbDownload.Value = e.BytesReceived;
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
          
            // Clicking before the download starts does nothing. Otherwise the completion handler
            // receives Cancelled set to true, skips starting or extracting the file, sets
            // IsCancelled and closes the window.
            if (client != null)
                client.CancelAsync();
        }
    }
}
