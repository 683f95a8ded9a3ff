namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Opens the PDF document whose path is given as parameter.
    /// </summary>
    public class OpenDocumentCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenDocumentCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is string;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenDocumentAndNavigate((string)parameter);
        }
    }
}
