/*
 * Forwards the request to EditorViewModel.Exit and ignores the parameter; the command is never
 * disabled.
 */
namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Leaves the editor after a confirmation.
    /// </summary>
    public class ExitCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public ExitCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Constant true, so no requery can disable the exit button.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.Exit();
        }
    }
}
