using System;
using System.Windows.Forms;

namespace GMapDownload
{
    /// <summary>
    /// 选择文件夹的对话框，由 FolderBrowserDialog 显示。FolderBrowserDialog 没有编辑框，ShowEditBox 与
    /// ShowFullPathInEditBox 只被保存。
    /// </summary>
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public string SelectedPath { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; }

        public DialogResult ShowDialog()
        {
            // A new native dialog is created and disposed on every call.
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                // Browsing is limited to RootFolder and the folders under it.
                dialog.RootFolder = RootFolder;
                dialog.SelectedPath = SelectedPath ?? "";
                DialogResult result = dialog.ShowDialog();
                // SelectedPath is copied back only on OK, so Cancel leaves the caller's path
                // unchanged.
                if (result == DialogResult.OK)
                {
                    SelectedPath = dialog.SelectedPath;
                }
                return result;
            }
        }
    }
}
