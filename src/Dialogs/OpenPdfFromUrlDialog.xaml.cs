using anyPDF.ViewModels;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Non-modal: shows a PDF's URL sent by another program and, on Ok, lets the main view model
    /// download and open it. It sets no DialogResult, since it is opened with Show.
    /// </summary>
    public partial class OpenPdfFromUrlDialog : Window
    {
        private readonly MainViewModel mainViewModel;
        private readonly string pdfUrl;

        public OpenPdfFromUrlDialog(MainViewModel mainViewModel, string url)
        {
            InitializeComponent();
            this.mainViewModel = mainViewModel;
            pdfUrl = url;
            this.url.Text = url;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            mainViewModel.ProcessPdfFromUrl(pdfUrl);
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // IsCancel closes a window only when it is shown modally.
            Close();
        }
    }
}
