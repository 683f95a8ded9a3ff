namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Opens the folder given as parameter in the Windows explorer.
    /// </summary>
    public class OpenFolderWithExplorerCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenFolderWithExplorerCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is string;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenFolderWithExplorer((string)parameter);
        }
    }
}
