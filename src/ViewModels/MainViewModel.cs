/*
 * Drives the top-level view model of a PDF desktop application. It keeps the list of open
 * documents, the selected one, the view model currently shown and a list of timed feedback
 * messages, and it builds one command object per user action, each constructed with this instance.
 * Opening reads a file with PDFsharp in Modify mode, falls back to a password prompt on reader
 * errors, and appends a Document to the shared collection. Most actions then ask DialogService for
 * options, change either the open PdfDocument or a clone read again from disk, and save. Saving in
 * place follows a fixed order: unlock the file, reapply the password, save, reread the file,
 * rebind pages and fields, and lock the file again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using anyPDF.ViewModels.Commands;
using anyPDF.Interfaces;
using anyPDF.Models;
using anyPDF.Services;
using anyPDF.Tools;
using Microsoft.Win32;
using Tesseract;

namespace anyPDF.ViewModels
{
    public class MainViewModel : INotifyPropertyChanged, IViewModel
    {
        #region Variables

        /// <summary>
        /// Open documents in the order they were added. NavigateToLastDocument and the placeholder
        /// actions depend on that order, and the editor is handed this same collection instance.
        /// </summary>
        private ObservableCollection<Document> documents;
        /// <summary>
        /// Holds either this instance or a temporary editor or fullscreen view model. Their close
        /// handlers set it back to this.
        /// </summary>
        private IViewModel currentViewModel;
        private Document selectedDocument;
        /// <summary>
        /// Newest message first. Each message removes itself after the delay chosen in
        /// GiveFeedback, unless the user closes it earlier.
        /// </summary>
        private ObservableCollection<FeedbackMessage> feedbackMessages;
        /// <summary>
        /// True exactly when Documents is empty. UpdatePlaceholder keeps it in step after each add
        /// or remove done in this class.
        /// </summary>
        private bool showPlaceholder;
        /// <summary>
        /// Busy indicator. OpenDocumentAwait and CompressDocumentAsync start it and stop it around
        /// their long work.
        /// </summary>
        private LoadingInfo loadingInfo;
        
        #endregion

        #region Commands

        /// <summary>
        /// One field per user action. CreateCommands fills all of them with instances built on this
        /// view model, and public properties expose them for binding.
        /// </summary>
        private OpenGeneralSettingsCommand openGeneralSettingsCommand;
        private OpenCommand openCommand;
        private CloseCommand closeCommand;
        private CreateFromImagesCommand createFromImagesCommand;
        private CreateDocumentCopyCommand createDocumentCopyCommand;
        private SaveFieldChangesCommand saveFieldChangesCommand;
        private RevertFieldChangesCommand revertFieldChangesCommand;
        private FlattenDocumentCommand flattenDocumentCommand;
        private EditInfoCommand editInfoCommand;
        private OpenEditorCommand openEditorCommand;
        private ProtectCommand protectCommand;
        private UnprotectCommand unprotectCommand;
        private CompressCommand compressCommand;
        private ExtractImagesCommand extractImagesCommand;
        private OpenWindowsDefaultProgramsCommand openWindowsDefaultProgramsCommand;
        private OpenFolderWithExplorerCommand openFolderWithExplorerCommand;
        private OpenDocumentCommand openDocumentCommand;
        private CloseFeedbackCommand closeFeedbackCommand;
        private PlaceholderActionCommand placeholderActionCommand;
        private OpenFullscreenCommand openFullscreenCommand;
        private SendDocumentByEmailCommand sendDocumentByEmailCommand;
        private PrintDocumentCommand printDocumentCommand;

        #endregion

        #region Constructor and commands creation

        /// <summary>
        /// Order matters here: Documents must exist before UpdatePlaceholder reads its Count, and
        /// the commands must exist before GiveFeedback can attach one to a message.
        /// </summary>
        public MainViewModel()
        {
            // Created once and never replaced inside this class, so every holder of the reference,
            // the editor included, sees the same list.
            Documents = new ObservableCollection<Document>();
            CurrentViewModel = this;
            FeedbackMessages = new ObservableCollection<FeedbackMessage>();

            UpdatePlaceholder();
            CreateCommands();

            // LoadingInfo is created last because nothing in the constructor uses it.
            LoadingInfo = new LoadingInfo();
        }

        /// <summary>
        /// Public, so the command objects can be rebuilt. Each call replaces all twenty-two command
        /// objects with new ones bound to this view model.
        /// </summary>
        public void CreateCommands()
        {
            OpenGeneralSettingsCommand = new OpenGeneralSettingsCommand(this);
            OpenCommand = new OpenCommand(this);
            CloseCommand = new CloseCommand(this);
            CreateFromImagesCommand = new CreateFromImagesCommand(this);
            CreateDocumentCopyCommand = new CreateDocumentCopyCommand(this);
            SaveFieldChangesCommand = new SaveFieldChangesCommand(this);
            RevertFieldChangesCommand = new RevertFieldChangesCommand(this);
            FlattenDocumentCommand = new FlattenDocumentCommand(this);
            EditInfoCommand = new EditInfoCommand(this);
            OpenEditorCommand = new OpenEditorCommand(this);
            ProtectCommand = new ProtectCommand(this);
            UnprotectCommand = new UnprotectCommand(this);
            CompressCommand = new CompressCommand(this);
            ExtractImagesCommand = new ExtractImagesCommand(this);
            OpenWindowsDefaultProgramsCommand = new OpenWindowsDefaultProgramsCommand(this);
            OpenFolderWithExplorerCommand = new OpenFolderWithExplorerCommand(this);
            OpenDocumentCommand = new OpenDocumentCommand(this);
            CloseFeedbackCommand = new CloseFeedbackCommand(this);
            PlaceholderActionCommand = new PlaceholderActionCommand(this);
            OpenFullscreenCommand = new OpenFullscreenCommand(this);
            SendDocumentByEmailCommand = new SendDocumentByEmailCommand(this);
            PrintDocumentCommand = new PrintDocumentCommand(this);
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// The setter raises no PropertyChanged. Views therefore follow the collection's own change
        /// notifications, not a replacement of the collection.
        /// </summary>
        public ObservableCollection<Document> Documents
        {
            get { return documents; }
            set { documents = value; }
        }
        /// <summary>
        /// Raises PropertyChanged so that bound views can show whichever view model is current:
        /// this one, an editor or a fullscreen view.
        /// </summary>
        public IViewModel CurrentViewModel
        {
            get { return currentViewModel; }
            set
            {
                currentViewModel = value;
                OnPropertyChanged("CurrentViewModel");
            }
        }
        /// <summary>
        /// Set by the Navigate methods. Raising PropertyChanged lets the view follow the selection.
        /// </summary>
        public Document SelectedDocument
        {
            get { return selectedDocument; }
            set
            {
                selectedDocument = value;
                OnPropertyChanged("SelectedDocument");
            }
        }
        public ObservableCollection<FeedbackMessage> FeedbackMessages
        {
            get { return feedbackMessages; }
            set { feedbackMessages = value; }
        }
        public bool ShowPlaceholder
        {
            get { return showPlaceholder; }
            set
            {
                showPlaceholder = value;
                OnPropertyChanged("ShowPlaceholder");
            }
        }
        public LoadingInfo LoadingInfo
        {
            get { return loadingInfo; }
            set { loadingInfo = value; }
        }

        public OpenGeneralSettingsCommand OpenGeneralSettingsCommand
        {
            get { return openGeneralSettingsCommand; }
            set { openGeneralSettingsCommand = value;}
        }
        public OpenCommand OpenCommand
        {
            get { return openCommand; }
            set { openCommand = value;}
        }
        public CloseCommand CloseCommand
        {
            get { return closeCommand; }
            set { closeCommand = value;}
        }
        public CreateFromImagesCommand CreateFromImagesCommand
        {
            get { return createFromImagesCommand; }
            set { createFromImagesCommand = value;}
        }
        public CreateDocumentCopyCommand CreateDocumentCopyCommand
        {
            get { return createDocumentCopyCommand; }
            set { createDocumentCopyCommand = value; }
        }
        public SaveFieldChangesCommand SaveFieldChangesCommand
        {
            get { return saveFieldChangesCommand; }
            set { saveFieldChangesCommand = value;}
        }
        public RevertFieldChangesCommand RevertFieldChangesCommand
        {
            get { return revertFieldChangesCommand; }
            set { revertFieldChangesCommand = value; }
        }
        public FlattenDocumentCommand FlattenDocumentCommand
        {
            get { return flattenDocumentCommand; }
            set { flattenDocumentCommand = value;}
        }
        public EditInfoCommand EditInfoCommand
        {
            get { return editInfoCommand; }
            set { editInfoCommand = value;}
        }
        public OpenEditorCommand OpenEditorCommand
        {
            get { return openEditorCommand; }
            set { openEditorCommand = value;}
        }
        public ProtectCommand ProtectCommand    
        {
            get { return protectCommand; }
            set { protectCommand = value; }
        }
        public UnprotectCommand UnprotectCommand
        {
            get { return unprotectCommand; }
            set { unprotectCommand = value; }
        }
        public CompressCommand CompressCommand
        {
            get { return compressCommand; }
            set { compressCommand = value;}
        }
        public ExtractImagesCommand ExtractImagesCommand
        {
            get { return extractImagesCommand; }
            set { extractImagesCommand = value;}
        }
        public OpenWindowsDefaultProgramsCommand OpenWindowsDefaultProgramsCommand
        {
            get { return openWindowsDefaultProgramsCommand; }
            set { openWindowsDefaultProgramsCommand = value; }
        }
        public OpenFolderWithExplorerCommand OpenFolderWithExplorerCommand
        {
            get { return openFolderWithExplorerCommand; }
            set { openFolderWithExplorerCommand = value; }
        }
        public OpenDocumentCommand OpenDocumentCommand
        {
            get { return openDocumentCommand; }
            set { openDocumentCommand = value; }
        }
        public CloseFeedbackCommand CloseFeedbackCommand
        {
            get { return closeFeedbackCommand; }
            set { closeFeedbackCommand = value; }
        }
        public PlaceholderActionCommand PlaceholderActionCommand
        {
            get { return placeholderActionCommand; }
            set { placeholderActionCommand = value;}
        }
        public OpenFullscreenCommand OpenFullscreenCommand
        {
            get { return openFullscreenCommand; }
            set { openFullscreenCommand = value; }
        }
        public SendDocumentByEmailCommand SendDocumentByEmailCommand
        {
            get { return sendDocumentByEmailCommand; }
            set { sendDocumentByEmailCommand = value; }
        }
        public PrintDocumentCommand PrintDocumentCommand
        {
            get { return printDocumentCommand; }
            set { printDocumentCommand = value; }
        }

        #endregion

        #region General methods

        /// <summary>
        /// Saves the open paths for the next session before asking about unsaved edits, so the list
        /// is stored even when the user cancels the exit. A false result means the exit should not
        /// go on.
        /// </summary>
        public bool ApplicationExitChecklist()
        {
            UpdateOpenedDocumentsForNextSession();
            return CheckChangesInDocumentsWhenExiting();
        }

        /// <summary>
        /// Reads a second, independent PdfDocument from document.ActualFile with the document's
        /// password. Edits and saves on the clone therefore leave document.File untouched, and a
        /// wrong password makes PdfReader.Open throw PdfReaderException.
        /// </summary>
        public PdfSharp.Pdf.PdfDocument CloneDocument(Document document)
        {
            PdfSharp.Pdf.PdfDocument newDoc = PdfSharp.Pdf.IO.PdfReader.Open(document.ActualFile, document.Password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
            // Force the reading of all pages - This will assign the password and modify data to the new document
            int hack = newDoc.Pages.Count;
            return newDoc;
        }

        /// <summary>
        /// Same as CloneDocument but with a password supplied by the caller. UnprotectDocument
        /// relies on the exception thrown for a wrong password as its password check.
        /// </summary>
        public PdfSharp.Pdf.PdfDocument CloneDocumentWithOtherPassword(Document document, string otherPassword)
        {
            PdfSharp.Pdf.PdfDocument newDoc = PdfSharp.Pdf.IO.PdfReader.Open(document.ActualFile, otherPassword, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
            // Force the reading of all pages - This will assign the password and modify data to the new document
            int hack = newDoc.Pages.Count;
            return newDoc;
        }

        /// <summary>
        /// For example, C:\docs\report.v2.pdf with _copy becomes C:\docs\report.v2_copy.pdf. An
        /// empty suffix just swaps any extension for .pdf, so holiday.jpg becomes holiday.pdf.
        /// </summary>
        public string DocumentPathWithSuffix(string path, string suffix)
        {
            // ChangeExtension with null removes the old extension, so the suffix goes before
            // ".pdf" and never after it, even when the name has other dots.
            return Path.ChangeExtension(path,null) + suffix + ".pdf";
        }

        #endregion

        #region Language methods

        /// <summary>
        /// Applies the stored language at startup. When nothing is stored, the current language is
        /// left as it is.
        /// </summary>
        public void SetLanguageIfSaved()
        {
            if (DataStorage.IsLanguageStored())
            {
                Language.Change(DataStorage.GetLanguage());
            }
        }

        #endregion

        #region General settings methods

        /// <summary>
        /// Fills the dialog with the stored language, or with one derived from the thread culture,
        /// plus the stored update flag. Afterwards the chosen language is applied at once, and each
        /// setting is written to DataStorage only when it differs from the value the dialog started
        /// with.
        /// </summary>
        public void OpenGeneralSettings()
        {
            // The English value set here is replaced on both branches below.
            GeneralSettings generalSettings = new GeneralSettings
            {
                SelectedLanguage = AvailableLanguages.English
            };

            if (DataStorage.IsLanguageStored())
            {
                generalSettings.SelectedLanguage = DataStorage.GetLanguage();
            }
            else
            {
                generalSettings.SelectedLanguage = GetCurrentLanguage();
            }
            generalSettings.AutomaticUpdates = DataStorage.GetAutomaticUpdates();

            var generalSettingsDialog = DialogService.OpenGeneralSettingsDialog(generalSettings);
            // always change the language even if no previous language has been saved
            Language.Change(generalSettingsDialog.SelectedLanguage);

            // If nothing was stored and the user keeps the language derived from the culture,
            // nothing is written. The next start then derives it from the culture again.
            if(generalSettings.SelectedLanguage != generalSettingsDialog.SelectedLanguage)
            {
                DataStorage.SetLanguage(generalSettingsDialog.SelectedLanguage);
            }

            if (generalSettings.AutomaticUpdates != generalSettingsDialog.AutomaticUpdates)
            {
                DataStorage.SetAutomaticUpdates(generalSettingsDialog.AutomaticUpdates);
            }
        }

        /// <summary>
        /// Only exact culture names match: es-ES and de-DE pick Spanish and German. es-MX, de-AT or
        /// any other name falls back to English.
        /// </summary>
        private AvailableLanguages GetCurrentLanguage()
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            AvailableLanguages requiredLanguage = AvailableLanguages.English;

            switch (currentCulture.Name)
            {
                case "es-ES": //Spanish
                    requiredLanguage = AvailableLanguages.Español;
                    break;

                case "de-DE": //Deutsch
                    requiredLanguage = AvailableLanguages.Deutsch;
                    break;
            }

            return requiredLanguage;
        }

        #endregion


        #region Open documents / Navigation methods

        /// <summary>
        /// Opens one file and selects it when the open succeeded. A cancelled dialog returns null
        /// and nothing happens.
        /// </summary>
        public void OpenSingleDocument()
        {
            string filename = DialogService.OpenSingleDocumentExplorer();
            if (filename != null)
            {
                // new implementation where we upload the pdf, generate the image pages
                // and add the document to the list of documents (see the parameters)
                OpenDocumentAndNavigate(filename,"", true);
            }
        }


        /// <summary>
        /// Awaits page generation before navigating, so the document is complete when a placeholder
        /// action then works on it.
        /// </summary>
        public async Task OpenSingleDocumentAwait()
        {
            string filename = DialogService.OpenSingleDocumentExplorer();
            if (filename != null)
            {
                // new implementation where we upload the pdf, generate the image pages
                // and add the document to the list of documents (see the parameters)
                await OpenDocumentAwait(filename, "", true);
                // Selects the document by its path. When the open failed, nothing matches and the
                // previous selection stays.
                NavigateToDocument(filename);
            }
        }


        /// <summary>
        /// Opens each chosen file in turn. Files that fail show their own feedback or password
        /// prompt, files already open are skipped silently, and neither stops the rest. Afterwards
        /// the last entry of Documents is selected.
        /// </summary>
        public void OpenMultipleDocuments()
        {
            string[] filenames = DialogService.OpenMultipleDocumentsExplorer();
            if (filenames != null)
            {
                // Page images are generated here as well, not awaited, so every chosen file starts
                // filling its pages while the loop moves on.
                foreach (string filename in filenames)
                {
                    // new implementation where we only upload the pdf (without the image pages)
                    // and add the document to the list of documents (see the parameters)
                    OpenDocument(filename,"",true);
                }
                // Navigate to the last opened document
                NavigateToLastDocument();
            }
        }

        /// <summary>
        /// Opens a PDF in Modify mode and appends it to Documents. A blank name, or a path that is
        /// already open, returns at once without feedback. A missing file, a missing folder or
        /// InvalidOperationException gives a could-not-open message. A PdfReaderException with the
        /// text 'empty file' opens a dialog; any other one goes to OpenProtectedDocument, which
        /// calls back here with the typed password. The prompt therefore repeats until a password
        /// works or the user cancels.
        /// </summary>
        public void OpenDocument(string filename, string password = "", bool generatePages = true)
        {
            if (!string.IsNullOrWhiteSpace(filename) && 
                !IsDocumentAlreadyOpen(filename))
            {
                try
                {
                    // Modify mode is required because later actions edit document.File directly
                    // and save it, as flattening and in-place compression do.
                    PdfSharp.Pdf.PdfDocument file = PdfSharp.Pdf.IO.PdfReader.Open(filename, password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
                    // Name keeps the extension, as in report.pdf. The image folders and image
                    // files created later are named from it.
                    string name = Path.GetFileName(file.FullPath);

                    // Without the owner password the document cannot be edited: the Modify open
                    // above throws PdfReaderException, which goes to the password prompt below.

                    Document document = new Document
                    {
                        File = file,
                        Name = name,
                        Password = password,
                        Path = file.FullPath
                    };

                    // Generate the images and the page contents
                    // generates the images and fill the array
                    if (generatePages)
                    {
                        // The returned task is not awaited here, so the document is added and
                        // shown while its page images may still be filling in. OpenDocumentAwait
                        // waits for them instead.
                        PdfTools.ConvertPdfToImagesAndFillArrayAsync(document, null);
                    }

                    // The document is added only after the open succeeded, so a failed open leaves
                    // Documents and the placeholder unchanged.
                    Documents.Add(document);
                    UpdatePlaceholder();
                }
                catch (InvalidOperationException)
                {
                    GiveFeedback(FeedbackTypes.PdfCouldNotBeOpened, filename);
                }
                catch (FileNotFoundException)
                {
                    GiveFeedback(FeedbackTypes.PdfCouldNotBeOpened, filename);
                }
                catch (DirectoryNotFoundException)
                {
                    GiveFeedback(FeedbackTypes.PdfCouldNotBeOpened, filename);
                }
                catch (PdfSharp.Pdf.IO.PdfReaderException e)
                {
                    // The match is on the exact message text. An empty file gets the
                    // could-not-open text in a modal dialog instead of the password prompt.
                    if (e.Message.Equals("empty file"))
                    {
                        DialogService.OpenFeedbackDialog(string.Format(Language.Instance["FeedbackPdfCouldNotBeOpened"], filename), false);
                    }
                    else
                    {
                        OpenProtectedDocument(filename);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as OpenDocument, but page generation is awaited and the loading indicator is
        /// on. The finally block stops the indicator after success, after each handled failure and
        /// after the password retry returns.
        /// </summary>
        public async Task OpenDocumentAwait(string filename, string password = "", bool generatePages = true)
        {
            if (!string.IsNullOrWhiteSpace(filename) && 
                !IsDocumentAlreadyOpen(filename))
            {
                try
                {
                    LoadingInfo.Start();

                    PdfSharp.Pdf.PdfDocument file = PdfSharp.Pdf.IO.PdfReader.Open(filename, password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
                    string name = Path.GetFileName(file.FullPath);

                    Document document = new Document
                    {
                        File = file,
                        Name = name,
                        Password = password,
                        Path = file.FullPath
                    };

                    // Generate the images and the page contents
                    // generates the images and fill the array
                    if (generatePages)
                    {
                        await PdfTools.ConvertPdfToImagesAndFillArrayAsync(document, null);
                    }

                    Documents.Add(document);
                    UpdatePlaceholder();
                }
                catch (InvalidOperationException)
                {
                    GiveFeedback(FeedbackTypes.PdfCouldNotBeOpened, filename);
                }
                catch (FileNotFoundException)
                {
                    GiveFeedback(FeedbackTypes.PdfCouldNotBeOpened, filename);
                }
                catch (DirectoryNotFoundException)
                {
                    GiveFeedback(FeedbackTypes.PdfCouldNotBeOpened, filename);
                }
                catch (PdfSharp.Pdf.IO.PdfReaderException e)
                {
                    if (e.Message.Equals("empty file"))
                    {
                        DialogService.OpenFeedbackDialog(string.Format(Language.Instance["FeedbackPdfCouldNotBeOpened"], filename), false);
                    }
                    else
                    {
                        // Awaited so that the retry with the typed password finishes before this
                        // call's finally block stops the indicator.
                        await OpenProtectedDocumentAwaitAsync(filename);
                    }
                }
                finally
                {
                    LoadingInfo.Stop();
                }
            }
        }

        /// <summary>
        /// Asks for the password and shows only the file name. A null answer means the prompt was
        /// cancelled, which ends the retry cycle with OpenDocument.
        /// </summary>
        public void OpenProtectedDocument(string filename)
        {
            string name = Path.GetFileName(filename);
            string password = DialogService.OpenSimpleInputDialogForPassword(string.Format(Language.Instance["OpenProtectedDocumentMessage"], name));
            if (password != null)
            {
                OpenDocument(filename, password);
            }
        }

        public async Task OpenProtectedDocumentAwaitAsync(string filename)
        {
            string name = Path.GetFileName(filename);
            string password = DialogService.OpenSimpleInputDialogForPassword(string.Format(Language.Instance["OpenProtectedDocumentMessage"], name));
            if (password != null)
            {
                await OpenDocumentAwait(filename,password);
            }
        }

        /// <summary>
        /// Navigation runs even if opening failed, and then NavigateToDocument finds no match. For
        /// a file that was already open, the existing entry is selected.
        /// </summary>
        public void OpenDocumentAndNavigate(string filename, string password = "", bool generatePages = true)
        {
            OpenDocument(filename, password, generatePages);
            NavigateToDocument(filename);
        }

        /// <summary>
        /// Both sides are full paths compared with ==, which is ordinal and case-sensitive, and a
        /// relative name is first resolved against the current directory. So C:\a.pdf and c:\A.pdf
        /// count as different documents here.
        /// </summary>
        public bool IsDocumentAlreadyOpen(string filename)
        {
            string fullPath = Path.GetFullPath(filename);

            if (Documents.Count > 0)
            {
                for (int i = 0; i < Documents.Count; i++)
                {
                    if (Documents[i].Path == fullPath)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same match as IsDocumentAlreadyOpen. It returns the first matching Document, or
        /// null when none matches.
        /// </summary>
        public Document GetDocumentByFilename(string filename)
        {
            string fullPath = Path.GetFullPath(filename);

            if (Documents.Count > 0)
            {
                for (int i = 0; i < Documents.Count; i++)
                {
                    if (Documents[i].Path == fullPath)
                    {
                        return Documents[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Selects the last item of Documents. After OpenMultipleDocuments this can be an earlier
        /// document if the last chosen file failed or was already open. Returns false and keeps the
        /// selection when the list is empty.
        /// </summary>
        public bool NavigateToLastDocument()
        {
            if (Documents.Count > 0)
            {
                SelectedDocument = Documents[Documents.Count - 1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the first document whose stored path equals the full path of filename and
        /// returns true. Otherwise it returns false and changes nothing.
        /// </summary>
        public bool NavigateToDocument(string filename)
        {
            string fullPath = Path.GetFullPath(filename);

            if (Documents.Count > 0)
            {
                for (int i = 0; i < Documents.Count; i++)
                {
                    if (Documents[i].Path == fullPath)
                    {
                        SelectedDocument = Documents[i];
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The file is released through PdfTools before removal, so the same path can be written
        /// again, as the unprotect and compress paths do right after closing. A null document skips
        /// the unlock; Remove then returns false and only the placeholder is refreshed.
        /// </summary>
        public bool CloseDocument(Document document)
        {
            // IMPORTANT step: Unlock all opened streams for the file in the program and in the OS
            if(document != null)
            {
                PdfTools.UnlockFile(document);
            }
            bool removed = Documents.Remove(document);
            UpdatePlaceholder();
            return removed;
        }


        #endregion

        #region Document actions (methods)

        /// <summary>
        /// Builds a new PDF with one page per chosen image, in the order the dialog returns them.
        /// Each page is sized to its image and the image is drawn at the top-left corner.
        /// </summary>
        public void CreateDocumentFromImages()
        {
            string[] filenames = DialogService.OpenImagesExplorer();
            if (filenames != null && filenames.Length > 0)
            {
                // The suggested name comes from the first image, so holiday.jpg suggests
                // holiday.pdf. An empty or cancelled save path stops before anything is built.
                string pdfFullpath = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(filenames[0], ""));
                if (!string.IsNullOrWhiteSpace(pdfFullpath))
                {
                    PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
                    foreach (string image in filenames)
                    {
                        // PointWidth and PointHeight give the image size in points. A 300 dpi scan
                        // 2480 pixels wide becomes a page about 595 points wide.
                        PdfSharp.Drawing.XImage img = PdfSharp.Drawing.XImage.FromFile(image);
                        PdfSharp.Pdf.PdfPage page = new PdfSharp.Pdf.PdfPage
                        {
                            Width = img.PointWidth,
                            Height = img.PointHeight
                        };
                        doc.AddPage(page);
                        using (PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
                        {
                            // Drawn at its natural size from the origin, so the image fills its
                            // page exactly.
                            gfx.DrawImage(img, 0, 0);
                        }
                        // Each image is disposed right after drawing, so only one image is held at
                        // a time.
                        img.Dispose();
                    }
                    // The new file is saved first and then opened from disk and selected, like any
                    // other document.
                    doc.Save(pdfFullpath);
                    OpenDocumentAndNavigate(pdfFullpath);
                    GiveFeedback(FeedbackTypes.PdfSaved, pdfFullpath);
                }
            }
        }

        /// <summary>
        /// Saves the open document under a new name through SaveDocument. The copy is not opened,
        /// but its feedback message carries the command that opens it.
        /// </summary>
        public void CreateDocumentCopy(Document document)
        {
            // For report.pdf the suggested name is report_copy.pdf in the same folder.
            string newDocument = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(document.Path, "_copy"));
            if (!string.IsNullOrWhiteSpace(newDocument))
            {
                // if the document is valid, save the file
                SaveDocument(document, newDocument);

                GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
            }
        }

        /// <summary>
        /// Writes edited values into the PDF form fields, visiting only pages and fields whose
        /// change flags are set and clearing those flags on the way. It then saves in place.
        /// Nothing happens when the document-level flag is clear.
        /// </summary>
        public void SaveFieldChanges(Document document)
        {
            if (document.AnyFieldValueInAnyPageChanged)
            {             
                // Update the value of the fields
                for (int j = 0; j < document.ImagePages.Count; j++)
                {
                    ImagePage page = document.ImagePages[j];
                    if (page.AnyFieldValueChanged)
                    {
                        for (int i = 0; i < page.PdfFields.Count; i++)
                        {
                            PdfField field = page.PdfFields[i];

                            if (field.FieldValueChanged)
                            {
                                switch (field.FieldType)
                                {
                                    case PdfFieldType.Text:
                                        // The type test skips fields whose PDFsharp object is not
                                        // of the expected kind. The change flag below is cleared
                                        // for those fields too.
                                        if (field.Field is PdfSharp.Pdf.AcroForms.PdfTextField textField)
                                        {                                         
                                            try
                                            {
                                                textField.Text = field.ValueText;
                                            }
                                            catch (NullReferenceException) { } // sometimes it returns a null value but it works anyway
                                        }
                                        break;

                                    case PdfFieldType.CheckBox:
                                        if (field.Field is PdfSharp.Pdf.AcroForms.PdfCheckBoxField checkboxField)
                                        {
                                            checkboxField.Checked = field.ValueBool;
                                        }
                                        break;
                                }

                                field.FieldValueChanged = false;
                            }
                        }
                        page.AnyFieldValueChanged = false;
                    }
                }

                // The document flag is cleared before the save starts, so CanSaveFieldChanges and
                // CanRevertFieldChanges turn false even if saving throws.
                document.AnyFieldValueInAnyPageChanged = false;
                SaveDocument(document, document.Path);
            }
        }

        /// <summary>
        /// Undoes edits by copying the values still held in the PDF fields back into the edit
        /// models. It uses the same three levels of flags as SaveFieldChanges and writes nothing to
        /// disk.
        /// </summary>
        public void RevertFieldChanges(Document document)
        {
            if (document.AnyFieldValueInAnyPageChanged)
            {            
                // Update the value of the fields
                for (int j = 0; j < document.ImagePages.Count; j++)
                {
                    ImagePage page = document.ImagePages[j];
                    if (page.AnyFieldValueChanged)
                    {
                        for (int i = 0; i < page.PdfFields.Count; i++)
                        {
                            PdfField field = page.PdfFields[i];

                            if (field.FieldValueChanged)
                            {
                                switch (field.FieldType)
                                {
                                    case PdfFieldType.Text:
                                        if (field.Field is PdfSharp.Pdf.AcroForms.PdfTextField textField)
                                        {
                                            field.ValueText = textField.Text;
                                            // A text field that reads exactly 0 is shown as empty.
                                            if(field.ValueText == "0")
                                            {
                                                field.ValueText = "";
                                            }
                                            
                                        }
                                        break;

                                    case PdfFieldType.CheckBox:
                                        if (field.Field is PdfSharp.Pdf.AcroForms.PdfCheckBoxField checkboxField)
                                        {
                                            field.ValueBool = checkboxField.Checked;
                                        }
                                        break;
                                }

                                field.FieldValueChanged = false;
                            }
                        }
                        page.AnyFieldValueChanged = false;
                    }
                }

                document.AnyFieldValueInAnyPageChanged = false;
            }
        }

        /// <summary>
        /// Flattening is refused while field edits are pending; the user must save or revert them
        /// first. After confirmation the form is flattened and saved in place. The document is then
        /// closed and reopened, so its pages are generated again from the flattened file.
        /// </summary>
        public void FlattenDocument(Document document)
        {
            if (document.AnyFieldValueInAnyPageChanged)
            {
                DialogService.OpenFeedbackDialog(
                    string.Format(
                        Language.Instance["DocumentFieldChangesSaveOrRevertBeforeFlatten"], document.Name), false);
            }
            else
            {
                if (DialogService.OpenFeedbackDialog(string.Format(
                    Language.Instance["DocumentFieldChangesFlattenMessage"], document.Name), true))
                {
                    document.File.Flatten();
                    SaveDocument(document, document.Path);
                    CloseDocument(document);
                    OpenDocumentAndNavigate(document.Path, document.Password);
                    GiveFeedback(FeedbackTypes.PdfSaved, document.Path);
                }
            }
        }

        /// <summary>
        /// Saving and reverting are allowed exactly when the document-level change flag is set.
        /// </summary>
        public bool CanSaveFieldChanges(Document document)
        {
            return document.AnyFieldValueInAnyPageChanged;
        }

        public bool CanRevertFieldChanges(Document document)
        {
            return document.AnyFieldValueInAnyPageChanged;
        }

        /// <summary>
        /// Allowed whenever the document has form fields, whatever their change state.
        /// FlattenDocument itself checks for pending edits.
        /// </summary>
        public bool CanFlattenDocument(Document document)
        {
            return document.HasPdfFields;
        }


        /// <summary>
        /// Returns false only when the exit dialog is cancelled (Cancel). "No" exits without saving;
        /// "Yes" saves every document that has changes first.
        /// </summary>
        public bool CheckChangesInDocumentsWhenExiting()
        {
            // Stops at the first document with pending edits. The dialog is shown only when such a
            // document exists.
            bool anyChange = false;
            for (int i = 0; i < Documents.Count; i++)
            {
                if (Documents[i].AnyFieldValueInAnyPageChanged)
                {
                    anyChange = true;
                    break;
                }
            }

            if (anyChange)
            {
                TripleInput result = DialogService.OpenPendingChangesExitDialog(Language.Instance["DocumentFieldChangesUnsavedChangesWhenExiting"]);
                if (result == TripleInput.Cancel)
                {
                    return false;
                }
                else if (result == TripleInput.Yes)
                {
                    // On Yes, every document with pending edits is saved in place through
                    // SaveFieldChanges. No skips this block and returns true without saving.
                    for (int i = 0; i < Documents.Count; i++)
                    {
                        Document document = Documents[i];
                        if (document.AnyFieldValueInAnyPageChanged)
                        {
                            SaveFieldChanges(document);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Saves document.File to path and leaves the Document ready for another save. The file is
        /// unlocked first so that a write to its own path can succeed. The stored password is
        /// reapplied as owner password, so a protected file stays protected.
        /// </summary>
        public void SaveDocument(Document document, string path)
        {
            // Stamps the Creator entry of the document info on every save.
            document.File.Info.Creator = "anyPDF";

            // IMPORTANT step: Unlock all opened streams for the file in the program and in the OS
            PdfTools.UnlockFile(document);

            ApplyProtectionIfAny(document.File, document.Password);
            document.File.Save(path);

            // PDFsharp saves a document only once, so the document is read again from its file and
            // its pages and fields are pointed at the new copy, which the next save uses.
            document.File = PdfSharp.Pdf.IO.PdfReader.Open(document.Path, document.Password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
            // The reread comes from document.Path, not from path. After a copy is saved elsewhere,
            // the open document therefore keeps pointing at its own file. Each page model is
            // rebound by its Index.
            foreach (ImagePage imagePage in document.ImagePages)
            {
                imagePage.PdfPage = document.File.Pages[imagePage.Index];
                foreach (PdfField field in imagePage.PdfFields)
                {
                    // A field in a group is found by its full name, its parents' names first.
                    string name = field.Field.Name;
                    for (PdfSharp.Pdf.PdfDictionary parent = field.Field.Elements.GetDictionary("/Parent"); parent != null; parent = parent.Elements.GetDictionary("/Parent"))
                    {
                        // For a field city under a parent address, the loop builds address.city
                        // and then looks that name up in the reopened form.
                        name = parent.Elements.GetString("/T") + "." + name;
                    }
                    field.Field = document.File.AcroForm.Fields[name];
                }
            }

            // IMPORTANT step: Lock all opened streams for the file in the program and in the OS to avoid program crashes
            PdfTools.LockFile(document);
        }

        #region EDIT-INFO

        /// <summary>
        /// Edits title, author, subject and keywords. Saving on the same file changes the open
        /// document and saves it in place. Saving on a new file changes a clone, so the open
        /// document keeps its old info. Any other saving option does nothing.
        /// </summary>
        public void EditDocumentInfo(Document document)
        {
            DocumentInfo info = DialogService.OpenDocumentInfoDialog(document);
            if (info != null)
            {
                SavingOptions savingOptions = DialogService.OpenSavingOptionsDialog(document, showCancelButton: true);
                if (savingOptions == SavingOptions.SaveOnSame)
                {
                    ApplyNewDocumentInfo(document.File, info);
                    SaveDocument(document, document.Path);
                    GiveFeedback(FeedbackTypes.PdfSaved, document.Path);
                }
                else if (savingOptions == SavingOptions.SaveOnNew)
                {
                    // For report.pdf the suggested name is report_INFO.pdf.
                    string newDocument = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(document.Path, "_INFO"));
                    if (!string.IsNullOrWhiteSpace(newDocument))
                    {
                        PdfSharp.Pdf.PdfDocument clonedDocument = CloneDocument(document);
                        ApplyNewDocumentInfo(clonedDocument, info);
                        clonedDocument.Save(newDocument);
                        GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
                    }
                }
            }
        }

        private void ApplyNewDocumentInfo(PdfSharp.Pdf.PdfDocument doc, DocumentInfo info)
        {
            doc.Info.Title = info.Title;
            doc.Info.Author = info.Author;
            doc.Info.Subject = info.Subject;
            doc.Info.Keywords = info.Keywords;
        }

        #endregion

        #region EDITOR

        /// <summary>
        /// Replaces the shown view model with a new editor that works on the shared Documents
        /// collection and the chosen document. Control comes back here through EditorCanBeClosed.
        /// </summary>
        public void OpenEditor(Document document)
        {
            if (CanOpenEditor(document))
            {
                EditorViewModel editor = new EditorViewModel(Documents, document);
                editor.EditorCanBeClosed += OnEditorCanBeClosed;
                CurrentViewModel = editor;
            }
        }

        /// <summary>
        /// Besides answering, it shows a dialog whenever the document or its ActualFile is null, so
        /// every false result is also reported to the user.
        /// </summary>
        public bool CanOpenEditor(Document document)
        {
            bool input = document != null && document.ActualFile != null;
            if (!input)
            {
                DialogService.OpenFeedbackDialog(Language.Instance["DialogDocumentNotReadyForEditor"], false);
            }
            return input;
        }

        /// <summary>
        /// The editor reports what it produced. An existing file that is already open is closed and
        /// reopened so its pages show the edit. An existing file that is not open only gets a
        /// created message. A directory gets an images-saved message. A blank value just returns to
        /// this view.
        /// </summary>
        void OnEditorCanBeClosed(string filename)
        {
            if (!string.IsNullOrWhiteSpace(filename))
            {
                if (File.Exists(filename)) // create or update a document
                {
                    if (IsDocumentAlreadyOpen(filename))
                    {
                        Document document = GetDocumentByFilename(filename);
                        CloseDocument(document);
                        // Path and Password are read from the Document object after CloseDocument
                        // removed it from the list; the object itself is still usable.
                        OpenDocumentAndNavigate(document.Path, document.Password);
                        GiveFeedback(FeedbackTypes.PdfSaved, filename);
                    }
                    else
                    {
                        GiveFeedback(FeedbackTypes.PdfCreated, filename);
                    }
                }
                else if (Directory.Exists(filename)) // create images
                {
                    GiveFeedback(FeedbackTypes.PdfImagesSaved, filename);
                }
            }

            // Runs in every case, a blank filename included, so the editor is always left.
            CurrentViewModel = this;
        }

        #endregion


        /// <summary>
        /// Needs a non-blank owner password from the dialog. Saving in place protects the open
        /// document and reloads it. Saving to a new file writes a protected clone, and the open
        /// document stays unprotected.
        /// </summary>
        public void ProtectDocument(Document document)
        {
            DocumentProtection protection = DialogService.OpenDocumentProtectionDialog(document);
            if (protection != null && !string.IsNullOrWhiteSpace(protection.OwnerPassword))
            {
                SavingOptions savingOptions = DialogService.OpenSavingOptionsDialog(document, showCancelButton: true);
                if (savingOptions == SavingOptions.SaveOnSame)
                {
                    // Set before SaveDocument, because SaveDocument reapplies this password and
                    // reopens the saved file with it, and the reopen needs the new password.
                    document.Password = protection.OwnerPassword;
                    ApplyProtectionToDocument(document.File, protection);
                    SaveDocument(document, document.Path);
                    GiveFeedback(FeedbackTypes.PdfProtected, document.Path);
                }
                else if (savingOptions == SavingOptions.SaveOnNew)
                {
                    // For report.pdf the suggested name is report_protected.pdf.
                    string newDocument = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(document.Path, "_protected"));
                    if (!string.IsNullOrWhiteSpace(newDocument))
                    {
                        PdfSharp.Pdf.PdfDocument clonedDocument = CloneDocument(document);
                        ApplyProtectionToDocument(clonedDocument, protection);
                        clonedDocument.Save(newDocument);
                        GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
                    }
                }
            }
        }

        /// <summary>
        /// In simple mode the owner password doubles as user password and every permission set here
        /// is granted. In advanced mode each permission comes from the dialog.
        /// </summary>
        private void ApplyProtectionToDocument(PdfSharp.Pdf.PdfDocument doc, DocumentProtection protectionData)
        {
            doc.SecuritySettings.OwnerPassword = protectionData.OwnerPassword;
            // PDFsharp 6 has no permission for accessibility extraction, so that choice is not
            // written.
            if (protectionData.AdvancedConfig)
            {
                // A blank user password falls back to the owner password, so an advanced setup
                // with the user password left empty stores the owner password in both, and opening
                // the file always asks for a password.
                doc.SecuritySettings.UserPassword = string.IsNullOrWhiteSpace(protectionData.UserPassword) ?
                    protectionData.OwnerPassword : protectionData.UserPassword;
                doc.SecuritySettings.PermitAnnotations = protectionData.PermitAnnotations;
                doc.SecuritySettings.PermitAssembleDocument = protectionData.PermitAssembleDocument;
                doc.SecuritySettings.PermitExtractContent = protectionData.PermitExtractContent;
                doc.SecuritySettings.PermitFormsFill = protectionData.PermitFormsFill;
                doc.SecuritySettings.PermitFullQualityPrint = protectionData.PermitFullQualityPrint;
                doc.SecuritySettings.PermitModifyDocument = protectionData.PermitModifyDocument;
                doc.SecuritySettings.PermitPrint = protectionData.PermitPrint;
            }
            else
            {
                doc.SecuritySettings.UserPassword = protectionData.OwnerPassword;
                doc.SecuritySettings.PermitAnnotations = true;
                doc.SecuritySettings.PermitAssembleDocument = true;
                doc.SecuritySettings.PermitExtractContent = true;
                doc.SecuritySettings.PermitFormsFill = true;
                doc.SecuritySettings.PermitFullQualityPrint = true;
                doc.SecuritySettings.PermitModifyDocument = true;
                doc.SecuritySettings.PermitPrint = true;
            }
        }

        #region UNPROTECT

        /// <summary>
        /// The password is accepted only if the clone opens with it in Modify mode. Saving in place
        /// closes the document to release its file, writes the clone over it and reopens it with an
        /// empty password. Saving elsewhere leaves the open document as it was.
        /// </summary>
        public void UnprotectDocument(Document document)
        {
            string ownerPassword = DialogService.OpenSimpleInputDialogForPassword(Language.Instance["DocumentProtectionUnprotectPasswordRequest"]);
            if (ownerPassword != null)
            {
                try
                {
                    PdfSharp.Pdf.PdfDocument newDoc = CloneDocumentWithOtherPassword(document, ownerPassword);
                    // The file is opened in Modify mode with the password given here, which only the
                    // owner password allows; any other password throws PdfReaderException below.
                    SavingOptions savingOptions = DialogService.OpenSavingOptionsDialog(document, showCancelButton: true);
                    if (savingOptions == SavingOptions.SaveOnSame)
                    {
                        // Closing comes before the overwrite so that the file can be replaced.
                        // document.Path is still read from the removed object.
                        CloseDocument(document);
                        newDoc.Save(document.Path);
                        OpenDocumentAndNavigate(document.Path, "");
                        GiveFeedback(FeedbackTypes.PdfUnprotected, document.Path);
                    }
                    else if (savingOptions == SavingOptions.SaveOnNew)
                    {
                        // For report.pdf the suggested name is report_unprotected.pdf.
                        string newDocument = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(document.Path, "_unprotected"));
                        if (!string.IsNullOrWhiteSpace(newDocument))
                        {
                            newDoc.Save(newDocument);
                            GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
                        }
                    }
                }
                catch (PdfSharp.Pdf.IO.PdfReaderException)
                {
                    DialogService.OpenFeedbackDialog(Language.Instance["DocumentProtectionUnprotectPasswordNotValid"], false);
                }
            }
        }

        #endregion

        /// <summary>
        /// Protect and unprotect exclude each other. A document opened with any non-empty password,
        /// whitespace included, counts as protected.
        /// </summary>
        public bool CanProtectDocument(Document document)
        {
            return string.IsNullOrEmpty(document.Password);
        }

        public bool CanUnprotectDocument(Document document)
        {
            return !string.IsNullOrEmpty(document.Password);
        }

        /// <summary>
        /// Keeps an existing password on save. A null, empty or whitespace password leaves the
        /// security settings untouched.
        /// </summary>
        private void ApplyProtectionIfAny(PdfSharp.Pdf.PdfDocument doc, string password)
        {
            if (!string.IsNullOrWhiteSpace(password))
            {
                doc.SecuritySettings.OwnerPassword = password;
            }
        }

        /// <summary>
        /// Starts the async compression without waiting for it. This call returns once the first
        /// await inside has yielded.
        /// </summary>
        public void CompressDocument(Document document)
        {
            CompressDocumentAsync(document);
        }

        /// <summary>
        /// Goes on only for documents with at least one single-filter DCTDecode image. It measures
        /// the saved size at every quality step with the loading indicator on, lets the user pick a
        /// quality from those sizes, clamps it to 100, and saves either in place or to a new file.
        /// A value of zero or less ends without changes.
        /// </summary>
        public async void CompressDocumentAsync(Document document)
        {
            if (DocumentHasImagesThatCanBeCompressed(document))
            {
                long[] sizes;
                try
                {
                    LoadingInfo.Start();
                    // I need to calculate each size after the compression, because after that I can't go back to the beginning
                    sizes = await CalculateCompressionSizesAsync(document);
                }
                finally
                {
                    LoadingInfo.Stop();
                }

                int compressionValue = DialogService.OpenDocumentCompressionDialog(document, sizes);

                if (compressionValue > 0)
                {
                    // So 120 is saved as 100, and at 100 no image is recompressed.
                    if (compressionValue > 100)
                    {
                        compressionValue = 100;
                    }

                    SavingOptions savingOptions = DialogService.OpenSavingOptionsDialog(document, showCancelButton: true);
                    if (savingOptions == SavingOptions.SaveOnSame)
                    {
                        CompressDocumentToDesiredQuality(document.File, compressionValue);
                        // IMPORTANT step: if the file is opened in the program, unlock it to avoid errors
                        // but... we will close the file too so stream(s) accessing to the file will be closed, no need for unlocking
                        CloseDocument(document);

                        // The stored password is reapplied before saving, and the reopen uses it
                        // too, so a protected document stays protected.
                        ApplyProtectionIfAny(document.File, document.Password);
                        document.File.Save(document.Path);

                        OpenDocumentAndNavigate(document.Path, document.Password);
                        GiveFeedback(FeedbackTypes.PdfSaved, document.Path);
                    }
                    else if (savingOptions == SavingOptions.SaveOnNew)
                    {
                        // At quality 40, report.pdf suggests report_compressed40.pdf.
                        string newDocument = DialogService.SaveDocumentExplorer(
                            DocumentPathWithSuffix(document.Path, "_compressed" + compressionValue.ToString()));
                        if (!string.IsNullOrWhiteSpace(newDocument))
                        {
                            // clone the PDF and apply the compression
                            PdfSharp.Pdf.PdfDocument clonedDocument = CloneDocument(document);
                            // Only the clone is compressed, so on this path the open document and
                            // its file stay unchanged.
                            CompressDocumentToDesiredQuality(clonedDocument, compressionValue);

                            clonedDocument.Save(newDocument);
                            GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
                        }
                    }
                }
            }
            else
            {
                DialogService.OpenFeedbackDialog(string.Format(Language.Instance["DocumentCompressionNoImagesToBeCompressed"], document.Name), false);
            }
        }

        /// <summary>
        /// Returns eleven sizes in bytes. Index 0 is the document saved as it is; index i is the
        /// size after recompressing at quality i times 10. So index 3 holds quality 30, and index
        /// 10 holds quality 100, where only the writer options change.
        /// </summary>
        public long[] CalculateCompressionSizes(Document document)
        {
            long[] sizes = new long[11];

            using (MemoryStream ms = new MemoryStream())
            {
                // Measured on a clone: PDFsharp saves a document once, and document.File must stay savable.
                CloneDocument(document).Save(ms);
                sizes[0] = ms.Length;
            }

            // Each step starts from a fresh clone, so sizes are not compounded: quality 20 is
            // measured on the original images, not on the ones already recompressed at 10.
            for (int i = 1; i < 11; i++)
            {
                int compressionValue = i * 10;
                PdfSharp.Pdf.PdfDocument compressedDocument = GenerateCompressedDocument(document, compressionValue);

                using (MemoryStream ms = new MemoryStream())
                {
                    compressedDocument.Save(ms);
                    sizes[i] = ms.Length;
                }
            }

            return sizes;
        }

        /// <summary>
        /// Builds the same table as CalculateCompressionSizes, but the ten compressed sizes are
        /// measured in parallel. Each task gets its own clone, made before the task starts, and
        /// writes a different slot, so the tasks share only the array.
        /// </summary>
        public async Task<long[]> CalculateCompressionSizesAsync(Document document)
        {
            long[] sizes = new long[11];

            using (MemoryStream ms = new MemoryStream())
            {
                // Measured on a clone: PDFsharp saves a document once, and document.File must stay savable.
                CloneDocument(document).Save(ms);
                sizes[0] = ms.Length;
            }

            var tasks = new List<Task>();
            foreach (var quality in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10})
            {
                var doc = CloneDocument(document);
                // quality is the foreach variable, which C# captures afresh on each iteration, so
                // each task sees its own value and slot.
                tasks.Add(Task.Run(() => CalculateSize(doc, quality * 10, sizes, quality)));
            }

            await Task.WhenAll(tasks);

            return sizes;
        }
        /// <summary>
        /// Compresses the given clone, saves it to memory and stores the byte count at the given
        /// slot.
        /// </summary>
        private void CalculateSize(PdfSharp.Pdf.PdfDocument doc, int quality, long[] sizesArray, int sizesArrayPosition)
        {
            CompressDocumentToDesiredQuality(doc, quality);
            using (MemoryStream ms = new MemoryStream())
            {
                doc.Save(ms);
                sizesArray[sizesArrayPosition] = ms.Length;
            }
        }
        /// <summary>
        /// Sets the PDFsharp writer options for the smallest output, then recompresses JPEG images
        /// page by page. At quality 100 or more the images are left as they are and only the
        /// options apply.
        /// </summary>
        private void CompressDocumentToDesiredQuality(PdfSharp.Pdf.PdfDocument doc, int quality)
        {
            // Set the flags for a better compression capacity
            doc.Info.Creator = "anyPDF";
            PdfSharp.Pdf.PdfDocumentOptions options = doc.Options;
            options.FlateEncodeMode = PdfSharp.Pdf.PdfFlateEncodeMode.BestCompression;
            options.UseFlateDecoderForJpegImages = PdfSharp.Pdf.PdfUseFlateDecoderForJpegImages.Automatic;
            options.CompressContentStreams = true;
            options.NoCompression = false;

            // Modify the PDF images with the image modification method

            for (int i = 0; i < doc.Pages.Count; i++)
            {
                // This test does not change between pages; at 100 the loop visits every page
                // without touching any.
                if(quality < 100)
                {
                    PdfSharp.Pdf.PdfPage page = doc.Pages[i];
                    CompressImagesInPage(page, quality);
                }
            }
        }

        /// <summary>
        /// Recompresses only image XObjects that are reached through an indirect reference and
        /// carry a single /DCTDecode filter. Filter arrays, other filters and images with no filter
        /// are left as they are, and form XObjects are not searched.
        /// </summary>
        private void CompressImagesInPage(PdfSharp.Pdf.PdfPage page, int jpegQuality)
        {
            PdfSharp.Pdf.PdfDictionary pdfResources = page.Elements.GetDictionary("/Resources");
            if (pdfResources != null)
            {
                PdfSharp.Pdf.PdfDictionary xObjects = pdfResources.Elements.GetDictionary("/XObject");
                if (xObjects != null)
                {
                    foreach (PdfSharp.Pdf.PdfItem item in xObjects.Elements.Values)
                    {
                        PdfSharp.Pdf.Advanced.PdfReference reference = item as PdfSharp.Pdf.Advanced.PdfReference;

                        if (reference != null)
                        {
                            PdfSharp.Pdf.PdfDictionary pdfImage = reference.Value as PdfSharp.Pdf.PdfDictionary;

                            if (pdfImage != null && pdfImage.Elements.GetString("/Subtype") == "/Image")
                            {
                                // The stored stream bytes are used as they are; for a DCTDecode
                                // image these are the JPEG data.
                                byte[] imageBytes = pdfImage.Stream.Value;
                                PdfSharp.Pdf.PdfItem filterItem = pdfImage.Elements.GetValue("/Filter");

                                if (filterItem != null)
                                {
                                    // Comparing exact runtime types keeps filter arrays out, so
                                    // only a single filter given as a name or literal reaches the
                                    // DCTDecode test.
                                    if (filterItem.GetType() == typeof(PdfSharp.Pdf.PdfName) ||
                                        filterItem.GetType() == typeof(PdfSharp.Pdf.PdfLiteral))
                                    {
                                        if (pdfImage.Elements.GetName("/Filter") == "/DCTDecode")
                                        {
                                            // Compress the image bytes
                                            pdfImage.Stream.Value = CompressImage(imageBytes, jpegQuality);
                                        }
                                        // else Ignore the image because it's lossless and might be important
                                    }
                                    // else Ignore the image because it's already compressed
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the JPEG bytes with GDI+, encodes them again as JPEG at the given quality, and
        /// keeps the smaller result. If 200 KB re-encode to 240 KB, the original 200 KB are
        /// returned; on equal length the new bytes are kept.
        /// </summary>
        private byte[] CompressImage(byte[] input, int jpegQuality)
        {
            using (var stream = new MemoryStream(input))
            using (Image img = Image.FromStream(stream))
            {
                // First throws if no codec entry has the JPEG format GUID.
                var jpgEncoder = ImageCodecInfo.GetImageDecoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);

                var myEncoder = System.Drawing.Imaging.Encoder.Quality;
                var myEncoderParameters = new EncoderParameters(1);
                myEncoderParameters.Param[0] = new EncoderParameter(myEncoder, jpegQuality);

                using (var newstream = new MemoryStream())
                {
                    img.Save(newstream, jpgEncoder, myEncoderParameters);
                    var compressedImage = newstream.ToArray();
                    if (compressedImage.Length > input.Length)
                    {
                        return input;
                    }
                    else
                    {
                        return compressedImage;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same search as CompressImagesInPage and returns true at the first image it
        /// would recompress. This decides whether compression is offered at all.
        /// </summary>
        private bool DocumentHasImagesThatCanBeCompressed(Document document)
        {
            foreach (PdfSharp.Pdf.PdfPage page in document.File.Pages)
            {
                PdfSharp.Pdf.PdfDictionary pdfResources = page.Elements.GetDictionary("/Resources");
                if (pdfResources != null)
                {
                    PdfSharp.Pdf.PdfDictionary xObjects = pdfResources.Elements.GetDictionary("/XObject");
                    if (xObjects != null)
                    {
                        foreach (PdfSharp.Pdf.PdfItem item in xObjects.Elements.Values)
                        {
                            PdfSharp.Pdf.Advanced.PdfReference reference = item as PdfSharp.Pdf.Advanced.PdfReference;
                            if (reference != null)
                            {
                                PdfSharp.Pdf.PdfDictionary pdfImage = reference.Value as PdfSharp.Pdf.PdfDictionary;
                                if (pdfImage != null && pdfImage.Elements.GetString("/Subtype") == "/Image")
                                {
                                    PdfSharp.Pdf.PdfItem filterItem = pdfImage.Elements.GetValue("/Filter");

                                    if (filterItem != null)
                                    {
                                        if (filterItem.GetType() == typeof(PdfSharp.Pdf.PdfName) ||
                                            filterItem.GetType() == typeof(PdfSharp.Pdf.PdfLiteral))
                                        {
                                            if (pdfImage.Elements.GetName("/Filter") == "/DCTDecode")
                                            {
                                                return true;
                                            }                                       
                                        }                                       
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Recompresses the images of document.File itself and then adds each page to a new
        /// PdfDocument. The dialog gets an eleven-slot table of zeros, and the result is saved
        /// beside the original without asking for a name.
        /// </summary>
        public void CompressDocumentWorking(Document document)
        {
            int compressionValue = DialogService.OpenDocumentCompressionDialog(document, new long[11]);

            if (compressionValue > 0)
            {
                if (compressionValue > 100)
                {
                    compressionValue = 100;
                }

                PdfSharp.Pdf.PdfDocument compressedDocument = new PdfSharp.Pdf.PdfDocument();

                // Set the flags for a better compression capacity
                compressedDocument.Info.Creator = "anyPDF";
                PdfSharp.Pdf.PdfDocumentOptions options = compressedDocument.Options;
                options.FlateEncodeMode = PdfSharp.Pdf.PdfFlateEncodeMode.BestCompression;
                options.UseFlateDecoderForJpegImages = PdfSharp.Pdf.PdfUseFlateDecoderForJpegImages.Automatic;
                options.CompressContentStreams = true;
                options.NoCompression = false;

                for (int i = 0; i < document.File.Pages.Count; i++)
                {
                    PdfSharp.Pdf.PdfPage page = document.File.Pages[i];
                    if (compressionValue < 100)
                    {
                        CompressImagesInPage(page, compressionValue);
                    }
                    compressedDocument.AddPage(page);
                }

                // The name is derived directly, so report.pdf at 40 becomes
                // report_compressed40.pdf in the same folder.
                string newDocument = Path.ChangeExtension(document.Path, null) + "_compressed" + compressionValue.ToString() + ".pdf";
                compressedDocument.Save(newDocument);
                GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
            }
        }

        /// <summary>
        /// Synchronous counterpart: the sizes are measured on the calling thread, and the
        /// compressed clone is saved beside the original under a derived name. The no-images
        /// message here is a fixed text, not a localized one.
        /// </summary>
        public void CompressDocumentSync(Document document)
        {
            if (DocumentHasImagesThatCanBeCompressed(document))
            {
                // I need to calculate each size after the compression, because after that I can't go back to the beginning
                long[] sizes = CalculateCompressionSizes(document);
                int compressionValue = DialogService.OpenDocumentCompressionDialog(document, sizes);

                if (compressionValue > 0)
                {
                    if (compressionValue > 100)
                    {
                        compressionValue = 100;
                    }

                    PdfSharp.Pdf.PdfDocument clonedDocument = GenerateCompressedDocument(document, compressionValue);

                    string newDocument = Path.ChangeExtension(document.Path, null) + "_compressed" + compressionValue.ToString() + ".pdf";
                    clonedDocument.Save(newDocument);
                    GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
                }
            }
            else
            {
                DialogService.OpenFeedbackDialog("El documento " + document.Name + " no tiene imágenes.", false);
            }
        }

        /// <summary>
        /// Clones the open document and applies the same options and image recompression as
        /// CompressDocumentToDesiredQuality, so the open document is not changed.
        /// </summary>
        private PdfSharp.Pdf.PdfDocument GenerateCompressedDocument(Document originalDocument, int quality)
        {
            PdfSharp.Pdf.PdfDocument compressedDocument = CloneDocument(originalDocument);

            // Set the flags for a better compression capacity
            compressedDocument.Info.Creator = "anyPDF";
            PdfSharp.Pdf.PdfDocumentOptions options = compressedDocument.Options;
            options.FlateEncodeMode = PdfSharp.Pdf.PdfFlateEncodeMode.BestCompression;
            options.UseFlateDecoderForJpegImages = PdfSharp.Pdf.PdfUseFlateDecoderForJpegImages.Automatic;
            options.CompressContentStreams = true;
            options.NoCompression = false;

            for (int i = 0; i < compressedDocument.Pages.Count; i++)
            {
                if(quality < 100)
                {
                    PdfSharp.Pdf.PdfPage page = compressedDocument.Pages[i];
                    CompressImagesInPage(page, quality);
                }
            }

            return compressedDocument;
        }

        /// <summary>
        /// Awaits the size table without the loading indicator and always writes a new file beside
        /// the original under a derived name.
        /// </summary>
        public async void CompressDocumentAsyncOld(Document document)
        {
            if (DocumentHasImagesThatCanBeCompressed(document))
            {
                long[] sizes = await CalculateCompressionSizesAsync(document);
                int compressionValue = DialogService.OpenDocumentCompressionDialog(document, sizes);

                if (compressionValue > 0)
                {
                    if (compressionValue > 100)
                    {
                        compressionValue = 100;
                    }

                    PdfSharp.Pdf.PdfDocument clonedDocument = GenerateCompressedDocument(document, compressionValue);

                    string newDocument = Path.ChangeExtension(document.Path, null) + "_compressed" + compressionValue.ToString() + ".pdf";
                    clonedDocument.Save(newDocument);
                    GiveFeedback(FeedbackTypes.PdfCreated, newDocument);
                }
            }
            else
            {
                DialogService.OpenFeedbackDialog("El documento " + document.Name + " no tiene imágenes.", false);
            }
        }

        #endregion

        #region EXTRACT IMAGES

        /// <summary>
        /// Lets the user pick a parent folder and creates a subfolder named after the document,
        /// such as report.pdf_images. Each supported image of every page is written into it,
        /// numbered in page order. CreateDirectory does not fail when the folder already exists.
        /// </summary>
        public void ExtractImagesFromDocument(Document document)
        {
            if (AreThereAnyImagesToExport(document))
            {
                string parentFolder = DialogService.OpenFolderExplorer(Path.GetDirectoryName(document.Path));
                if (!string.IsNullOrWhiteSpace(parentFolder))
                {
                    string newDirectoryPath = Path.Combine(parentFolder, $"{document.Name}_images"); // path of the directory that will contain the images
                    Directory.CreateDirectory(newDirectoryPath); // directory creation

                    string imageNameTemplate = document.Name + "_image";

                    // count is passed by reference across all pages and both formats, so numbering
                    // runs on across supported images: report.pdf_image0000.jpg,
                    // report.pdf_image0001.png and so on.
                    int count = 0;
                    foreach (PdfSharp.Pdf.PdfPage page in document.File.Pages)
                    {
                        PdfSharp.Pdf.PdfDictionary pdfResources = page.Elements.GetDictionary("/Resources");
                        if (pdfResources != null)
                        {
                            PdfSharp.Pdf.PdfDictionary xObjects = pdfResources.Elements.GetDictionary("/XObject");
                            if (xObjects != null)
                            {
                                foreach (PdfSharp.Pdf.PdfItem item in xObjects.Elements.Values)
                                {
                                    PdfSharp.Pdf.Advanced.PdfReference reference = item as PdfSharp.Pdf.Advanced.PdfReference;
                                    if (reference != null)
                                    {
                                        PdfSharp.Pdf.PdfDictionary image = reference.Value as PdfSharp.Pdf.PdfDictionary;
                                        if (image != null && image.Elements.GetString("/Subtype") == "/Image")
                                        {
                                            ExportImage(image, newDirectoryPath, imageNameTemplate, ref count);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The message carries the folder path and the command that opens it in
                    // Explorer.
                    GiveFeedback(FeedbackTypes.PdfImagesSaved, newDirectoryPath);
                }
            }
            else
            {
                DialogService.OpenFeedbackDialog(string.Format(Language.Instance["ExtractImagesNoImagesToExtract"], document.Name), false);
            }
        }

        /// <summary>
        /// Chooses the writer by filter: a single name is used directly, and a filter array is
        /// judged by its first entry only. Images with any other filter, or no filter, are skipped
        /// and do not advance the counter.
        /// </summary>
        private void ExportImage(PdfSharp.Pdf.PdfDictionary image, string newDirectoryPath, string imageNameTemplate, ref int count)
        {
            PdfSharp.Pdf.PdfItem filterItem = image.Elements.GetValue("/Filter");

            if (filterItem != null)
            {
                if (filterItem.GetType() == typeof(PdfSharp.Pdf.PdfName) ||
                    filterItem.GetType() == typeof(PdfSharp.Pdf.PdfLiteral))
                {
                    string filterType = image.Elements.GetName("/Filter");
                    switch (filterType)
                    {
                        case "/DCTDecode":
                            ExportJpegImage(image, newDirectoryPath, imageNameTemplate, ref count);
                            break;
                        case "/FlateDecode":
                            ExportPngImage(image, newDirectoryPath, imageNameTemplate, ref count);
                            break;
                    }
                }
                else if (filterItem.GetType() == typeof(PdfSharp.Pdf.PdfArray))
                {
                    string filterType = ((PdfSharp.Pdf.PdfArray)filterItem).Elements.Items[0].ToString();
                    switch (filterType)
                    {
                        case "/DCTDecode":
                            ExportJpegImage(image, newDirectoryPath, imageNameTemplate, ref count);
                            break;
                        case "/FlateDecode":
                            ExportPngImage(image, newDirectoryPath, imageNameTemplate, ref count);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// DCTDecode data is written byte for byte with a .jpg name made of folder, template and a
        /// four-digit counter, as in report.pdf_image0007.jpg.
        /// </summary>
        private void ExportJpegImage(PdfSharp.Pdf.PdfDictionary image, string newDirectoryPath, string imageNameTemplate, ref int count)
        {
            byte[] bytes = image.Stream.Value;
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new FileStream(string.Format("{0}\\{1}{2:D4}.jpg", newDirectoryPath, imageNameTemplate, count++), FileMode.Create, FileAccess.Write));
            writer.Write(bytes);
            writer.Close();
        }

        /// <summary>
        /// Rebuilds a bitmap from the decoded pixels of a Flate image and saves it as PNG. The bit
        /// depth is not read from the dictionary but derived from the data length. Only 1, 8, 16,
        /// 24, 32 and 64 bits per pixel are accepted; any other depth throws.
        /// </summary>
        private void ExportPngImage(PdfSharp.Pdf.PdfDictionary image, string newDirectoryPath, string imageNameTemplate, ref int count)
        {
            int width = image.Elements.GetInteger("/Width");
            int height = image.Elements.GetInteger("/Height");

            int bitsPerPixel;
            byte[] rawData;

            // TryUnfilter decodes the stream in place when it can. Otherwise the Flate decoder
            // runs directly on the stored bytes.
            if (image.Stream.TryUnfilter())
            {
                rawData = image.Stream.Value;
            }
            else
            {
                rawData = PdfSharp.Pdf.Filters.Filtering.FlateDecode.Decode(image.Stream.Value);
            }

            // Calcular bitsPerPixel
            bitsPerPixel = 0;
            // Finds the bit depth whose rows, each padded to whole bytes, make up the decoded
            // length exactly; for example 100 x 50 pixels with 15000 bytes stops at 24, and 10 x 8
            // pixels with 16 bytes stops at 1. A length that no depth up to 64 matches stops at 65,
            // which the switch below rejects.
            while (bitsPerPixel <= 64 && rawData.Length - (long)height * ((width * bitsPerPixel + 7) / 8) != 0)
            {
                bitsPerPixel++;
            }

            PixelFormat imageFormat;
            // Each accepted depth maps to one GDI+ pixel format. 16 bits is read as 1-5-5-5 with
            // an alpha bit, 32 as ARGB and 64 as ARGB with 16 bits per channel.
            switch (bitsPerPixel)
            {
                case 1:
                    imageFormat = PixelFormat.Format1bppIndexed;
                    break;
                case 8:
                    imageFormat = PixelFormat.Format8bppIndexed;
                    break;
                case 16:
                    imageFormat = PixelFormat.Format16bppArgb1555;
                    break;
                case 24:
                    imageFormat = PixelFormat.Format24bppRgb;
                    break;
                case 32:
                    imageFormat = PixelFormat.Format32bppArgb;
                    break;
                case 64:
                    imageFormat = PixelFormat.Format64bppArgb;
                    break;
                default:
                    throw new Exception("Unknown pixel format " + bitsPerPixel);
            }

            // Corregir el orden de los datos
            rawData = rawData.Reverse().ToArray();

            // The buffer was just reversed end to end. For a 24-bit image, rows and pixels now run
            // backwards and each pixel's bytes read B, G, R, the order GDI+ stores. The 180-degree
            // rotation after copying puts the pixels back in place.
            Bitmap imageBitmap = new Bitmap(width, height, imageFormat);
            BitmapData updateBitmapData = imageBitmap.LockBits(new Rectangle(0, 0, imageBitmap.Width, imageBitmap.Height),
                ImageLockMode.WriteOnly, imageBitmap.PixelFormat);

            // Same padded row size as in the depth search: 100 pixels at 24 bits give 300 bytes.
            // Each row copy is capped at the bitmap stride, which GDI+ rounds up to a multiple of
            // four.
            int bytesPerRow = (int)Math.Ceiling(width * (bitsPerPixel / 8.0));
            int rowBytesToCopy = Math.Min(bytesPerRow, Math.Abs(updateBitmapData.Stride));
            for (int i = 0; i < height; ++i)
            {
                long sourceIndex = (long)i * bytesPerRow;
                // Copying stops once a row would read past the buffer; the remaining rows keep the
                // content the bitmap was created with.
                if (sourceIndex + rowBytesToCopy > rawData.Length)
                {
                    break;
                }
                int destinationIndex = i * updateBitmapData.Stride;
                System.Runtime.InteropServices.Marshal.Copy(rawData, (int)sourceIndex, IntPtr.Add(updateBitmapData.Scan0, destinationIndex), rowBytesToCopy);
            }

            imageBitmap.UnlockBits(updateBitmapData);
            imageBitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
            // The counter advances as the file name is formed, as in the JPEG writer.
            imageBitmap.Save(string.Format("{0}\\{1}{2:D4}.png", newDirectoryPath, imageNameTemplate, count++), ImageFormat.Png);
            imageBitmap.Dispose();
        }

        /// <summary>
        /// Any image XObject counts here, whatever its filter. ExportImage later writes only the
        /// DCTDecode and FlateDecode ones.
        /// </summary>
        private bool AreThereAnyImagesToExport(Document document)
        {
            foreach (PdfSharp.Pdf.PdfPage page in document.File.Pages)
            {
                PdfSharp.Pdf.PdfDictionary pdfResources = page.Elements.GetDictionary("/Resources");
                if (pdfResources != null)
                {
                    PdfSharp.Pdf.PdfDictionary xObjects = pdfResources.Elements.GetDictionary("/XObject");
                    if (xObjects != null)
                    {
                        foreach (PdfSharp.Pdf.PdfItem item in xObjects.Elements.Values)
                        {
                            PdfSharp.Pdf.Advanced.PdfReference reference = item as PdfSharp.Pdf.Advanced.PdfReference;
                            if (reference != null)
                            {
                                PdfSharp.Pdf.PdfDictionary image = reference.Value as PdfSharp.Pdf.PdfDictionary;
                                if (image != null && image.Elements.GetString("/Subtype") == "/Image")
                                {
                                    return true; // There is at least one image
                                }
                            }
                        }
                    }
                }
            }

            return false; // There aren't any images
        }

        /// <summary>
        /// Writes into a folder beside the PDF named from its path without the extension, such as
        /// C:\docs\report_images, without asking where.
        /// </summary>
        public void ExtractImagesFromDocumentOld(Document document)
        {
            if (AreThereAnyImagesToExport(document))
            {
                string newDirectoryPath = Path.ChangeExtension(document.Path, null) + "_images"; // path of the directory that will contain the images
                Directory.CreateDirectory(newDirectoryPath); // directory creation

                string imageNameTemplate = document.Name + "_image";
                int count = 0;
                foreach (PdfSharp.Pdf.PdfPage page in document.File.Pages)
                {
                    PdfSharp.Pdf.PdfDictionary pdfResources = page.Elements.GetDictionary("/Resources");
                    if (pdfResources != null)
                    {
                        PdfSharp.Pdf.PdfDictionary xObjects = pdfResources.Elements.GetDictionary("/XObject");
                        if (xObjects != null)
                        {
                            foreach (PdfSharp.Pdf.PdfItem item in xObjects.Elements.Values)
                            {
                                PdfSharp.Pdf.Advanced.PdfReference reference = item as PdfSharp.Pdf.Advanced.PdfReference;

                                if (reference != null)
                                {
                                    PdfSharp.Pdf.PdfDictionary image = reference.Value as PdfSharp.Pdf.PdfDictionary;

                                    if (image != null && image.Elements.GetString("/Subtype") == "/Image")
                                    {
                                        ExportImage(image, newDirectoryPath, imageNameTemplate, ref count);

                                    }
                                }
                            }
                        }
                    }
                }

                GiveFeedback(FeedbackTypes.PdfImagesSaved, newDirectoryPath);
            }
            else
            {
                DialogService.OpenFeedbackDialog("No hay imágenes en el documento " + document.Name + ".", false);
            }
        }

        /// <summary>
        /// Copies the unfiltered bytes straight into an 8-bit indexed bitmap and saves it as PNG,
        /// whatever the image's own color layout.
        /// </summary>
        private void ExportPngImageOld(PdfSharp.Pdf.PdfDictionary image, string newDirectoryPath, string imageNameTemplate, ref int count)
        {
            int width = image.Elements.GetInteger("/Width");
            int height = image.Elements.GetInteger("/Height");
            int bitsPPixel = image.Elements.GetInteger("/BitsPerComponent");

            //Unfilter the stream. It does't matter if it could be compressed wih many filters
            image.Stream.TryUnfilter();
            //Obtain the image data
            byte[] stream = image.Stream.Value;

            //Create the bitmap in Format8bppIndexed Palette. It doesn't mind if the original image was RGB or CMYK, etc.
            //The Color palette will appear as Black and white color.
            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
            long bitmapBufferSize = (long)Math.Abs(data.Stride) * data.Height;
            // Copies the smaller of the data length and stride times height, so the copy stays
            // within both the source array and the bitmap buffer.
            int bytesToCopy = (int)Math.Min(stream.Length, bitmapBufferSize);
            System.Runtime.InteropServices.Marshal.Copy(stream, 0, data.Scan0, bytesToCopy);
            bmp.UnlockBits(data);
            bmp.Save(string.Format("{0}\\{1}{2:D4}.png", newDirectoryPath, imageNameTemplate, count++), System.Drawing.Imaging.ImageFormat.Png);
        }

        #endregion

        #region SEND BY EMAIL

        /// <summary>
        /// Releases the file lock so the attachment can be read, sends through the SimpleMapi
        /// wrapper, then locks the file again before reporting. Only the failure value and the
        /// three attachment errors show a message; other results stay silent.
        /// </summary>
        public void SendDocumentByEmail(Document document)
        {

            PdfTools.UnlockFile(document);

            var mapi = new Win32Mapi.SimpleMapi();
            mapi.Attach(document.Path);
           
            mapi.Send("", "", true);


            // Relocking comes before the error switch, so a send that returns reports its outcome
            // with the file locked again.
            PdfTools.LockFile(document);

            switch (mapi.ErrorValue)
            {
                case Win32Mapi.SimpleMapi.RETURN_VALUE.FAILURE:
                    DialogService.OpenFeedbackDialog(Language.Instance["SendEmailNoClientFound"], false);
                    break;
                case Win32Mapi.SimpleMapi.RETURN_VALUE.ATTACHMENT_NOT_FOUND:
                case Win32Mapi.SimpleMapi.RETURN_VALUE.ATTACHMENT_OPEN_FAILURE:
                case Win32Mapi.SimpleMapi.RETURN_VALUE.ATTACHMENT_TOO_LARGE:
                    DialogService.OpenFeedbackDialog(Language.Instance["SendEmailAttachmentError"], false);
                    break;
            }
        }

        #endregion

        #region PRINT

        /// <summary>
        /// Prints document.ActualFile through PdfiumViewer with the printer and page settings the
        /// dialog returns. A null dialog result, or one missing either settings object, prints
        /// nothing. Both documents are disposed when printing ends.
        /// </summary>
        public void PrintDocument(Document document)
        {
            DocumentPrintInfo info = DialogService.OpenDocumentPrintDialog(document);
            if (info != null && info.PrinterSettings != null && info.PageSettings != null)
            {
                using (PdfiumViewer.PdfDocument doc = PdfiumViewer.PdfDocument.Load(document.ActualFile))
                using (System.Drawing.Printing.PrintDocument printDoc = doc.CreatePrintDocument())
                {
                    printDoc.PrinterSettings = info.PrinterSettings;
                    printDoc.DefaultPageSettings = info.PageSettings;
                    // Hide Print Progress Dialog
                    printDoc.PrintController = new StandardPrintController();
                    printDoc.Print();
                }
            }
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Called after each add or remove in this class, so the empty-state view shows only when
        /// no document is open.
        /// </summary>
        public void UpdatePlaceholder()
        {
            ShowPlaceholder = Documents.Count == 0;
        }

        /// <summary>
        /// Runs the action chosen on the empty-state view. Actions that need a document open one
        /// first and go on only when Documents then holds exactly one entry. Starting from an empty
        /// list, that means the open succeeded; a cancelled or failed open ends the action without
        /// a message.
        /// </summary>
        public async Task DoPlaceholderActionAsync(PlaceholderActions action)
        {
            switch (action)
            {
                case PlaceholderActions.OpenDocuments:
                    OpenMultipleDocuments();
                    break;
                case PlaceholderActions.CreateFromImages:
                    CreateDocumentFromImages();
                    break;
                case PlaceholderActions.CreateDocumentCopy:
                    await OpenSingleDocumentAwait();
                    if (Documents.Count == 1)
                    {
                        CreateDocumentCopy(Documents[0]);
                    }
                    break;
                case PlaceholderActions.ProtectDocument:
                    await OpenSingleDocumentAwait();
                    if (Documents.Count == 1 && CanProtectDocument(Documents[0]))
                    {
                        ProtectDocument(Documents[0]);
                    }
                    break;
                case PlaceholderActions.UnprotectDocument:
                    await OpenSingleDocumentAwait();
                    if (Documents.Count == 1 && CanUnprotectDocument(Documents[0]))
                    {
                        UnprotectDocument(Documents[0]);
                    }
                    break;
                case PlaceholderActions.EditDocument:
                    await OpenSingleDocumentAwait();
                    if (Documents.Count == 1)
                    {
                        OpenEditor(Documents[0]);
                    }
                    break;
                case PlaceholderActions.CompressDocument:
                    await OpenSingleDocumentAwait();
                    if (Documents.Count == 1)
                    {
                        // CompressDocument is not awaited, so this call can return while
                        // compression is still running.
                        CompressDocument(Documents[0]);
                    }
                    break;
                case PlaceholderActions.ExtractImages:
                    await OpenSingleDocumentAwait();
                    if (Documents.Count == 1)
                    {
                        ExtractImagesFromDocument(Documents[0]);
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Lets the user pick an image and asks for a Tesseract language code, then shows the
        /// recognized text in a non-modal dialog. The language data is looked up under
        /// tesseractData/tessdata, relative to the working directory. Any failure, such as an
        /// unknown code, is shown in a message box.
        /// </summary>
        public void DoOcr(Document document)
        {

            var ofd = new OpenFileDialog();
            // Only bmp, png, jpg, gif and tiff files are listed.
            ofd.Filter = "*.bmp,*.png,*.jpg,*.gif,*.tiff|*.bmp;*.png;*.jpg;*.gif;*.tiff";
            if(ofd.ShowDialog() == true)
            {
                var dialog = new SimpleInputDialog("Langurage official tesseractCode", "");
                if(dialog.ShowDialog() == true)
                {
                    try
                    {

                        using (var engine = new TesseractEngine("tesseractData/tessdata", dialog.Answer, EngineMode.Default))
                        {
                            using (var img = Pix.LoadFromFile(ofd.FileName))
                            {
                                using (var page = engine.Process(img))
                                {
                                    var textDialog = new SimpleInputDialog(page.GetText(), "");
                                    textDialog.Show();
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        System.Windows.MessageBox.Show(e.Message, "Error", MessageBoxButton.OK);
                    }
                }

            }
            

        }

        #region Feedback methods

        /// <summary>
        /// Adds a timed message at the top of FeedbackMessages and removes it later. Save, protect,
        /// unprotect, create and could-not-open messages put the file name before localized text.
        /// Created and images-saved messages also carry a command and a path that open the result.
        /// Durations are 5 or 8 seconds per type, and 6 seconds for any type with no case here.
        /// </summary>
        public void GiveFeedback(FeedbackTypes feedbackType, string path = null)
        {
            FeedbackMessage message = new FeedbackMessage();
            // Path.GetFileName returns null for a null path, so the fixed fallback word is shown
            // instead.
            string filename = Path.GetFileName(path) ?? "archivo";
            int duration = 6000;

            switch (feedbackType)
            {
                case FeedbackTypes.DefaultProgram:
                    duration = 8000;
                    message.Message = Language.Instance["FeedbackDefaultProgram"];
                    message.Command = OpenWindowsDefaultProgramsCommand;
                    break;
                case FeedbackTypes.PdfSaved:
                    duration = 5000;
                    message.Message = filename + Language.Instance["FeedbackPdfSaved"];
                    break;
                case FeedbackTypes.PdfImagesSaved:
                    duration = 8000;
                    message.Message = string.Format(Language.Instance["FeedbackPdfImagesSaved"], path);
                    message.Command = OpenFolderWithExplorerCommand;
                    message.CommandPath = path;
                    break;
                case FeedbackTypes.PdfProtected:
                    duration = 5000;
                    message.Message = filename + Language.Instance["FeedbackPdfProtected"];
                    break;
                case FeedbackTypes.PdfUnprotected:
                    duration = 5000;
                    message.Message = filename + Language.Instance["FeedbackPdfUnprotected"];
                    break;
                case FeedbackTypes.PdfCreated:
                    duration = 8000;
                    message.Message = filename + Language.Instance["FeedbackPdfCreated"];
                    message.Command = OpenDocumentCommand;
                    message.CommandPath = path;
                    break;
                case FeedbackTypes.PdfCouldNotBeOpened:
                    duration = 8000;
                    message.Message = filename + Language.Instance["FeedbackPdfCouldNotBeOpened"];
                    break;
            }

            // Index 0 puts the newest message first.
            FeedbackMessages.Insert(0, message);
            // The delay runs on the thread pool, and the removal goes back through the application
            // dispatcher because the bound collection must change on the UI thread. If the user
            // already closed the message, Remove simply returns false.
            Task.Run(async () =>
            {
                await Task.Delay(duration);
                Application.Current.Dispatcher.Invoke(() => FeedbackMessages.Remove(message));
            });
        }
        
        /// <summary>
        /// Returns false for null, or for a message that is already gone, for example one removed
        /// by its timer.
        /// </summary>
        public bool CloseFeedback(FeedbackMessage message)
        {
            return message != null && FeedbackMessages.Remove(message);
        }

        public void OpenWindowsDefaultPrograms()
        {
            DialogService.OpenWindowsDefaultPrograms();
        }

        public void OpenFolderWithExplorer(string path)
        {
            DialogService.OpenFolderWithExplorer(path);
        }

        #endregion
        #region Fullscreen methods

        /// <summary>
        /// Shows the document in a fullscreen view model and comes back to this one when that view
        /// raises FullscreenCanBeClosed.
        /// </summary>
        public void OpenFullscreen(Document document)
        {
            FullscreenViewModel fullscreen = new FullscreenViewModel(document);
            fullscreen.FullscreenCanBeClosed += OnFullscreenCanBeClosed;
            CurrentViewModel = fullscreen;
        }

        private void OnFullscreenCanBeClosed()
        {
            CurrentViewModel = this;
        }

        #endregion

        #region Methods for opened documents in last sessions, saving and reopening

        /// <summary>
        /// Reopens the paths saved at the last exit, in their stored order. A storage error is
        /// shown and leaves the list empty. Each path is opened and selected in turn, so the last
        /// one that opens ends up selected, and missing files get OpenDocument's could-not-open
        /// feedback.
        /// </summary>
        public void OpenDocumentsFromLastSession()
        {
            List<string> paths = new List<string>();
            try
            {
                paths = DataStorage.GetOpenedDocumentsPaths();
            }
            catch (Exception e)
            {
                DialogService.OpenFeedbackDialog(e.Message, false);
            }
            
            for (int i =0; i < paths.Count; i++)
            {
                OpenDocumentAndNavigate(paths[i]);
            }
        }

        /// <summary>
        /// Stores the path of each open document in list order. A storage error is only shown, so
        /// exiting still goes on.
        /// </summary>
        public void UpdateOpenedDocumentsForNextSession()
        {
            List<string> paths = new List<string>();

            for (int i = 0; i < Documents.Count; i++)
            {
                paths.Add(Documents[i].Path);
            }

            try
            {
                DataStorage.UpdateOpenedDocumentsPaths(paths);
            }
            catch (Exception e)
            {
                DialogService.OpenFeedbackDialog(e.Message, false);
            }
        }

        #endregion

        #region PDF from URL

        public void OpenPdfFromUrlDialog(string pdfUrl)
        {
            DialogService.OpenPdfFromUrlDialog(this, pdfUrl);
        }

        /// <summary>
        /// Suggests a file name from the URL, downloads the file synchronously to the chosen path
        /// and opens it. Download and open errors are shown after a fixed prefix. The Uri
        /// constructor sits outside the try, so an invalid URL throws to the caller.
        /// </summary>
        public void ProcessPdfFromUrl(string pdfUrl)
        {
            Uri uri = new Uri(pdfUrl);
            // LocalPath leaves out the query string, so a URL path ending in files/a.pdf suggests
            // a.pdf.
            string fileName = Path.GetFileName(uri.LocalPath);

            string customName = DialogService.SaveDocumentExplorer(fileName);
            if(!string.IsNullOrWhiteSpace(customName))
            {
                try
                {
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadFile(pdfUrl, customName);
                    }
                    OpenDocumentAndNavigate(customName);
                }
                catch (Exception ex)
                {
                    DialogService.OpenFeedbackDialog("Se produjo un error: " + ex.Message,false);
                }
            }
        }

        #endregion

        #region Property changed methods

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only by the CurrentViewModel, SelectedDocument and ShowPlaceholder setters; the
        /// other properties do not notify.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
