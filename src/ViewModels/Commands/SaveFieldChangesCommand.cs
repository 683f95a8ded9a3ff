/*
 * Binds saving of edited form fields to the main view model; the view model decides whether the
 * Document given as the parameter has changes to write.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Writes the edited form field values into the document's file.
    /// </summary>
    public class SaveFieldChangesCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public SaveFieldChangesCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // && stops at the type test, so CanSaveFieldChanges sees only Document values and a
            // null parameter leaves the command disabled.
            return parameter is Document document && viewModel.CanSaveFieldChanges(document);
        }

        public override void Execute(object parameter)
        {
            viewModel.SaveFieldChanges((Document)parameter);
        }
    }
}
