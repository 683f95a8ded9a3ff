/*
 * Prompts for one line of text: the constructor fills the question label and preset answer,
 * rendering selects and focuses that answer, OK sets DialogResult to true, and Answer reads the
 * text box.
 */
using System;
using System.Windows;

namespace anyPDF
{
    /// <summary>
    /// Interaction logic for SimpleInputDialog.xaml
    /// </summary>
    public partial class SimpleInputDialog : Window
    {
        public SimpleInputDialog(string question, string answer = "")
        {
            InitializeComponent();
            this.question.Content = question;
            this.answer.Text = answer;
        }

        /// <summary>
        /// Selecting all the preset text means the first keystroke replaces it.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            answer.SelectAll();
            answer.Focus();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public string Answer
        {
            get { return answer.Text; }
        }
    }
}
