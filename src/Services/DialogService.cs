/*
 * Wraps each of the application's dialogs and the system file pickers behind a static method that
 * builds the window, shows it, and turns the outcome into a plain return value. Every modal
 * wrapper checks ShowDialog's nullable result against true, so a closed or cancelled window (false
 * or null) yields that method's fallback: null, false, 0, DoNotSave, an empty Size, the caller's
 * own settings or TripleInput.Cancel. The class keeps no state, so calls can come in any order.
 * The URL dialog is the exception: it is shown modelessly and the method returns at once.
 */
using anyPDF.Dialogs;
using anyPDF.Models;
using anyPDF.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Automation;
using System.Windows;
using anyPDF.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Diagnostics;

namespace anyPDF.Services
{
    public class DialogService
    {
        #region "Dialogs"
        /// <summary>
        /// Returns only whether the user confirmed; with the default showCancelButton of false, the
        /// dialog is a plain notice whose result callers can ignore.
        /// </summary>
        public static bool OpenFeedbackDialog(string message, bool showCancelButton = false)
        {
            var win = new FeedbackDialog(message, showCancelButton);
            var result = win.ShowDialog();
            if (result == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The answer argument pre-fills the text box; null means cancel, while a confirmed but
        /// empty entry comes back as the dialog's Answer.
        /// </summary>
        public static string OpenSimpleInputDialog(string question, string answer = "")
        {
            var win = new SimpleInputDialog(question, answer);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.Answer;
            }
            return null;
        }

        public static string OpenSimpleInputDialogForPassword(string question)
        {
            var win = new SimplePasswordDialog(question);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.Answer;
            }
            return null;
        }

        /// <summary>
        /// The dialog is seeded with the document's name and its title, author, subject and
        /// keywords from the file metadata, so the user edits the current values instead of blank
        /// fields.
        /// </summary>
        public static DocumentInfo OpenDocumentInfoDialog(Document document)
        {
            var defaultDocumentInfo = new DocumentInfo()
            {
                Name = document.Name,
                Title = document.File.Info.Title,
                Author = document.File.Info.Author,
                Subject = document.File.Info.Subject,
                Keywords = document.File.Info.Keywords,
            };
            var win = new DocumentInfoDialog(defaultDocumentInfo);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.Info;
            }
            return null;
        }

        public static DocumentProtection OpenDocumentProtectionDialog(Document document)
        {
            // The starting protection has empty owner and user passwords, advanced settings off
            // and every permission granted. The user restricts from there, and null comes back on
            // cancel.
            var defaultDocumentProtection = new DocumentProtection()
            {
                Name = document.Name,
                OwnerPassword = "",
                AdvancedConfig = false,
                UserPassword = "",
                PermitAccessibilityExtractContent = true,
                PermitAnnotations = true,
                PermitAssembleDocument = true,
                PermitExtractContent = true,
                PermitFormsFill = true,
                PermitFullQualityPrint = true,
                PermitModifyDocument = true,
                PermitPrint = true,
            };
            var win = new DocumentProtectionDialog(defaultDocumentProtection);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.Protection;
            }
            return null;
        }

        /// <summary>
        /// The sizes array is passed to the dialog unchanged, and a confirmed choice comes back as
        /// the dialog's Answer. When the window is not confirmed the method returns 0.
        /// </summary>
        public static int OpenDocumentCompressionDialog(Document document, long[] sizes)
        {
            var win = new DocumentCompressionDialog(document.Name, sizes);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.Answer;
            }
            return 0;
        }

        /// <summary>
        /// The selector receives the live collection of open documents, and only the confirmation
        /// flag is returned.
        /// </summary>
        public static bool OpenOpenedDocumentsExplorer(ObservableCollection<Document> openedDocuments)
        {
            var win = new OpenedDocumentSelector(openedDocuments);
            var result = win.ShowDialog();
            if (result == true)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region "File explorers"
        /// <summary>
        /// Filters the picker to .pdf and allows one file. It returns the full path, or null when
        /// cancelled.
        /// </summary>
        public static string OpenSingleDocumentExplorer()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "PDF Files (*.pdf)|*.pdf";
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                return openFileDialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// Same PDF filter as the single picker, but with multi-select. FileNames holds every
        /// selected path, and null means cancelled.
        /// </summary>
        public static string[] OpenMultipleDocumentsExplorer()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "PDF Files (*.pdf)|*.pdf";
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                return openFileDialog.FileNames;
            }
            return null;
        }

        public static string[] OpenImagesExplorer()
        {
            // Accepts the listed bitmap formats (TIFF, GIF, JPEG, PNG, BMP) under one filter entry
            // and returns all selected paths.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Image Files (*.tif;*.tiff;*.gif;*.jpg;*.jpeg;*.png;*.bmp)|*.tif;*.tiff;*.gif;*.jpg;*.jpeg;*.png;*.bmp";
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                return openFileDialog.FileNames;
            }
            return null;
        }

        public static string SaveDocumentExplorer(string defaultName = "")
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Portable Document Format (*.pdf)|*.pdf";
            // An empty defaultName leaves the file name box blank.
            saveFileDialog.FileName = defaultName;

            var dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                // Forces the extension even if the user typed another one: "C:\out\report" becomes
                // "C:\out\report.pdf", and "C:\out\report.txt" becomes "C:\out\report.pdf".
                return Path.ChangeExtension(saveFileDialog.FileName, ".pdf");
            }
            return null;
        }

        public static string OpenFolderExplorer(string defaultPath = "")
        {
            // CommonOpenFileDialog is disposable, so the using block releases it on every return
            // path.
            using (var folderBrowserDialog = new CommonOpenFileDialog())
            {
                // IsFolderPicker switches the dialog to choosing folders, so FileName below holds
                // the selected folder's path.
                folderBrowserDialog.IsFolderPicker = true;
                folderBrowserDialog.InitialDirectory = defaultPath;

                if (folderBrowserDialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    return folderBrowserDialog.FileName;
                }
                return null;
            }
        }
        #endregion

        #region "Explorer"
        /// <summary>
        /// Opens the Control Panel's Default Programs at its file-type page so the user can pick a
        /// PDF handler. Nothing is returned and nothing is awaited.
        /// </summary>
        public static void OpenWindowsDefaultPrograms()
        {
            Process.Start("control", "/name Microsoft.DefaultPrograms /page pageFileAssoc");
        }

        public static void OpenFolderWithExplorer(string path)
        {
            try
            {
                // A null, empty or nonexistent path fails this check and produces a "Folder not
                // found." notice instead of starting a process.
                if (Directory.Exists(path))
                {
                    // Starts Windows Explorer with the folder path as its argument and does not
                    // wait for it.
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = "explorer",
                        Arguments = path,
                    });
                }
                else
                {
                    OpenFeedbackDialog("Folder not found.");
                }
            }
            catch (Exception ex)
            {
                OpenFeedbackDialog("Error opening folder: " + ex.Message);
            }
        }
        #endregion

        #region "Print"
        public static DocumentPrintInfo OpenDocumentPrintDialog(Document document)
        {
            var win = new DocumentPrintDialog(document);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.DocumentPrintInfo;
            }
            return null;
        }
        #endregion

        #region "Save options"
        public static SavingOptions OpenSavingOptionsDialog(Document document = null, bool showCancelButton = true)
        {
            // The dialog's message is the document name when one is given and not blank; otherwise
            // it is an empty string.
            string message = "";
            if (document != null && !string.IsNullOrWhiteSpace(document.Name))
            {
                message = document.Name;
            }

            var win = new SavingOptionsDialog(message, showCancelButton);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.SelectedSavingOption;
            }
            // Closing or cancelling counts as DoNotSave, so callers that act on the result write
            // nothing in that case.
            return SavingOptions.DoNotSave;
        }
        #endregion

        #region "New Blank Page"
        /// <summary>
        /// The default argument and the cancel result are both a 0 by 0 Size, so a zero size from
        /// this method means nothing was chosen.
        /// </summary>
        public static Size OpenBlankPageSizeDialog(Size defaultSize = new Size())
        {
            var win = new BlankPageSizeDialog(defaultSize);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.SelectedSize;
            }
            return new Size();
        }
        #endregion

        #region "General Settings"
        public static GeneralSettings OpenGeneralSettingsDialog(GeneralSettings generalSettings)
        {
            var win = new GeneralSettingsDialog(generalSettings);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.GeneralSettings;
            }
            // On cancel, the same object that was passed in is returned, so callers can assign the
            // result either way.
            return generalSettings;
        }
        #endregion

        #region "Pending Changes"
        public static TripleInput OpenPendingChangesExitDialog(string message)
        {
            var win = new TripleInputDialog(message);
            var result = win.ShowDialog();
            if (result == true)
            {
                return win.SelectedInput;
            }
            // Closing the window without choosing maps to Cancel, the outcome that keeps the
            // application open.
            return TripleInput.Cancel;
        }
        #endregion

        #region "Advanced Features"
        /// <summary>
        /// The window gets the main view model and runs on its own, so this method returns before
        /// the user enters a URL and has no result to report.
        /// </summary>
        public static void OpenPdfFromUrlDialog(MainViewModel mainViewModel, string message)
        {
            var win = new OpenPdfFromUrlDialog(mainViewModel, message);
            win.Show();
        }
        #endregion
    }
}
