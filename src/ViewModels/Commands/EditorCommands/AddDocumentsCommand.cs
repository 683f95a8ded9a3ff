namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Adds the pages of PDF documents chosen in the file explorer.
    /// </summary>
    public class AddDocumentsCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public AddDocumentsCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override async void Execute(object parameter)
        {
            await viewModel.AddOtherDocuments();
        }
    }
}
