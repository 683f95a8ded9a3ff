/*
 * Shares its enabled state with the other generate commands through EditorViewModel.CanGenerate
 * and runs GenerateImages with EditorImageFormats.Jpeg; the parameter is ignored.
 */
using anyPDF.Tools;

namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Saves the kept pages as JPEG images.
    /// </summary>
    public class GenerateJpegImagesCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public GenerateJpegImagesCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return viewModel.CanGenerate();
        }

        public override void Execute(object parameter)
        {
            // Only this format argument sets it apart from GeneratePngImagesCommand.
            viewModel.GenerateImages(EditorImageFormats.Jpeg);
        }
    }
}
