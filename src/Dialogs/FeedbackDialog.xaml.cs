using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Shows a message with an Ok button and, when asked for, a Cancel button.
    /// </summary>
    public partial class FeedbackDialog : Window
    {
        public FeedbackDialog(string message, bool showCancelButton)
        {
            InitializeComponent();
            this.message.Text = message;
            cancelButton.Visibility = showCancelButton ? Visibility.Visible : Visibility.Collapsed;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is an IsCancel button, which closes the dialog with a false result by itself.
            DialogResult = true;
        }
    }
}
