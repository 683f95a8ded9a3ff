/*
 * Connects the field revert action to the main view model, passing the Document from the command
 * parameter to both the check and the action.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Puts the file's form field values back into the edited fields.
    /// </summary>
    public class RevertFieldChangesCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public RevertFieldChangesCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Enabled only when both hold: the parameter is a Document and the view model allows
            // reverting it; null or any other object disables the command.
            return parameter is Document document && viewModel.CanRevertFieldChanges(document);
        }

        public override void Execute(object parameter)
        {
            viewModel.RevertFieldChanges((Document)parameter);
        }
    }
}
