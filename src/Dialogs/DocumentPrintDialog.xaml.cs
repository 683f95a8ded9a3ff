using anyPDF.Models;
using anyPDF.Tools;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Lets the user choose the printer, paper size, copies, page range and colour. On Print the
    /// choices are checked and written into DocumentPrintInfo.
    /// </summary>
    public partial class DocumentPrintDialog : Window
    {
        private readonly DocumentPrintInfo documentPrintInfo = new DocumentPrintInfo();
        private readonly int pageCount;

        public DocumentPrintInfo DocumentPrintInfo
        {
            get { return documentPrintInfo; }
        }

        public DocumentPrintDialog(Document document)
        {
            InitializeComponent();
            pageCount = document.File.PageCount;
            fromPageTextBox.Text = "1";
            toPageTextBox.Text = pageCount.ToString();
            rangeComboBox.ItemsSource = new List<PrintDocumentPageRangeObject>()
            {
                new PrintDocumentPageRangeObject() { Range = PrintDocumentPageRange.All, Name = Tools.Language.Instance["WordAll"] },
                new PrintDocumentPageRangeObject() { Range = PrintDocumentPageRange.Range, Name = Tools.Language.Instance["WordRange"] },
            };
            rangeComboBox.SelectedIndex = 0;
        }

        #region Printers

        /// <summary>
        /// Reads the installed printers on a worker thread, since this can take a while, and then
        /// selects the default printer. Printing stays disabled until then.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string defaultPrinter = null;
            var printers = await Task.Run(() =>
            {
                defaultPrinter = new PrinterSettings().PrinterName;
                return PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            });
            printerComboBox.ItemsSource = printers;
            printerComboBox.SelectedItem = defaultPrinter;
            if (printerComboBox.SelectedIndex < 0 && printers.Count > 0)
            {
                printerComboBox.SelectedIndex = 0;
            }
            loadingText.Visibility = Visibility.Collapsed;
            printButton.IsEnabled = printers.Count > 0;
        }

        /// <summary>
        /// Each printer has its own paper sizes and colour default, so both are read again from the
        /// chosen printer.
        /// </summary>
        private void printerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (printerComboBox.SelectedItem == null)
            {
                return;
            }
            documentPrintInfo.PrinterSettings = new PrinterSettings() { PrinterName = (string)printerComboBox.SelectedItem };
            var defaultPageSettings = documentPrintInfo.PrinterSettings.DefaultPageSettings;
            paperSizeComboBox.ItemsSource = documentPrintInfo.PaperSizes;
            paperSizeComboBox.SelectedItem = documentPrintInfo.PaperSizes.Cast<PaperSize>()
                .FirstOrDefault(paperSize => paperSize.PaperName == defaultPageSettings.PaperSize.PaperName);
            if (paperSizeComboBox.SelectedIndex < 0)
            {
                paperSizeComboBox.SelectedIndex = 0;
            }
            colorCheckBox.IsChecked = defaultPageSettings.Color;
        }

        #endregion

        #region Range and checks

        private void rangeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var range = (PrintDocumentPageRangeObject)rangeComboBox.SelectedItem;
            rangePanel.IsEnabled = range.Range == PrintDocumentPageRange.Range;
        }

        /// <summary>
        /// Returns the error text for the first wrong entry, or null when copies and range are
        /// usable. Copies must be 1 or more; a range must be whole numbers not below 0, start at 1
        /// or later, not end before it starts, and not pass the document's last page.
        /// </summary>
        private string CheckInput(out short copies, out int fromPage, out int toPage)
        {
            fromPage = 0;
            toPage = 0;
            if (!short.TryParse(copiesTextBox.Text, out copies) || copies < 1)
            {
                return Tools.Language.Instance["DialogDocumentPrintErrorCopiesGreaterThanOne"];
            }
            if (!rangePanel.IsEnabled)
            {
                return null;
            }
            if (!int.TryParse(fromPageTextBox.Text, out fromPage) || !int.TryParse(toPageTextBox.Text, out toPage))
            {
                return Tools.Language.Instance["DialogDocumentPrintErrorRangeNotPossible"];
            }
            if (fromPage < 0 || toPage < 0)
            {
                return Tools.Language.Instance["DialogDocumentPrintErrorRangeGreaterThanZero"];
            }
            if (fromPage == 0 || fromPage > toPage)
            {
                return Tools.Language.Instance["DialogDocumentPrintErrorRangeNotPossible"];
            }
            if (toPage > pageCount)
            {
                return Tools.Language.Instance["DialogDocumentPrintError_RangeSmallerThanMax"];
            }
            return null;
        }

        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            string error = CheckInput(out short copies, out int fromPage, out int toPage);
            if (error != null)
            {
                errorText.Text = error;
                return;
            }

            documentPrintInfo.PrinterSettings.Copies = copies;
            if (rangePanel.IsEnabled)
            {
                documentPrintInfo.PrinterSettings.PrintRange = PrintRange.SomePages;
                documentPrintInfo.FromPage = fromPage;
                documentPrintInfo.ToPage = toPage;
            }
            else
            {
                documentPrintInfo.PrinterSettings.PrintRange = PrintRange.AllPages;
            }
            documentPrintInfo.PageSettings = new PageSettings(documentPrintInfo.PrinterSettings)
            {
                PaperSize = (PaperSize)paperSizeComboBox.SelectedItem,
                Color = colorCheckBox.IsChecked == true,
            };
            DialogResult = true;
        }

        #endregion
    }
}
