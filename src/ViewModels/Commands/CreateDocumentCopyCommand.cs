/*
 * Passes the Document bound as parameter to MainViewModel.CreateDocumentCopy; the command is
 * enabled only while that parameter is a non-null Document.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Saves a copy of the document given as parameter.
    /// </summary>
    public class CreateDocumentCopyCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public CreateDocumentCopyCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            // Casting without a check relies on CanExecute having accepted the parameter.
            viewModel.CreateDocumentCopy((Document)parameter);
        }
    }
}
