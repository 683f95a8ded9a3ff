/*
 * Takes its enabled state from FullscreenViewModel.CanGoToNextImagePage and moves forward with
 * NextImagePage; the parameter is ignored.
 */
namespace anyPDF.ViewModels.Commands.FullscreenCommands
{
    /// <summary>
    /// Shows the page after the current one.
    /// </summary>
    public class NextImagePageCommand : CommandBase
    {
        private readonly FullscreenViewModel viewModel;

        public NextImagePageCommand(FullscreenViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Rechecked on every WPF requery or RaiseCanExecuteChanged, so the button follows the
            // current page.
            return viewModel.CanGoToNextImagePage();
        }

        public override void Execute(object parameter)
        {
            viewModel.NextImagePage();
        }
    }
}
