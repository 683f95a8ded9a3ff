using anyPDF.Tools;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Asks a question with Yes, No and Cancel. Every button closes with a true result, so the
    /// caller reads the choice from SelectedInput.
    /// </summary>
    public partial class TripleInputDialog : Window
    {
        private TripleInput selectedInput = TripleInput.Cancel;

        public TripleInput SelectedInput
        {
            get { return selectedInput; }
        }

        public TripleInputDialog(string message)
        {
            InitializeComponent();
            this.message.Text = message;
        }

        private void Choose(TripleInput input)
        {
            selectedInput = input;
            DialogResult = true;
        }

        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(TripleInput.Yes);
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(TripleInput.No);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(TripleInput.Cancel);
        }
    }
}
