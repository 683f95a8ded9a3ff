/*
 * Passes the ImagePage bound as parameter to EditorViewModel.RotatePageRight, so each page's
 * button turns only that page; null or another type disables the command.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Turns the page given as parameter 90 degrees to the right.
    /// </summary>
    public class RotatePageRightCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public RotatePageRightCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is ImagePage;
        }

        public override void Execute(object parameter)
        {
            // The cast depends on CanExecute having accepted the parameter.
            viewModel.RotatePageRight((ImagePage)parameter);
        }
    }
}
