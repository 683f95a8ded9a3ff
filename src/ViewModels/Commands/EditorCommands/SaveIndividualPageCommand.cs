using anyPDF.Models;

namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Saves the page given as parameter as a PDF of its own.
    /// </summary>
    public class SaveIndividualPageCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public SaveIndividualPageCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is ImagePage;
        }

        public override void Execute(object parameter)
        {
            viewModel.SaveIndividualPage((ImagePage)parameter);
        }
    }
}
