/*
 * Enables itself from EditorViewModel.CanRedo and calls Redo when run, ignoring the parameter.
 */
namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Redoes the newest undone editor step.
    /// </summary>
    public class RedoCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public RedoCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Checked again on each WPF requery or RaiseCanExecuteChanged, so the button follows
            // the redo state.
            return viewModel.CanRedo();
        }

        public override void Execute(object parameter)
        {
            viewModel.Redo();
        }
    }
}
