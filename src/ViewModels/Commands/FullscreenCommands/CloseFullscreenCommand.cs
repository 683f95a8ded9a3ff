/*
 * Calls FullscreenViewModel.CloseFullscreen and ignores the parameter; the command is never
 * disabled.
 */
namespace anyPDF.ViewModels.Commands.FullscreenCommands
{
    /// <summary>
    /// Leaves the fullscreen view.
    /// </summary>
    public class CloseFullscreenCommand : CommandBase
    {
        private readonly FullscreenViewModel viewModel;

        public CloseFullscreenCommand(FullscreenViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Constant true, so requeries never disable the close button.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.CloseFullscreen();
        }
    }
}
