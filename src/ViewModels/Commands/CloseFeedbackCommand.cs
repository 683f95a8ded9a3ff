/*
 * Passes the FeedbackMessage bound as parameter to MainViewModel.CloseFeedback, so each message's
 * close button removes that message; null or any other object disables the command.
 */
using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Removes the feedback message given as parameter.
    /// </summary>
    public class CloseFeedbackCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public CloseFeedbackCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is FeedbackMessage;
        }

        public override void Execute(object parameter)
        {
            // The cast relies on CanExecute having accepted the parameter; another type makes it
            // throw.
            viewModel.CloseFeedback((FeedbackMessage)parameter);
        }
    }
}
