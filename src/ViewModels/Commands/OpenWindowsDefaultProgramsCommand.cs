/*
 * Exposes the main view model's call that opens the Windows default programs settings as a
 * bindable command; the command parameter is ignored.
 */
namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Opens the Windows settings for default programs.
    /// </summary>
    public class OpenWindowsDefaultProgramsCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenWindowsDefaultProgramsCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Always true, so this command never disables the control bound to it.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenWindowsDefaultPrograms();
        }
    }
}
