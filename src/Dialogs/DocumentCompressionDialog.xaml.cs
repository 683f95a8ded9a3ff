using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Lets the user pick a compression quality from 10 to 100 in steps of 10 and shows the size
    /// the document would have at that quality.
    /// </summary>
    public partial class DocumentCompressionDialog : Window
    {
        /// <summary>
        /// Slot 0 is the size before compression; slot i the size at quality i * 10.
        /// </summary>
        private readonly long[] sizes;

        /// <summary>
        /// The chosen quality, 10 to 100.
        /// </summary>
        public int Answer
        {
            get { return (int)quality.Value; }
        }

        public DocumentCompressionDialog(string name, long[] sizes)
        {
            InitializeComponent();
            this.sizes = sizes;
            documentName.Text = name;
            originalSize.Text = FormatSize(sizes[0]);
            // Hooked up here, after the sizes are known, because setting the slider's range in XAML
            // already raises ValueChanged.
            quality.ValueChanged += Quality_ValueChanged;
            quality.Value = 50;
        }

        private void Quality_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            compressedSize.Text = FormatSize(sizes[Answer / 10]);
        }

        /// <summary>
        /// Shows a byte count in KB below one MB and in MB from there on, for example "512 KB" or
        /// "3.25 MB".
        /// </summary>
        private static string FormatSize(long bytes)
        {
            if (bytes < 1024 * 1024)
            {
                return (bytes / 1024.0).ToString("0") + " KB";
            }
            return (bytes / (1024.0 * 1024.0)).ToString("0.00") + " MB";
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
