using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Attaches the document to a new mail in the mail client.
    /// </summary>
    public class SendDocumentByEmailCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public SendDocumentByEmailCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            viewModel.SendDocumentByEmail((Document)parameter);
        }
    }
}
