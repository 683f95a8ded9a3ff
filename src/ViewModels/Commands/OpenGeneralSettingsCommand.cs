/*
 * Calls MainViewModel.OpenGeneralSettings and ignores the parameter; the command is never
 * disabled.
 */
namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Opens the general settings dialog.
    /// </summary>
    public class OpenGeneralSettingsCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenGeneralSettingsCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Constant true, so requeries never disable the settings button.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenGeneralSettings();
        }
    }
}
