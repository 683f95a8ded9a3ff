/*
 * Calls FullscreenViewModel.ToggleOnePageMode and ignores the parameter; the command is always
 * enabled.
 */
namespace anyPDF.ViewModels.Commands.FullscreenCommands
{
    /// <summary>
    /// Switches one-page mode on or off.
    /// </summary>
    public class ToggleOnePageModeCommand : CommandBase
    {
        private readonly FullscreenViewModel viewModel;

        public ToggleOnePageModeCommand(FullscreenViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Constant true, so requeries never disable the toggle.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.ToggleOnePageMode();
        }
    }
}
