/*
 * Routes password protection to the main view model, which decides whether the Document given as
 * the command parameter can be protected and then protects it.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Protects the document with a password.
    /// </summary>
    public class ProtectCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public ProtectCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // The type test runs first, so CanProtectDocument is only ever asked about a Document.
            return parameter is Document document && viewModel.CanProtectDocument(document);
        }

        public override void Execute(object parameter)
        {
            viewModel.ProtectDocument((Document)parameter);
        }
    }
}
