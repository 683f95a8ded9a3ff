/*
 * Passes the Document given as parameter to MainViewModel.OpenFullscreen; CanExecute refuses null
 * and other types, which keeps the bound control disabled.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Shows the document in fullscreen.
    /// </summary>
    public class OpenFullscreenCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenFullscreenCommand(MainViewModel viewModel)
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
            viewModel.OpenFullscreen((Document)parameter);
        }
    }
}
