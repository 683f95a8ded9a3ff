/*
 * Routes removal of password protection to the main view model; availability depends on the
 * Document in the command parameter and the view model's check.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Removes the password protection of the document.
    /// </summary>
    public class UnprotectCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public UnprotectCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // The pattern match also names the Document, so CanUnprotectDocument receives it
            // without a second cast.
            return parameter is Document document && viewModel.CanUnprotectDocument(document);
        }

        public override void Execute(object parameter)
        {
            viewModel.UnprotectDocument((Document)parameter);
        }
    }
}
