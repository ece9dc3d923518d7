/*
 * Shows a borderless progress window that downloads one file from a URL and then acts on it
 * according to its extension. Loading the form starts an asynchronous WebClient download. Progress
 * events drive the bar. The completion handler writes the bytes to a temp file and then either
 * runs it as a process or extracts it as a zip into an install folder. Cancel, a finished download
 * or a failure all end with IsCancelled set and the form closed, so callers can read IsCancelled
 * once the dialog returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows;
using System.IO;
using Localization;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace GMapDownload
{
    public class ProgressWin : Form
    {
        private System.Net.WebClient client;
        private string downloadURL;
        private string fileExtension;
        private string installPath;
        /// <summary>
        /// Backing store for IsCancelled, written only at the end of the completion handler.
        /// </summary>
        private bool en;
        private System.ComponentModel.IContainer components;
        private ProgressBar pbDownload;
        private Button btnCancel;
        private Label tblMessage;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProgressWin(string downloadURL, string fileExtension = ".exe", string installPath = null)
        {
            InitializeComponent();
            this.downloadURL = downloadURL;
            this.fileExtension = fileExtension;
            this.installPath = installPath;
        }

        public string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tblMessage.Text;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tblMessage.Text = value;
            }
        }

        public bool IsCancelled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return en;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                en = value;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, EventArgs e)
        {
            client = new System.Net.WebClient();
            client.DownloadDataCompleted += new System.Net.DownloadDataCompletedEventHandler(client_DownloadDataCompleted);
            client.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            // The download starts only once the form loads, so progress and completion events come
            // back after the window exists. Until then client is null.
            client.DownloadDataAsync(new Uri(downloadURL));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void client_DownloadDataCompleted(object sender, System.Net.DownloadDataCompletedEventArgs e)
        {
            try
            {
                if (!e.Cancelled)
                {
                    string tempFilePath = VeldaVia.Client.Common.ClientCommon.GetTempFilePath(fileExtension);
                    // If the download failed, reading Result throws. The catch below then shows
                    // the error text instead of writing a file.
                    byte[] result = e.Result;
                    BinaryWriter binaryWriter = new BinaryWriter(new FileStream(tempFilePath, FileMode.OpenOrCreate));
                    binaryWriter.Write(result);
                    binaryWriter.Flush();
                    binaryWriter.Close();
                    if (File.Exists(tempFilePath))
                    {
                        // The two extensions tested here both lead to running the downloaded temp
                        // file directly as a process, with no window and no shell.
                        if (fileExtension.Equals(Localization.TextResources.GetString(13752), StringComparison.OrdinalIgnoreCase) || fileExtension.Equals(Localization.TextResources.GetString(13764), StringComparison.OrdinalIgnoreCase))
                        {
                            string fileName = tempFilePath;
                            var p = new System.Diagnostics.Process()
                            {
                                StartInfo = { RedirectStandardOutput = true, FileName = fileName, CreateNoWindow = true, UseShellExecute = false }
                            };
                            p.Start();
                            // Standard output is drained before WaitForExit. A child that fills
                            // the redirected pipe would otherwise block, and both sides would wait
                            // forever.
                            p.StandardOutput.ReadToEnd();
                            // The window stays open until the launched process exits.
                            p.WaitForExit();
                        }
                        else if (fileExtension.Equals(Localization.TextResources.GetString(13776), StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(installPath))
                            {
                                // With no install path given, the target folder is built under the
                                // application's base directory.
                                installPath = AppDomain.CurrentDomain.BaseDirectory + Localization.TextResources.GetString(13788);
                            }
                            // Overwrite.Never leaves any file that already exists in the target
                            // folder untouched.
                            new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(tempFilePath, installPath, ICSharpCode.SharpZipLib.Zip.FastZip.Overwrite.Never, null, null, null, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message);
            }
            // This runs after success, cancel and errors alike. A failed download therefore
            // reports IsCancelled false unless the user cancelled.
            IsCancelled = e.Cancelled;
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // TotalBytesToReceive is -1 when the size is unknown, and a size above int.MaxValue
            // cannot be cast. In both cases the bar is left unchanged. For example, 1,200,000 of
            // 5,000,000 bytes sets Maximum 5000000 and Value 1200000.
            if (e.TotalBytesToReceive > 0 && e.TotalBytesToReceive <= int.MaxValue)
            {
                pbDownload.Maximum = (int)e.TotalBytesToReceive;
                // Clamping keeps Value within Maximum, since a larger value makes ProgressBar
                // throw.
                pbDownload.Value = (int)Math.Min(e.BytesReceived, e.TotalBytesToReceive);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (client != null)
            {
                // Cancelling does not close the window here. The completion handler then runs with
                // Cancelled true and closes it.
                client.CancelAsync();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                // components disposes only what was registered in the container. The WebClient is
                // not added to it.
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.pbDownload = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.pbDownload.Location = new System.Drawing.Point(36, 31);
            this.pbDownload.Name = "pbDownload";
            this.pbDownload.Size = new System.Drawing.Size(614, 68);
            this.pbDownload.TabIndex = 0;


            this.btnCancel.Location = new System.Drawing.Point(269, 128);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(137, 47);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            this.tblMessage.Anchor = AnchorStyles.None;
            this.tblMessage.AutoSize = true;
            this.tblMessage.BackColor = System.Drawing.Color.Transparent;
            this.tblMessage.Location = new System.Drawing.Point(219, 62);
            this.tblMessage.Name = "tblMessage";
            this.tblMessage.Size = new System.Drawing.Size(0, 24);
            this.tblMessage.TabIndex = 2;
            this.tblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(688, 187);
            this.Controls.Add(this.tblMessage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pbDownload);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ProgressWin";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "下载";
            this.Load += new System.EventHandler(this.Window_Loaded);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
