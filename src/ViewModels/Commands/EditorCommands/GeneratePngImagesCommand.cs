/*
 * Shares its enabled state with the other generate commands through EditorViewModel.CanGenerate
 * and runs GenerateImages with EditorImageFormats.Png; the parameter is ignored.
 */
using anyPDF.Tools;

namespace anyPDF.ViewModels.Commands.EditorCommands
{
    /// <summary>
    /// Saves the kept pages as PNG images.
    /// </summary>
    public class GeneratePngImagesCommand : CommandBase
    {
        private readonly EditorViewModel viewModel;

        public GeneratePngImagesCommand(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override bool CanExecute(object parameter)
        {
            return viewModel.CanGenerate();
        }

        public override void Execute(object parameter)
        {
            // Only this format argument sets it apart from GenerateJpegImagesCommand.
            viewModel.GenerateImages(EditorImageFormats.Png);
        }
    }
}
