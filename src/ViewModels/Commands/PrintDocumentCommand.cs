using anyPDF.Models;

namespace anyPDF.ViewModels.Commands
{
    /// <summary>
    /// Prints the document with the settings chosen in the print dialog.
    /// </summary>
    public class PrintDocumentCommand : CommandBase
    {
        private readonly MainViewModel viewModel;

        public PrintDocumentCommand(MainViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is Document;
        }

        public override void Execute(object parameter)
        {
            viewModel.PrintDocument((Document)parameter);
        }
    }
}
