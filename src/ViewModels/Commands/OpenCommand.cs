namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Opens one or more PDF documents chosen in the file explorer.
    /// </summary>
    public class OpenCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenMultipleDocuments();
        }
    }
}
