/*
 * Calls EditorViewModel.RotateAllPagesRight without using the parameter; the command is always
 * enabled, whatever pages the editor holds.
 */
namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Turns every page 90 degrees to the right.
    /// </summary>
    public class RotateAllPagesRightCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public RotateAllPagesRightCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Constant true, so requeries never disable it.
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.RotateAllPagesRight();
        }
    }
}
