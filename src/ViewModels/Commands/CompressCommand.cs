/*
 * Hands the Document given as parameter to MainViewModel.CompressDocument; CanExecute is false for
 * null or anything that is not a Document, so bound buttons stay disabled.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Compresses the images of the document.
    /// </summary>
    public class CompressCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public CompressCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            // The cast throws for any parameter CanExecute would refuse.
            viewModel.CompressDocument((Document)parameter);
        }
    }
}
