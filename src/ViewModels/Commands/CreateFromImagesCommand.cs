namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Creates a PDF document from images chosen in the file explorer.
    /// </summary>
    public class CreateFromImagesCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public CreateFromImagesCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.CreateDocumentFromImages();
        }
    }
}
