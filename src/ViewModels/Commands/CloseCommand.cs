/*
 * Lets a bound control close a Document by passing it to MainViewModel.CloseDocument; a null or
 * non-Document parameter keeps the command disabled.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Closes the document given as parameter.
    /// </summary>
    public class CloseCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public CloseCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            // The unchecked cast relies on CanExecute having accepted the parameter; any other
            // type makes it throw.
            viewModel.CloseDocument((Document)parameter);
        }
    }
}
