using System;
using System.Windows.Input;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Base of the view models' commands. WPF asks CanExecute again whenever it suggests a requery
    /// (after user input); RaiseCanExecuteChanged tells the bound controls at once.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        private EventHandler canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                canExecuteChanged -= value;
            }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
