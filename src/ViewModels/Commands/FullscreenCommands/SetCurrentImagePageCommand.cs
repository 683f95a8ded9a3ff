/*
 * Lets a bound page item make itself current by passing its ImagePage to
 * FullscreenViewModel.SetCurrentImagePage; null or another type disables the command.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands.FullscreenCommands
{
    /// <summary>
    /// Makes the ImagePage given as parameter the current page.
    /// </summary>
    public class SetCurrentImagePageCommand : CommandBase
    {
        private readonly FullscreenViewModel viewModel;

        public SetCurrentImagePageCommand(FullscreenViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is ImagePage;
        }

        public override void Execute(object parameter)
        {
            // The cast relies on CanExecute having accepted the parameter; any other type makes it
            // throw.
            viewModel.SetCurrentImagePage((ImagePage)parameter);
        }
    }
}
