using anyPDF.Models;

namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Moves the page given as parameter to the number typed in its box.
    /// </summary>
    public class MovePageCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public MovePageCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is ImagePage;
        }

        public override void Execute(object parameter)
        {
            viewModel.MovePageToSpecifiedPosition((ImagePage)parameter);
        }
    }
}
