/*
 * Holds one feedback item for binding: a message text, an optional command and a command path.
 * Each setter stores its value and raises PropertyChanged with its own property name.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace anyPDF.Models
{
    public class FeedbackMessage : INotifyPropertyChanged
    {
        private string message;
        private ICommand command;
        private string commandPath;

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public ICommand Command
        {
            get { return command; }
            set
            {
                command = value;
                OnPropertyChanged(nameof(Command));
            }
        }

        public string CommandPath
        {
            get { return commandPath; }
            set
            {
                commandPath = value;
                OnPropertyChanged(nameof(CommandPath));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on every assignment, even when the new value equals the old one; the
        /// null-conditional call skips it while no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
