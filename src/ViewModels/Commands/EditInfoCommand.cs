using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Edits the title, author, subject and keywords of the document.
    /// </summary>
    public class EditInfoCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public EditInfoCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            viewModel.EditDocumentInfo((Document)parameter);
        }
    }
}
