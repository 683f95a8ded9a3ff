// Stand-in for Microsoft.WindowsAPICodePack.Dialogs' CommonOpenFileDialog and CommonFileDialogResult
// (used by DialogService.OpenFolderExplorer): a folder picker over WinForms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// How the dialog was closed.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    /// <summary>
    /// Picks a folder. Only the folder picker is stood in for, so IsFolderPicker is only kept.
    /// Disposable like the real dialog; the WinForms dialog lives only while ShowDialog runs.
    /// </summary>
    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }

        /// <summary>
        /// The folder selected when the dialog opens.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// The chosen folder, set when the dialog closes with Ok.
        /// </summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = InitialDirectory })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
                return CommonFileDialogResult.Cancel;
            }
        }

        public void Dispose()
        {
        }
    }
}
