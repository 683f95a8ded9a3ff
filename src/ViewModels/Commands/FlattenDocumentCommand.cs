/*
 * Enabled only when the parameter is a Document that MainViewModel.CanFlattenDocument accepts;
 * Execute then passes that document to FlattenDocument.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Flattens the form fields of the document given as parameter.
    /// </summary>
    public class FlattenDocumentCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public FlattenDocumentCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // The type test runs first and short-circuits, so CanFlattenDocument never receives
            // null or a non-Document.
            return parameter is Document document && viewModel.CanFlattenDocument(document);
        }

        public override void Execute(object parameter)
        {
            viewModel.FlattenDocument((Document)parameter);
        }
    }
}
