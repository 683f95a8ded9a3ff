/*
 * Exposes the print dialog's printer settings, page settings and paper sizes to bindings. Setting
 * PrinterSettings also takes that printer's PaperSizes collection and raises notifications for
 * both properties. FromPage and ToPage read and write straight through the current
 * PrinterSettings, so PrinterSettings must be assigned before either is used.
 */
using System.ComponentModel;
using System.Drawing.Printing;


namespace anyPDF.Models
{
    /// <summary>
    /// The print dialog's choices; bindings follow their changes through INotifyPropertyChanged.
    /// </summary>
    public class DocumentPrintInfo : INotifyPropertyChanged
    {
        private PrinterSettings printerSettings;
        private PageSettings pageSettings;
        private PrinterSettings.PaperSizeCollection paperSizes;


        public PrinterSettings PrinterSettings
        {
            get
            {
                return printerSettings;
            }
            set
            {
                printerSettings = value;
                OnPropertyChanged(@"PrinterSettings");

                // A null value throws here, after the field has already changed and the
                // "PrinterSettings" notification has already gone out.
                paperSizes = printerSettings.PaperSizes;
                OnPropertyChanged(@"PaperSizes");

            }
        }
        public PageSettings PageSettings
        {
            get
            {
                return pageSettings;
            }
            set
            {
                pageSettings = value;
                OnPropertyChanged(@"PageSettings");
            }
        }
        /// <summary>
        /// Read-only; it is refreshed only when PrinterSettings is assigned, so it stays in step
        /// with the printer chosen there.
        /// </summary>
        public PrinterSettings.PaperSizeCollection PaperSizes
        {
            get
            {
                return paperSizes;
            }
        }
        public int FromPage
        {
            // Throws while PrinterSettings is still unset, because the value lives on that object
            // rather than in a field here.
            get { return printerSettings.FromPage; }
            set
            {
                printerSettings.FromPage = value;
                OnPropertyChanged(@"FromPage");
            }
        }
        public int ToPage
        {
            get { return printerSettings.ToPage; }
            set
            {
                printerSettings.ToPage = value;
                OnPropertyChanged(@"ToPage");
            }
        }





        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
