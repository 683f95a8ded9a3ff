namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Adds the pages of documents already open in the main window.
    /// </summary>
    public class AddOpenedDocumentsCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public AddOpenedDocumentsCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.AddOpenedDocuments();
        }
    }
}
