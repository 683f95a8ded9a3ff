using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Opens the page editor with the document given as parameter.
    /// </summary>
    public class OpenEditorCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public OpenEditorCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenEditor((Document)parameter);
        }
    }
}
