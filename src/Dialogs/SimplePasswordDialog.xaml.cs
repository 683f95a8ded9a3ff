using System;
using System.Windows;

namespace anyPDF.Dialogs
{
    /// <summary>
    /// Asks a question and reads the answer from a PasswordBox, so the typed text is not shown.
    /// </summary>
    public partial class SimplePasswordDialog : Window
    {
        public SimplePasswordDialog(string question)
        {
            InitializeComponent();
            this.question.Text = question;
        }

        public string Answer
        {
            get { return answer.Password; }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Focus set before the first render may not apply.
            answer.Focus();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
