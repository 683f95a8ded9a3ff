namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Adds images chosen in the file explorer as pages.
    /// </summary>
    public class AddImagesCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public AddImagesCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            viewModel.OpenAddImages();
        }
    }
}
