using anyPDF.Models;

namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Marks the page given as parameter as deleted, or unmarks it.
    /// </summary>
    public class DeletePageCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public DeletePageCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is ImagePage;
        }

        public override void Execute(object parameter)
        {
            viewModel.DeletePage((ImagePage)parameter);
        }
    }
}
