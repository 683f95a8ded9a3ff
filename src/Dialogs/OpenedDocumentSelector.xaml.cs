using anyPDF.Models;
using System.Collections.ObjectModel;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Lists the open documents with a check box each. A checked box sets the document's
    /// ToBeAddedToEditor, which the caller reads after Add.
    /// </summary>
    public partial class OpenedDocumentSelector : Window
    {
        public OpenedDocumentSelector(ObservableCollection<Document> openedDocuments)
        {
            InitializeComponent();
            DataContext = openedDocuments;
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
