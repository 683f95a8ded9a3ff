using anyPDF.Models;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Edits a document's title, author, subject and keywords. The text boxes write straight into
    /// Info, which the caller reads only after Ok.
    /// </summary>
    public partial class DocumentInfoDialog : Window
    {
        private DocumentInfo info;

        public DocumentInfo Info
        {
            get { return info; }
        }

        public DocumentInfoDialog(DocumentInfo documentInfo)
        {
            InitializeComponent();
            info = documentInfo;
            DataContext = info;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
