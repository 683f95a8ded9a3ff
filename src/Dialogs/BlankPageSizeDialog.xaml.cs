using anyPDF.Models;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Interaction logic for BlankPageSizeDialog.xaml
    /// </summary>
    public partial class BlankPageSizeDialog : Window
    {
        /// <summary>
        /// PropertyChanged is declared here, but the class does not implement
        /// INotifyPropertyChanged, so WPF bindings do not listen to it.
        /// </summary>
        private Size selectedSize;
        private int selectedWidth;
        private int selectedHeight;
        BitmapImage blankImage;
        public event PropertyChangedEventHandler PropertyChanged;

        public Size SelectedSize
        {
            get { return selectedSize; }
            set { selectedSize = value; }
        }
        public int SelectedWidth
        {
            get { return selectedWidth; }
            set { selectedWidth = value; }
        }
        public int SelectedHeight
        {
            get { return selectedHeight; }
            set { selectedHeight = value; }
        }

        public BitmapImage BlankImage
        {
            get { return blankImage; }
            set
            {
                blankImage = value;
                OnPropertyChanged(nameof(BlankImage));
            }
        }
        /// <summary>
        /// Width and height are truncated to whole numbers. For example, 595.5 becomes 595.
        /// </summary>
        public BlankPageSizeDialog(Size defaultSize)
        {
            InitializeComponent();
            SelectedSize = defaultSize;
            SelectedWidth = (int)defaultSize.Width;
            SelectedHeight = (int)defaultSize.Height;
            // Runs before DataContext is set, so the first binding already finds a preview image.
            GenerateBlankImage();
            DataContext = this;
        }
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Verhindert das whitespace Zeichen in die Textbox gelangt
            e.Handled = (e.Key == Key.Space);
        }
        /// <summary>
        /// Rejects any input that contains a non-digit character.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Regex zum Überprüfen, ob der eingegebene Text eine Zahl ist
            Regex regex = new Regex("[^0-9]+");
            bool hasNonDigit = regex.IsMatch(e.Text);
            // Überprüfen, ob bereits 3 Ziffern in der Textbox eingegeben wurden            
            bool isFull = ((TextBox)sender).Text.Length > 3;
            // Wenn die eingegebene Zeichenfolge nicht aus Ziffern besteht, markiere das Ereignis als behandelt
            e.Handled = hasNonDigit || isFull;
        }

        /// <summary>
        /// The binding updates on every keystroke, so the preview is rebuilt from the current width
        /// and height.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            GenerateBlankImage();
            // Set directly as well, since BlankImage's notification does not reach the binding.
            ImageElement.Source = BlankImage;
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            // The result is built only from the width and height typed in. Callers read
            // SelectedSize after DialogResult is true.
            SelectedSize = new Size(SelectedWidth, SelectedHeight);
            DialogResult = true;
        }

        /// <summary>
        /// Draws a white bitmap at the chosen size in pixels and turns it into a WPF image. A width
        /// or height of 0 has no bitmap, so the last preview stays.
        /// </summary>
        private void GenerateBlankImage()
        {
            if (SelectedWidth <= 0 || SelectedHeight <= 0) return;
            var canvasBitmap = new System.Drawing.Bitmap(SelectedWidth, SelectedHeight);
            using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(canvasBitmap))
            {
                gfx.Clear(System.Drawing.Color.White);
            }

            var bitmapImage = new BitmapImage();
            using (var memory = new System.IO.MemoryStream())
            {
                canvasBitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                bitmapImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays usable after
                // the stream is disposed.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
            }
            canvasBitmap.Dispose();
            BlankImage = bitmapImage;
        }
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
