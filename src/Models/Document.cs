/*
 * Represents one opened PDF. It holds a PdfSharp document, a FileStream, a PDF Clown file, a name,
 * two passwords, a path, and the rendered ImagePage list with a current page. AddImagePage
 * subscribes to each page's PropertyChanged, so when a page reports "AnyFieldValueChanged" the
 * document sets AnyFieldValueInAnyPageChanged, which raises its own notification for bindings.
 * Only ToBeAddedToEditor and AnyFieldValueInAnyPageChanged notify; every other setter just stores
 * its value. DocumentInfo is a separate plain holder for name, title, author, subject and
 * keywords, with no change notifications.
 */
using anyPDF.Tools;
using PdfSharp.Pdf;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;


namespace anyPDF.Models
{
    public class Document : INotifyPropertyChanged
    {
        private PdfDocument file;
        private FileStream actualFile;
        private org.pdfclown.files.File pdfClownFile;
        private string name;
        private string password;
        private string userPassword;
        private string path;
        private ObservableCollection<ImagePage> imagePages;
        private ImagePage currentImagePage;
        private bool toBeAddedToEditor;
        private bool anyFieldValueInAnyPageChanged;





        public PdfDocument File
        {
            get { return file; }
            set { file = value; }
        }
        public FileStream ActualFile
        {
            get { return actualFile; }
            set { actualFile = value; }
        }
        public org.pdfclown.files.File PdfClownFile
        {
            get { return pdfClownFile; }
            set { pdfClownFile = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public string UserPassword
        {
            get { return userPassword; }
            set { userPassword = value; }
        }
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        /// <summary>
        /// Assigning a new collection here does not subscribe to its pages, and pages added
        /// straight to the collection are not watched either; only AddImagePage wires the
        /// field-change flag.
        /// </summary>
        public ObservableCollection<ImagePage> ImagePages
        {
            get { return imagePages; }
            set { imagePages = value; }
        }
        public ImagePage CurrentImagePage
        {
            get { return currentImagePage; }
            set { currentImagePage = value; }
        }

        public bool ToBeAddedToEditor
        {
            get { return toBeAddedToEditor; }
            set
            {
                toBeAddedToEditor = value;
                OnPropertyChanged("ToBeAddedToEditor");
            }
        }
        public bool AnyFieldValueInAnyPageChanged
        {
            get { return anyFieldValueInAnyPageChanged; }
            set
            {
                // Raises the notification on every assignment, even when the value is already
                // true, so each page field change re-notifies listeners.
                anyFieldValueInAnyPageChanged = value;
                OnPropertyChanged("AnyFieldValueInAnyPageChanged");
            }
        }


        /// <summary>
        /// Throws while File is null. A document counts as having form fields only when its
        /// catalog has an AcroForm.
        /// </summary>
        public bool HasPdfFields
        {
            get { return this.File.Internals.Catalog.Elements.GetDictionary("/AcroForm") != null; }
        }





        /// <summary>
        /// Starts with an empty collection so AddImagePage can add pages at once without a null
        /// check.
        /// </summary>
        public Document()
        {
            imagePages = new ObservableCollection<ImagePage>();
        }


        public void AddImagePage(ImagePage imagePage)
        {
            // The subscription is made once per call, so adding the same page twice makes its
            // events set the flag, and raise the notification, twice.
            imagePage.PropertyChanged += OnPagePropertyChanged;
            this.ImagePages.Add(imagePage);
        }
        /// <summary>
        /// The sender is ignored, so the flag records that some page changed but not which one.
        /// </summary>
        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an "AnyFieldValueChanged" notification from a page sets the flag. Nothing here clears it
            // again.
            if (e.PropertyName == "AnyFieldValueChanged")
                this.AnyFieldValueInAnyPageChanged = true;
        }




        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies with this document as sender and the given name; nothing is raised when there
        /// are no subscribers.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }


    /// <summary>
    /// Holds descriptive metadata as plain strings; none of its setters raise change notifications.
    /// </summary>
    public class DocumentInfo
    {
        private string name;
        private string title;
        private string author;
        private string subject;
        private string keywords;


        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string Keywords
        {
            get { return keywords; }
            set { keywords = value; }
        }
    }
}
