/*
 * Enables itself from EditorViewModel.CanUndo and calls Undo when run, ignoring the parameter.
 */
namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Undoes the newest editor step.
    /// </summary>
    public class UndoCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public UndoCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Checked again on each WPF requery or RaiseCanExecuteChanged, so the button follows
            // the undo state.
            return viewModel.CanUndo();
        }

        public override void Execute(object parameter)
        {
            viewModel.Undo();
        }
    }
}
