/*
 * Forwards the Document given as parameter to MainViewModel.ExtractImagesFromDocument; CanExecute
 * refuses null and any other type, so the bound control stays disabled.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Saves the images of the document into a folder.
    /// </summary>
    public class ExtractImagesCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public ExtractImagesCommand(MainViewModel viewModel)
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
            viewModel.ExtractImagesFromDocument((Document)parameter);
        }
    }
}
