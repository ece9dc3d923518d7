// Stand-in for the Windows API Code Pack's CommonOpenFileDialog as a folder picker: it asks for a folder
// with WinForms' FolderBrowserDialog. The project's one caller sets IsFolderPicker, so folders are all
// this stand-in picks.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        /// <summary>The text shown above the folder tree.</summary>
        public string Title { get; set; }

        /// <summary>The chosen folder's full path, after ShowDialog returned Ok.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Title })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
