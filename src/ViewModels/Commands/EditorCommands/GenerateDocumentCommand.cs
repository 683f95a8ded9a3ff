/*
 * Asks EditorViewModel.CanGenerate whether the command is enabled and calls GenerateDocument when
 * run; both ignore the parameter.
 */
namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Saves the kept pages as a PDF document.
    /// </summary>
    public class GenerateDocumentCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public GenerateDocumentCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            // Checked again on each WPF requery or RaiseCanExecuteChanged, so the button follows
            // the editor's state.
            return viewModel.CanGenerate();
        }

        public override void Execute(object parameter)
        {
            viewModel.GenerateDocument();
        }
    }
}
