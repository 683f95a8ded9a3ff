/*
 * Takes its enabled state from FullscreenViewModel.CanGoToPreviousImagePage and moves back with
 * PreviousImagePage; the parameter is ignored.
 */
namespace anyPDF.ViewModels.Commands.FullscreenCommands
{
    /// <summary>
    /// Shows the page before the current one.
    /// </summary>
    public class PreviousImagePageCommand : CommandBase
    {
        private readonly FullscreenViewModel viewModel;

        public PreviousImagePageCommand(FullscreenViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Rechecked on every WPF requery or RaiseCanExecuteChanged, so the button follows the
            // current page.
            return viewModel.CanGoToPreviousImagePage();
        }

        public override void Execute(object parameter)
        {
            viewModel.PreviousImagePage();
        }
    }
}
