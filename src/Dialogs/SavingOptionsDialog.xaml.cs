using anyPDF.Tools;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Asks whether a change is saved on the same document or in a new one. Cancel is offered only
    /// when asked for.
    /// </summary>
    public partial class SavingOptionsDialog : Window
    {
        private SavingOptions selectedSavingOption = SavingOptions.DoNotSave;

        public SavingOptions SelectedSavingOption
        {
            get { return selectedSavingOption; }
        }

        public SavingOptionsDialog(string message, bool showCancelButton)
        {
            InitializeComponent();
            this.message.Text = message;
            cancelButton.Visibility = showCancelButton ? Visibility.Visible : Visibility.Collapsed;
        }

        private void sameDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            selectedSavingOption = SavingOptions.SaveOnSame;
            DialogResult = true;
        }

        private void newDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            selectedSavingOption = SavingOptions.SaveOnNew;
            DialogResult = true;
        }
    }
}
