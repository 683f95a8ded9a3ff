/*
 * Passes a start page action, given as the command parameter, to the main view model's
 * asynchronous handler.
 */
using anyPDF.Tools;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Runs one of the start page's actions.
    /// </summary>
    public class PlaceholderActionCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public PlaceholderActionCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is PlaceholderActions;
        }

        /// <summary>
        /// Because Execute is async void, it returns at the first unfinished await, so the action
        /// may still be running when the caller continues.
        /// </summary>
        public override async void Execute(object parameter)
        {
            await viewModel.DoPlaceholderActionAsync((PlaceholderActions)parameter);
        }
    }
}
