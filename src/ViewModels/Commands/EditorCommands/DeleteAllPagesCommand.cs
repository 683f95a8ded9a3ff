/*
 * Calls EditorViewModel.DeleteAllPages and ignores the parameter; CanExecute is constant, so bound
 * controls are never disabled by this command.
 */
namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Marks every page as deleted, or unmarks it.
    /// </summary>
    public class DeleteAllPagesCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public DeleteAllPagesCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Constant true, so requeries and RaiseCanExecuteChanged never change this command's
            // state.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.DeleteAllPages();
        }
    }
}
