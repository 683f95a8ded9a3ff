/*
 * Backs the page editor by turning pages from PDF files, image files and blank sizes into
 * ImagePage entries in one ordered ImagePages list. Each entry holds a preview bitmap and a PDF
 * Clown page, and pages from images or blank sizes also hold a PdfSharp page. Edits change only
 * the rotation angle, the ToBeRemoved mark and the list order of these entries, and each user edit
 * pushes an EditorStep onto UndoStairs. Undo and Redo replay steps with generateStep false, so
 * replaying records nothing new. GenerateDocument copies kept pages into a fresh PDF Clown file
 * with their rotation added, then passes it through PdfSharp for metadata and protection taken
 * from the first entry in Documents. GenerateDocument, GenerateImages and Exit reset per-page edit
 * state and raise EditorCanBeClosed.
 */
using anyPDF.Models;
using anyPDF.Tools;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using anyPDF.ViewModels.Commands.EditorCommands;
using anyPDF.Services;

namespace anyPDF.ViewModels
{
    /// <summary>
    /// Serves as the editor's view model, property-change source and drag-and-drop target.
    /// Documents[0] supplies the default file names, folder, metadata and password used when
    /// writing output.
    /// </summary>
    public class EditorViewModel : INotifyPropertyChanged, Interfaces.IViewModel, IDropTarget
    {
        #region Properties

        /// <summary>
        /// Assigned by reference from the constructor argument, so documents that the
        /// opened-documents dialog marks in that collection are seen here.
        /// </summary>
        public ObservableCollection<Document> OpenedDocuments { get; set; }

        /// <summary>
        /// Documents whose pages have been added to the editor, in the order they were added. The
        /// first entry is the reference for output names and metadata.
        /// </summary>
        public ObservableCollection<Document> Documents { get; set; }

        /// <summary>
        /// Pages in display and output order. A delete only flags a page with ToBeRemoved, and only
        /// undoing an Add takes entries out of this list.
        /// </summary>
        public ObservableCollection<ImagePage> ImagePages { get; set; }

        /// <summary>
        /// Each command is built in CreateCommands and receives this view model to call back into.
        /// </summary>
        public AddDocumentsCommand AddDocumentsCommand { get; set; }

        public AddOpenedDocumentsCommand AddOpenedDocumentsCommand { get; set; }

        public AddImagesCommand AddImagesCommand { get; set; }

        public AddBlankPageCommand AddBlankPageCommand { get; set; }

        public SaveIndividualPageCommand SaveIndividualPageCommand { get; set; }

        public RotatePageLeftCommand RotatePageLeftCommand { get; set; }

        public RotatePageRightCommand RotatePageRightCommand { get; set; }

        public DeletePageCommand DeletePageCommand { get; set; }

        public MovePageCommand MovePageCommand { get; set; }

        public RotateAllPagesLeftCommand RotateAllPagesLeftCommand { get; set; }

        public RotateAllPagesRightCommand RotateAllPagesRightCommand { get; set; }

        public DeleteAllPagesCommand DeleteAllPagesCommand { get; set; }

        public GenerateDocumentCommand GenerateDocumentCommand { get; set; }

        public GenerateJpegImagesCommand GenerateJpegImagesCommand { get; set; }

        public GeneratePngImagesCommand GeneratePngImagesCommand { get; set; }

        public UndoCommand UndoCommand { get; set; }

        public RedoCommand RedoCommand { get; set; }

        public ExitCommand ExitCommand { get; set; }

        /// <summary>
        /// Undo history. The last element is the most recent step and is the one Undo takes.
        /// </summary>
        public ObservableCollection<EditorStep> UndoStairs { get; set; }

        /// <summary>
        /// Steps taken back by Undo, with the last one redone first. Recording any new step empties
        /// it.
        /// </summary>
        public ObservableCollection<EditorStep> RedoStairs { get; set; }

        /// <summary>
        /// Carries the path of the written file or image folder, or null when the user exits
        /// without saving.
        /// </summary>
        public event Action<string> EditorCanBeClosed;

        /// <summary>
        /// Raised once per add operation, before the new pages are appended to ImagePages.
        /// </summary>
        public event Action NewImagePageAdded;

        #endregion

        #region Builder

        /// <summary>
        /// A document passed in is added at once. That first add records no undo step, because
        /// AddDocumentAndPagesToEditor records one only when Documents holds more than one entry.
        /// </summary>
        public EditorViewModel(ObservableCollection<Document> documents, Document document = null)
        {
            OpenedDocuments = documents;
            Documents = new ObservableCollection<Document>();
            ImagePages = new ObservableCollection<ImagePage>();

            CreateCommands();

            // Both stairs must exist before later adds run, since those call CreateStep, which
            // writes to them.
            UndoStairs = new ObservableCollection<EditorStep>();
            RedoStairs = new ObservableCollection<EditorStep>();

            if (document != null)
            {
                AddDocumentAndPagesToEditor(document);
            }                
        }

        #endregion

        #region Tools

        public void CreateCommands()
        {
            AddDocumentsCommand = new AddDocumentsCommand(this);
            AddOpenedDocumentsCommand = new AddOpenedDocumentsCommand(this);
            AddImagesCommand = new AddImagesCommand(this);
            AddBlankPageCommand = new AddBlankPageCommand(this);
            SaveIndividualPageCommand = new SaveIndividualPageCommand(this);
            RotatePageLeftCommand = new RotatePageLeftCommand(this);
            RotatePageRightCommand = new RotatePageRightCommand(this);            
            DeletePageCommand = new DeletePageCommand(this);
            MovePageCommand = new MovePageCommand(this);
            RotateAllPagesLeftCommand = new RotateAllPagesLeftCommand(this);
            RotateAllPagesRightCommand = new RotateAllPagesRightCommand(this);
            DeleteAllPagesCommand = new DeleteAllPagesCommand(this);
            GenerateDocumentCommand = new GenerateDocumentCommand(this);
            GenerateJpegImagesCommand = new GenerateJpegImagesCommand(this);
            GeneratePngImagesCommand = new GeneratePngImagesCommand(this);
            UndoCommand = new UndoCommand(this);
            RedoCommand = new RedoCommand(this);
            ExitCommand = new ExitCommand(this);
        }

        /// <summary>
        /// Strips the extension, then appends the suffix and .pdf. For example, report.pdf with
        /// suffix .anyPDF gives report.anyPDF.pdf.
        /// </summary>
        public string DocumentPathWithSuffix(string path, string suffix)
        {
            return System.IO.Path.ChangeExtension(path, null) + suffix + ".pdf";
        }

        /// <summary>
        /// Opens a separate PdfSharp instance of the document's ActualFile with its stored
        /// password. Modify mode lets the result be saved to a stream.
        /// </summary>
        public PdfSharp.Pdf.PdfDocument CloneDocument(Document document)
        {
            var pdfSharpDocument = PdfSharp.Pdf.IO.PdfReader.Open(document.ActualFile, document.Password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
            var pageCount = pdfSharpDocument.Pages.Count;
            return pdfSharpDocument;
        }

        /// <summary>
        /// Renumbers every page after a move. Each call to UpdateImagePagePosition does an IndexOf,
        /// so the cost grows with the square of the page count.
        /// </summary>
        private void UpdateAllImagePagesPosition()
        {
            for (int i = 0; i < ImagePages.Count; i++)
            {
                UpdateImagePagePosition(ImagePages[i]);
            }
        }

        /// <summary>
        /// EditorIndex is the 1-based position shown to the user, so the page at list index 0 gets
        /// 1.
        /// </summary>
        private void UpdateImagePagePosition(ImagePage imagePage)
        {
            imagePage.EditorIndex = ImagePages.IndexOf(imagePage) + 1;
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// The dialog marks chosen documents with ToBeAddedToEditor. The mark is cleared on every
        /// marked document whether or not the dialog was confirmed, so a cancelled choice does not
        /// carry over to the next call. Only a confirmed dialog adds the documents.
        /// </summary>
        public void AddOpenedDocuments()
        {
            var confirmed = DialogService.OpenOpenedDocumentsExplorer(OpenedDocuments);

            for (int i = 0; i < OpenedDocuments.Count; i++)
            {
                var document = OpenedDocuments[i];
                if (document.ToBeAddedToEditor)
                {
                    document.ToBeAddedToEditor = false;
                    if (confirmed)
                    {
                        AddDocumentAndPagesToEditor(document);
                    }
                }
            }
        }

        /// <summary>
        /// A null result means the dialog returned no files. Files are prepared one after another
        /// in the returned order, so their pages are appended in that order.
        /// </summary>
        public async Task AddOtherDocuments()
        {
            var documents = DialogService.OpenMultipleDocumentsExplorer();

            if (documents != null)
            {
                foreach (var filename in documents)
                {
                    await PrepareNotOpenedDocument(filename);
                }
            }
        }

        /// <summary>
        /// Opens the file in Import mode with no password and wraps it in a Document. It then
        /// renders the page previews through PdfTools and adds the document. A file that yields no
        /// previews is not added, since AddDocumentAndPagesToEditor requires at least one image
        /// page.
        /// </summary>
        public async Task PrepareNotOpenedDocument(string filename)
        {
            var pdfSharpDocument = PdfSharp.Pdf.IO.PdfReader.Open(filename, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);

            var fileName = System.IO.Path.GetFileName(pdfSharpDocument.FullPath);

            var document = new Document()
            {
                File = pdfSharpDocument,
                Name = fileName,
                Password = "",
                Path = pdfSharpDocument.FullPath,
            };

            await PdfTools.ConvertPdfToImagesAndFillArrayAsync(document, null);

            AddDocumentAndPagesToEditor(document);
        }
        
        public bool AddDocumentAndPagesToEditor(Document document)
        {
            if (document != null && document.ImagePages.Count > 0)
            {
                Documents.Add(document);

                // PDF Clown reads a PdfSharp copy held in memory, so the page objects it
                // hands out stay readable while the editor is open.
                MemoryStream memStream = new MemoryStream();

                // The PdfSharp copy is opened from the document's ActualFile rather than reused
                // from document.File, then written into the memory stream that PDF Clown parses.
                CloneDocument(document).Save(memStream);

                document.PdfClownFile = new org.pdfclown.files.File(new org.pdfclown.bytes.Stream(memStream));

                // Collects the editor copies so that one Add step can undo the whole document.
                var images = new ObservableCollection<ImagePage>();

                NewImagePageAdded?.Invoke();
                
                for (int j = 0; j < document.ImagePages.Count; j++)
                {
                    var imagePage = document.ImagePages[j];

                    // Editor pages are new objects, so rotation, removal and order changes made in
                    // the editor leave the document's own ImagePages untouched.
                    var ip = new ImagePage() { Image = imagePage.Image, Index = imagePage.Index };

                    // Previews and Clown pages are paired by position: preview j gets page j of
                    // the in-memory copy.
                    var clownPage = document.PdfClownFile.Document.Pages[j];
                    ip.PdfClownPage = clownPage;

                    ImagePages.Add(ip);

                    UpdateImagePagePosition(ip);

                    images.Add(ip);
                }
                // Only documents added after the first record an Add step, so the first document
                // cannot be undone out of the editor.
                if (Documents.Count > 1)
                {
                    CreateStep(EditorStepType.Add, images);
                }
                                
                return true;
            }
            return false;
        }

        public void OpenAddImages()
        {
            var filenames = DialogService.OpenImagesExplorer();

            if (filenames != null && filenames.Length > 0)
            {
                AddImages(filenames);
            }
        }

        /// <summary>
        /// For each readable file, three things are built: a BitmapImage preview, a PdfSharp page
        /// and a PDF Clown page, each with the image drawn at the origin. The i-th entries of the
        /// resulting lists form the i-th new editor page. Returns false when no file names are
        /// given or no image could be loaded.
        /// </summary>
        public bool AddImages(string[] filenames)
        {
            if (filenames != null && filenames.Length > 0)
            {
                PdfSharp.Pdf.PdfDocument pdfSharpDocument = new PdfSharp.Pdf.PdfDocument();

                org.pdfclown.files.File pdfClownDocument = new org.pdfclown.files.File();

                List<System.Windows.Media.Imaging.BitmapImage> bitmapImages = new List<System.Windows.Media.Imaging.BitmapImage>();

                foreach (var filename in filenames)
                {
                    try
                    {
                        System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                        // FileShare.ReadWrite lets the file be opened even while another handle
                        // has it open for writing.
                        using (var stream = File.Open(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            bitmapImage.BeginInit();
                            // OnLoad reads the whole image during EndInit, so the bitmap stays
                            // valid after the using block closes the file.
                            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = stream;
                            bitmapImage.EndInit();
                            bitmapImages.Add(bitmapImage);

                            // PdfSharp reads the file again from its start, since the bitmap read
                            // the stream to its end.
                            stream.Position = 0;
                            var xImage = PdfSharp.Drawing.XImage.FromStream(stream);

                            PdfSharp.Pdf.PdfPage pdfSharpPage = new PdfSharp.Pdf.PdfPage();
                            // The page takes the image's size in points, so the image drawn at 0,0
                            // fills it exactly.
                            pdfSharpPage.Width = xImage.PointWidth;
                            pdfSharpPage.Height = xImage.PointHeight;
                            pdfSharpDocument.AddPage(pdfSharpPage);

                            PdfSharp.Drawing.XGraphics xgraph = PdfSharp.Drawing.XGraphics.FromPdfPage(pdfSharpPage);
                            xgraph.DrawImage(xImage, 0, 0);
                        }

                        // PdfClown

                        org.pdfclown.documents.contents.entities.Image clownImage = PdfTools.LoadPdfClownImage(filename);
                        // The Clown image, loaded again from the file name by PdfTools, becomes an
                        // XObject of this Clown file. It is shown at 0,0 on a page of the image's
                        // own size, and Flush writes the drawing into the page contents.
                        org.pdfclown.documents.contents.xObjects.XObject clownXObject = clownImage.ToXObject(pdfClownDocument.Document);
                        org.pdfclown.documents.Page clownPage = new org.pdfclown.documents.Page(pdfClownDocument.Document, 
                            new SizeF((float)clownImage.Width, (float)clownImage.Height));
                        pdfClownDocument.Document.Pages.Add(clownPage);
                        var composer = new org.pdfclown.documents.contents.composition.PrimitiveComposer(clownPage);
                        composer.ShowXObject(clownXObject, new PointF(0,0));
                        composer.Flush();
                    }
                    catch (NotSupportedException) { }
                    catch (FileNotFoundException) { }
                }

                    // When no image loaded, nothing is added and no step is recorded.
                    if (bitmapImages.Count > 0)
                    {
                        using (var stream = new MemoryStream())
                        {
                            // Saving and reopening in Import mode gives pages that PdfSharp allows
                            // other documents to import. Page i of the reopened document lines up
                            // with bitmap i.
                            pdfSharpDocument.Save(stream);
                            pdfSharpDocument = PdfSharp.Pdf.IO.PdfReader.Open(stream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
                        }

                        var images = new ObservableCollection<ImagePage>();

                        NewImagePageAdded?.Invoke();

                        for (int i = 0; i < bitmapImages.Count; i++)
                        {
                            var imagePage = new ImagePage()
                            {
                                PdfPage = pdfSharpDocument.Pages[i],
                                PdfClownPage = pdfClownDocument.Document.Pages[i],
                                Image = bitmapImages[i],
                            };

                            ImagePages.Add(imagePage);

                            UpdateImagePagePosition(imagePage);
                            images.Add(imagePage);
                        }
                        // All images from one call form a single Add step, undone together.
                        CreateStep(EditorStepType.Add, images);

                        pdfSharpDocument.Dispose();
                        pdfClownDocument.Dispose();
                        return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// ImagePages must hold at least one page, since the last page's Clown size is read as the
        /// dialog's starting value. A zero width or height from the dialog means no page is added.
        /// </summary>
        public void OpenAddBlankPage()
        {
            org.pdfclown.documents.Page lastPage = ImagePages[ImagePages.Count - 1].PdfClownPage;
            var size = DialogService.OpenBlankPageSizeDialog(new System.Windows.Size(lastPage.Size.Width,lastPage.Size.Height));
            if (size.Width != 0 && size.Height != 0)
            {
                // The size is truncated to whole units, so 595.3 by 841.9 becomes 595 by 841.
                AddBlankPage((int)size.Width, (int)size.Height);
            }
        }

        /// <summary>
        /// Non-positive sizes are rejected. The same width and height serve as the page size for
        /// PdfSharp and PDF Clown and as the pixel size of the white preview.
        /// </summary>
        public bool AddBlankPage(int width, int height)
        {
            if (width > 0 && height > 0)
            {
                PdfSharp.Pdf.PdfDocument pdfSharpDocument = new PdfSharp.Pdf.PdfDocument();

                org.pdfclown.files.File pdfClownDocument = new org.pdfclown.files.File();

                PdfSharp.Pdf.PdfPage pdfSharpPage = new PdfSharp.Pdf.PdfPage();
                pdfSharpPage.Width = width;
                pdfSharpPage.Height = height;
                pdfSharpDocument.AddPage(pdfSharpPage);

                org.pdfclown.documents.Page clownPage = new org.pdfclown.documents.Page(pdfClownDocument.Document,
                            new SizeF(width, height));
                pdfClownDocument.Document.Pages.Add(clownPage);

                var bitmapImage = CreateBlankBitmapImage(width, height);

                NewImagePageAdded?.Invoke();

                var imagePage = new ImagePage()
                {
                    PdfPage = pdfSharpDocument.Pages[0],
                    PdfClownPage = pdfClownDocument.Document.Pages[0],
                    Image = bitmapImage
                };

                ImagePages.Add(imagePage);

                UpdateImagePagePosition(imagePage);

                CreateStep(EditorStepType.Add, new ObservableCollection<ImagePage>() { imagePage });
                pdfSharpDocument.Dispose();
                pdfClownDocument.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears a GDI+ bitmap to white, writes it as BMP into memory and loads that into a WPF
        /// BitmapImage with OnLoad. The image therefore keeps its pixels after the memory stream
        /// and the GDI+ bitmap are disposed.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage CreateBlankBitmapImage(int width, int height)
        {
            Bitmap blankBitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(blankBitmap))
            {                
                g.Clear(Color.White);                
            }

            System.Windows.Media.Imaging.BitmapImage blankImage = new System.Windows.Media.Imaging.BitmapImage();
            using (var memory = new MemoryStream())
            {
                blankBitmap.Save(memory, ImageFormat.Bmp);
                blankImage.BeginInit();
                blankImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                blankImage.StreamSource = memory;
                blankImage.EndInit();
            }
            blankBitmap.Dispose();
            return blankImage;            
        }

        /// <summary>
        /// Only pages with a Clown page can be saved. The suggested name comes from the first
        /// document's path and the page's Index, so report.pdf with Index 3 gives
        /// report.anyPDF-3.pdf. PageManager copies the page into a new Clown file, which is saved
        /// with incremental serialization and confirmed by a feedback dialog.
        /// </summary>
        public void SaveIndividualPage(ImagePage imagePage)
        {
            if (imagePage.PdfClownPage != null)
            {                
                var filename = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(Documents[0].Path, ".anyPDF-" + imagePage.Index.ToString()));

                if (!string.IsNullOrWhiteSpace(filename))
                {
                    var file = new org.pdfclown.files.File();
                    var docu = file.Document;
                    docu.Information.Creator = "anyPDF";
                    docu.Information.Producer = "PDFClown";
                    var pageManager = new org.pdfclown.tools.PageManager(docu);

                    var p = imagePage.PdfClownPage;
                    // The rotation is written into the copy in the new file, not into the shared
                    // Clown page, so a later save does not add it again.
                    pageManager.Add(new List<org.pdfclown.documents.Page> { p });
                    docu.Pages[0].Rotation = ConvertDegreesToPdfClownRotation(p.Rotation, imagePage.RotationAngle);

                    file.Save(filename, org.pdfclown.files.SerializationModeEnum.Incremental);

                    DialogService.OpenFeedbackDialog(System.IO.Path.GetFileName(filename) + Language.Instance["FeedbackPdfSaved"], false);
                }
            }
        }

        /// <summary>
        /// Builds a PdfSharp document with the first document's version, title and creator. It adds
        /// the page's PdfSharp page after adding RotationAngle to its Rotate value, then writes the
        /// file next to the first document as &lt;base&gt;.anyPDFEditor.&lt;Index&gt;.pdf without
        /// asking for a name.
        /// </summary>
        public void SaveIndividualPageOld(ImagePage imagePage)
        {
            var document1 = new PdfSharp.Pdf.PdfDocument()
            {
                Version = Documents[0].File.Version,                
                Info = { Title = Documents[0].File.Info.Title, Creator = Documents[0].File.Info.Creator }
            };
            var p = imagePage.PdfPage;
            p.Rotate += imagePage.RotationAngle;
            document1.AddPage(p);

            var renamedFile = System.IO.Path.ChangeExtension(Documents[0].File.FullPath, null) + ".anyPDFEditor." + imagePage.Index.ToString() + ".pdf";

            document1.Save(renamedFile);
        }

        /// <summary>
        /// The page changes its own angle, and the step records only which page turned, so undo
        /// turns it the other way. Batch and replay callers pass false to avoid one step per page.
        /// </summary>
        public bool RotatePageLeft(ImagePage imagePage, bool generateStep = true)
        {
            if (imagePage != null)
            {
                imagePage.rotateLeft();
                if (generateStep)
                {
                    CreateStep(EditorStepType.RotateLeft, new ObservableCollection<ImagePage>() { imagePage });
                }
                return true;
            }
            return false;
        }

        public bool RotatePageRight(ImagePage imagePage, bool generateStep = true)
        {
            if (imagePage != null)
            {
                imagePage.rotateRight();
                if (generateStep)
                {
                    CreateStep(EditorStepType.RotateRight, new ObservableCollection<ImagePage>() { imagePage });
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles the mark rather than setting it, so the same call both marks and unmarks a page.
        /// Undo and redo of a Remove step rely on this by simply calling it again.
        /// </summary>
        public bool DeletePage(ImagePage imagePage, bool generateStep = true)
        {
            if (imagePage != null)
            {
                imagePage.ToBeRemoved = !imagePage.ToBeRemoved;
                if (generateStep)
                {
                    CreateStep(EditorStepType.Remove, new ObservableCollection<ImagePage>() { imagePage });
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns every page without per-page steps, then records one step over ImagePages itself,
        /// so one undo turns them all back. The step holds the live collection, so undo acts on the
        /// pages it contains at the time of undoing.
        /// </summary>
        public void RotateAllPagesLeft()
        {
            for (int i = 0; i < ImagePages.Count; i++)
            {
                RotatePageLeft(ImagePages[i], false);
            }
            CreateStep(EditorStepType.RotateLeft, ImagePages);
        }

        /// <summary>
        /// Same as RotateAllPagesLeft, in the other direction.
        /// </summary>
        public void RotateAllPagesRight()
        {
            for (int i = 0; i < ImagePages.Count; i++)
            {
                RotatePageRight(ImagePages[i], false);
            }
            CreateStep(EditorStepType.RotateRight, ImagePages);
        }

        /// <summary>
        /// Toggles every page, so pages already marked become unmarked. The single step toggles
        /// them all again on undo.
        /// </summary>
        public void DeleteAllPages()
        {
            for (int i = 0; i < ImagePages.Count; i++)
            {
                DeletePage(ImagePages[i], false);
            }
            CreateStep(EditorStepType.Remove, ImagePages);
        }

        /// <summary>
        /// Shows an insert marker and a move effect only when an ImagePage is dragged over a
        /// collection of ImagePages. Otherwise nothing on dropInfo is set.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            ImagePage sourceImagePage = dropInfo.Data as ImagePage;
            ObservableCollection<ImagePage> targetCollection = dropInfo.TargetCollection as ObservableCollection<ImagePage>;

            if (sourceImagePage != null && targetCollection != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// InsertIndex counts gaps in the list as it stands before the page is taken out. Moving
        /// down, taking the page out shifts the target up by one: the page at 1 dropped at gap 4
        /// ends at index 3. Moving up needs no change: from 3 to gap 1 stays 1.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            ImagePage sourceImagePage = dropInfo.Data as ImagePage;
            ObservableCollection<ImagePage> targetCollection = dropInfo.TargetCollection as ObservableCollection<ImagePage>;
            int origIndex = targetCollection.IndexOf(sourceImagePage);
            int insertIndex = dropInfo.InsertIndex;

            if (insertIndex > origIndex)
            {
                insertIndex--;
            }

            MovePage(sourceImagePage, origIndex, insertIndex);
        }

        /// <summary>
        /// The two positions must differ and both lie in range, otherwise nothing changes and false
        /// is returned. After the move every EditorIndex is renumbered. The step stores both
        /// positions so that undo can move the page back.
        /// </summary>
        public bool MovePage(ImagePage imagePage, int oldPosition, int newPosition, bool generateStep = true)
        {
            if (oldPosition != newPosition && oldPosition >= 0 && oldPosition < ImagePages.Count &&
                                              newPosition >= 0 && newPosition < ImagePages.Count)
            {
                ImagePages.Move(oldPosition, newPosition);

                UpdateAllImagePagesPosition();

                if (generateStep)
                {                    
                    CreateStep(EditorStepType.Reorder, new ObservableCollection<ImagePage>() { imagePage }, oldPosition, newPosition);
                    // Tells the undo command to recheck whether it can run, now that a step
                    // exists.
                    UndoCommand.RaiseCanExecuteChanged();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// EditorIndex holds the 1-based position the user typed. A valid, different position moves
        /// the page there. Anything else, such as 9 on a five-page list or the current position,
        /// resets EditorIndex to the page's real position. Always returns true.
        /// </summary>
        public bool MovePageToSpecifiedPosition(ImagePage imagePage)
        {
            int oldPosition = ImagePages.IndexOf(imagePage);
            int newPosition = imagePage.EditorIndex - 1;

            if (oldPosition != newPosition && newPosition >= 0 && newPosition < ImagePages.Count)
            {
                MovePage(imagePage, oldPosition, newPosition);
            }
            else
            {
                UpdateImagePagePosition(imagePage);
            }
            return true;
        }

        /// <summary>
        /// OldPosition and NewPosition matter only for Reorder steps. Other step types leave them
        /// at 0. A new step drops the steps that could be redone.
        /// </summary>
        public void CreateStep(EditorStepType stepType, ObservableCollection<ImagePage> affectedImagePages, int oldPosition = 0, int newPosition = 0)
        {
            // Undo and Redo pass generateStep false and so never reach here, which keeps the redo
            // history intact while it is walked.
            var step = new EditorStep()
            {
                StepType = stepType,
                AffectedImagePages = affectedImagePages,
                OldPosition = oldPosition,
                NewPosition = newPosition
            };
            UndoStairs.Add(step);
            RedoStairs.Clear();
        }

        /// <summary>
        /// Takes the newest step, applies the inverse action to each affected page, then moves the
        /// step to RedoStairs. A rotation is inverted by turning the other way, a removal toggle by
        /// toggling again, and an Add by taking the pages out of ImagePages.
        /// </summary>
        public void Undo()
        {
            if (CanUndo())
            {
                var step = UndoStairs[UndoStairs.Count - 1];

                for (int i = 0; i < step.AffectedImagePages.Count; i++)
                {
                    var imagePage = step.AffectedImagePages[i];

                    switch (step.StepType)
                    {
                        case EditorStepType.Add:
                            { ImagePages.Remove(imagePage); } break;
                        case EditorStepType.RotateLeft:
                            { RotatePageRight(imagePage, false); } break;
                        case EditorStepType.RotateRight:
                            { RotatePageLeft(imagePage, false); } break;
                        case EditorStepType.Remove:
                            { DeletePage(imagePage, false); } break;
                        case EditorStepType.Reorder:
                            {
                                // Moves back from the recorded new position to the old one, so a
                                // step from 1 to 3 is undone by moving index 3 to 1.
                                MovePage(imagePage, step.NewPosition, step.OldPosition, false);
                            }
                            break;
                        default: break;
                    }
                }
                UndoStairs.Remove(step);
                RedoStairs.Add(step);
            }
        }

        /// <summary>
        /// Mirrors Undo: the newest undone step is applied again in its original direction and
        /// moved back to UndoStairs. A redone Add appends its pages at the end of ImagePages.
        /// </summary>
        public void Redo()
        {
            if (CanRedo())
            {
                var step = RedoStairs[RedoStairs.Count - 1];

                for (int i = 0; i < step.AffectedImagePages.Count; i++)
                {
                    var imagePage = step.AffectedImagePages[i];

                    switch (step.StepType)
                    {
                        case EditorStepType.Add:
                            { ImagePages.Add(imagePage); } break;
                        case EditorStepType.RotateLeft:
                            { RotatePageLeft(imagePage, false); } break;
                        case EditorStepType.RotateRight:
                            { RotatePageRight(imagePage, false); } break;
                        case EditorStepType.Remove:
                            { DeletePage(imagePage, false); } break;
                        case EditorStepType.Reorder:
                            {
                                MovePage(imagePage, step.OldPosition, step.NewPosition, false);
                            }
                            break;
                        default: break;
                    }
                }

                RedoStairs.Remove(step);
                UndoStairs.Add(step);
            }
        }

        public bool CanUndo()
        {
            return (UndoStairs.Count > 0);
        }

        public bool CanRedo()
        {
            return (RedoStairs.Count > 0);
        }

        /// <summary>
        /// Returns true as soon as one page is kept and has a Clown page. An editor whose pages are
        /// all marked removed cannot generate.
        /// </summary>
        public bool CanGenerate()
        {
            for (int i = 0; i < ImagePages.Count; i++)
            {
                if (!ImagePages[i].ToBeRemoved && ImagePages[i].PdfClownPage != null)
                {
                    return true;
                }                
            }
            return false;
        }
        
        /// <summary>
        /// The output is built before the saving option is checked. SaveOnSame overwrites the first
        /// document's file. SaveOnNew asks for a name, defaulting to &lt;base&gt;.anyPDF.pdf, and
        /// writes nothing if none is given. Any other option writes nothing and leaves the editor
        /// open.
        /// </summary>
        public void GenerateDocument()
        {
            var savingOption = DialogService.OpenSavingOptionsDialog(null, true);

            var pdfClownDocument = CreatePdfClownDocument();
            var pdfSharpDocument = ConvertPdfClownToPdfSharp(pdfClownDocument);

            ApplyInfoAndProtection(pdfSharpDocument, Documents[0]);

            if (savingOption == SavingOptions.SaveOnSame)
            {
                // The original file is unlocked through PdfTools before it is overwritten at the
                // same path.
                PdfTools.UnlockFile(Documents[0]);

                pdfSharpDocument.Save(Documents[0].Path);

                CleanChangesOnExit();
                EditorCanBeClosed?.Invoke(Documents[0].Path);
            }
            else if (savingOption == SavingOptions.SaveOnNew)
            {
                var customFileName = DialogService.SaveDocumentExplorer(DocumentPathWithSuffix(Documents[0].Path, ".anyPDF"));

                if (!string.IsNullOrWhiteSpace(customFileName))
                {
                    pdfSharpDocument.Save(customFileName);

                    CleanChangesOnExit();

                    EditorCanBeClosed?.Invoke(customFileName);
                }
            }
        }

        /// <summary>
        /// Copies each kept page, in editor order, into a new Clown file via PageManager. The title
        /// comes from the first document.
        /// </summary>
        private org.pdfclown.files.File CreatePdfClownDocument()
        {
            var pdfClownDocument = new org.pdfclown.files.File();
            var doc = pdfClownDocument.Document;
            doc.Information.Title = Documents[0].File.Info.Title;
            doc.Information.Creator = "anyPDF";
            doc.Information.Producer = "PDFClown";
            var pageManager = new org.pdfclown.tools.PageManager(doc);
            for (int i = 0; i < ImagePages.Count; i++)
            {
                var imagePage = ImagePages[i];
                if (!imagePage.ToBeRemoved)
                {
                    // The rotation is added onto the page's current Clown rotation and stored in
                    // the copy just added, so building the document again does not add it twice.
                    pageManager.Add(new List<org.pdfclown.documents.Page> { imagePage.PdfClownPage });
                    doc.Pages[doc.Pages.Count - 1].Rotation = ConvertDegreesToPdfClownRotation(imagePage.PdfClownPage.Rotation, imagePage.RotationAngle);
                }
            }
            return pdfClownDocument;
        }

        /// <summary>
        /// Serialises the Clown file to bytes and reopens them with PdfSharp in Modify mode, so
        /// metadata and security settings can then be set and saved.
        /// </summary>
        private PdfSharp.Pdf.PdfDocument ConvertPdfClownToPdfSharp(org.pdfclown.files.File pdfClownFile)
        {
            using (var stream = new org.pdfclown.bytes.Stream(new MemoryStream()))
            {
                pdfClownFile.Save(stream, org.pdfclown.files.SerializationModeEnum.Incremental);

                using (var memoryStream = new MemoryStream(stream.ToByteArray()))
                {
                    return PdfSharp.Pdf.IO.PdfReader.Open(memoryStream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
                }
            }
        }

        /// <summary>
        /// Copies title, author, subject and keywords from the first document. Protection is
        /// applied only when that document has a non-blank password: the same password becomes both
        /// owner and user password, and each permission is copied from the source file's security
        /// settings.
        /// </summary>
        private void ApplyInfoAndProtection(PdfSharp.Pdf.PdfDocument pdfSharpDocument, Document originalDocument)
        {
            pdfSharpDocument.Info.Creator = "anyPDF";
            pdfSharpDocument.Info.Title = originalDocument.File.Info.Title;
            pdfSharpDocument.Info.Author = originalDocument.File.Info.Author;
            pdfSharpDocument.Info.Subject = originalDocument.File.Info.Subject;
            pdfSharpDocument.Info.Keywords = originalDocument.File.Info.Keywords;

            if (!string.IsNullOrWhiteSpace(originalDocument.Password))
            {
                pdfSharpDocument.SecuritySettings.OwnerPassword = originalDocument.Password;
                pdfSharpDocument.SecuritySettings.UserPassword = originalDocument.Password;
                pdfSharpDocument.SecuritySettings.PermitAnnotations = originalDocument.File.SecuritySettings.PermitAnnotations;
                pdfSharpDocument.SecuritySettings.PermitAssembleDocument = originalDocument.File.SecuritySettings.PermitAssembleDocument;
                pdfSharpDocument.SecuritySettings.PermitExtractContent = originalDocument.File.SecuritySettings.PermitExtractContent;
                pdfSharpDocument.SecuritySettings.PermitFormsFill = originalDocument.File.SecuritySettings.PermitFormsFill;
                pdfSharpDocument.SecuritySettings.PermitFullQualityPrint = originalDocument.File.SecuritySettings.PermitFullQualityPrint;
                pdfSharpDocument.SecuritySettings.PermitModifyDocument = originalDocument.File.SecuritySettings.PermitModifyDocument;
                pdfSharpDocument.SecuritySettings.PermitPrint = originalDocument.File.SecuritySettings.PermitPrint;
            }
        }

        /// <summary>
        /// Writes one image file per kept page into a new subfolder &lt;Name&gt;.anyPDF inside the
        /// chosen folder, encoding the preview as PNG, or as JPEG when asked. File numbers are list
        /// indexes from 0, and removed pages are skipped without renumbering: with index 1 removed,
        /// files -0 and -2 are written. Same-named files are overwritten.
        /// </summary>
        public void GenerateImages(EditorImageFormats imageFormat)
        {
            var folder = DialogService.OpenFolderExplorer(System.IO.Path.GetDirectoryName(Documents[0].Path));

            if (!string.IsNullOrWhiteSpace(folder))
            {
                string newDirectory = System.IO.Path.Combine(folder, Documents[0].Name + ".anyPDF");

                System.IO.Directory.CreateDirectory(newDirectory);

                for (int i = 0; i < ImagePages.Count; i++)
                {
                    var imagePage = ImagePages[i];
                    var finalFileName = newDirectory + "\\" + Documents[0].Name + ".anyPDF-" + i.ToString() + ".png";

                    if (imageFormat == EditorImageFormats.Jpeg)
                    {
                        finalFileName = newDirectory + "\\" + Documents[0].Name + ".anyPDF-" + i.ToString() + ".jpeg";
                    }

                    if (!imagePage.ToBeRemoved)
                    {
                        System.Windows.Media.Imaging.BitmapEncoder encoder = imageFormat == EditorImageFormats.Jpeg
                            ? (System.Windows.Media.Imaging.BitmapEncoder)new System.Windows.Media.Imaging.JpegBitmapEncoder()
                            : new System.Windows.Media.Imaging.PngBitmapEncoder();
                        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(imagePage.Image));
                        using (var filestream = new FileStream(finalFileName, FileMode.Create))
                        {
                            encoder.Save(filestream);
                        }
                    }
                }

                CleanChangesOnExit();

                EditorCanBeClosed?.Invoke(newDirectory);
            }
        }

        /// <summary>
        /// Treats the enum's integer value as degrees, adds the change and wraps the sum into 0 to
        /// 359. For example, 270 plus 180 gives 450 % 360 = 90, and 0 plus -90 gives -90, which the
        /// correction turns into 270.
        /// </summary>
        public org.pdfclown.documents.contents.RotationEnum ConvertDegreesToPdfClownRotation(org.pdfclown.documents.contents.RotationEnum startingRotation, int degreesToAdd)
        {
            int rotation = (((int)startingRotation + degreesToAdd) % 360);
            if (rotation < 0) rotation += 360;
            return (org.pdfclown.documents.contents.RotationEnum)rotation;
        }

        /// <summary>
        /// Builds a Clown file from the kept pages, writing the summed rotation onto each editor
        /// page's own Clown page before copying it. It saves next to the first document's file as
        /// &lt;base&gt;.anyPDF.pdf, with no dialog and no reset of edit state.
        /// </summary>
        public void GenerateDocumentOld()
        {
            var pdfClownDocument = new org.pdfclown.files.File();
            var doc = pdfClownDocument.Document;
            doc.Information.Title = Documents[0].File.Info.Title;
            doc.Information.Creator = "anyPDF";
            var pageManager = new org.pdfclown.tools.PageManager(doc);

            for (int i = 0; i < ImagePages.Count; i++)
            {
                var imagePage = ImagePages[i];
                if (!imagePage.ToBeRemoved)
                {
                    imagePage.PdfClownPage.Rotation = ConvertDegreesToPdfClownRotation(imagePage.PdfClownPage.Rotation, imagePage.RotationAngle);
                    pageManager.Add(new List<org.pdfclown.documents.Page> { imagePage.PdfClownPage});
                }
            }

            var newName = System.IO.Path.ChangeExtension(Documents[0].File.FullPath, null) + ".anyPDF.pdf";
            pdfClownDocument.Save(newName, org.pdfclown.files.SerializationModeEnum.Incremental);
            EditorCanBeClosed?.Invoke(newName);
        }

        /// <summary>
        /// Adds RotationAngle to each kept page's PdfSharp Rotate value and adds those pages to a
        /// new document with the first document's version and title. It saves under the same
        /// &lt;base&gt;.anyPDF.pdf name.
        /// </summary>
        public void GenerateDocumentOldOld()
        {            
            PdfSharp.Pdf.PdfDocument document1 = new PdfSharp.Pdf.PdfDocument();
            document1.Version = Documents[0].File.Version;
            document1.Info.Title = Documents[0].File.Info.Title;
            document1.Info.Creator = "anyPDF";

            for (int i = 0; i < ImagePages.Count; i++)
            {
                var imagePage = ImagePages[i];
                if (!imagePage.ToBeRemoved)
                {
                    var p = imagePage.PdfPage;
                    p.Rotate += imagePage.RotationAngle;
                    document1.AddPage(p);
                }
            }

            var newName = System.IO.Path.ChangeExtension(Documents[0].File.FullPath, null) + ".anyPDF.pdf";

            document1.Save(newName);

            EditorCanBeClosed?.Invoke(newName);
        }

        /// <summary>
        /// Writes the kept previews into a folder named after the first document's file path
        /// without its extension, creating the folder if it is missing. File naming and encoding
        /// match GenerateImages.
        /// </summary>
        public void GenerateImagesOld(EditorImageFormats imageFormat)
        {
            var originalDirectory = System.IO.Path.GetDirectoryName(Documents[0].Path);
            var newDirectory = System.IO.Path.ChangeExtension(Documents[0].File.FullPath, null);

            if (!System.IO.Directory.Exists(newDirectory))
            {
                System.IO.Directory.CreateDirectory(newDirectory);
            }

            for (int i = 0; i < ImagePages.Count; i++)
            {
                var imagePage = ImagePages[i];
                var finalFileName = newDirectory + @"\" + Documents[0].Name + ".anyPDF-" + i.ToString() + ".png";

                if (imageFormat == EditorImageFormats.Jpeg)
                {
                    finalFileName = newDirectory + @"\" + Documents[0].Name + ".anyPDF-" + i.ToString() + ".jpeg";
                }

                if (!imagePage.ToBeRemoved)
                {
                    System.Windows.Media.Imaging.BitmapEncoder encoder = imageFormat == EditorImageFormats.Jpeg
                        ? (System.Windows.Media.Imaging.BitmapEncoder)new System.Windows.Media.Imaging.JpegBitmapEncoder()
                        : new System.Windows.Media.Imaging.PngBitmapEncoder();
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(imagePage.Image));
                    using (var filestream = new FileStream(finalFileName, FileMode.Create))
                    {
                        encoder.Save(filestream);
                    }
                }
            }

            CleanChangesOnExit();

            EditorCanBeClosed?.Invoke(newDirectory);
        }
        
        /// <summary>
        /// Only a confirmed dialog resets edit state and closes the editor. The null path tells
        /// listeners that nothing was written.
        /// </summary>
        public void Exit()
        {
            var confirmed = DialogService.OpenFeedbackDialog(Language.Instance["EditorExitMessage"], true);
            if (confirmed)
            {
                CleanChangesOnExit();
                EditorCanBeClosed?.Invoke(null);
            }
        }

        /// <summary>
        /// Clears each page's rotation angle and removal mark and sets EditorIndex to 0. The undo
        /// and redo histories are left as they are.
        /// </summary>
        public void CleanChangesOnExit()
        {
            for (int i = 0; i < ImagePages.Count; i++)
            {
                var imagePage = ImagePages[i];
                imagePage.RotationAngle = 0;
                imagePage.ToBeRemoved = false;
                imagePage.EditorIndex = 0;
            }
        }
        #endregion
        
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name when a handler is attached.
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
