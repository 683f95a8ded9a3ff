namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Adds a blank page of a size chosen in a dialog.
    /// </summary>
    public class AddBlankPageCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public AddBlankPageCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenAddBlankPage();
        }
    }
}
