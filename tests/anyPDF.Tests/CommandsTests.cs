/*
 * Checks when the commands of the main window's view model and of the page editor report that they
 * can run, by driving each into a state and asserting on CanExecute. xUnit builds a new instance
 * of the class for each fact, so every test starts with its own folder and a MainViewModel with no
 * document open. The main view model's document commands take the document as their parameter. The
 * editor's commands depend on its recorded steps and on which pages remain.
 */
using anyPDF.Models;
using anyPDF.Tools;
using anyPDF.ViewModels;
using System.IO;
using Xunit;

namespace anyPDF.Tests
{
    /// <summary>
    /// The CanExecute rules the main window's and the editor's buttons follow.
    /// </summary>
    public class CommandsTests
    {
        private readonly string folder = TestFiles.NewFolder();
        private readonly MainViewModel viewModel = new MainViewModel();

        [Fact]
        public void DocumentCommands_NeedADocument()
        {
            // With nothing opened, Close, OpenEditor and SaveFieldChanges are expected to be off,
            // while Open stays on so a first document can still be loaded.
            Assert.False(viewModel.CloseCommand.CanExecute(null));
            Assert.False(viewModel.OpenEditorCommand.CanExecute(null));
            Assert.False(viewModel.SaveFieldChangesCommand.CanExecute(null));
            Assert.True(viewModel.OpenCommand.CanExecute(null));
            // The placeholder command is expected to accept the OpenDocuments action but refuse a
            // null parameter.
            Assert.True(viewModel.PlaceholderActionCommand.CanExecute(PlaceholderActions.OpenDocuments));
            Assert.False(viewModel.PlaceholderActionCommand.CanExecute(null));
        }

        [Fact]
        public void FieldCommands_FollowPendingFieldChangesAndForm()
        {
            // Both files are opened into the same view model. The number given to Plain is a page
            // width in points, so this one is a single 200-point page with no fields.
            Document form = TestFiles.OpenWithPages(viewModel, TestFiles.Form(folder));
            Document plain = TestFiles.OpenWithPages(viewModel, TestFiles.Plain(folder, 200));

            // Before any edit there is nothing to save or revert. Writing "Bob" into the first
            // field of the first page is expected to turn both commands on.
            Assert.False(viewModel.SaveFieldChangesCommand.CanExecute(form));
            Assert.False(viewModel.RevertFieldChangesCommand.CanExecute(form));
            form.ImagePages[0].PdfFields[0].ValueText = "Bob";
            Assert.True(viewModel.SaveFieldChangesCommand.CanExecute(form));
            Assert.True(viewModel.RevertFieldChangesCommand.CanExecute(form));

            // Flattening is expected only for a document that has form fields: on for the form,
            // off for the plain file.
            Assert.True(viewModel.FlattenDocumentCommand.CanExecute(form));
            Assert.False(viewModel.FlattenDocumentCommand.CanExecute(plain));
        }

        [Fact]
        public void ProtectionCommands_FollowTheStoredPassword()
        {
            // These documents are built directly rather than opened, so only their Password value
            // can decide which of Protect and Unprotect is on.
            var plain = new Document() { Password = "" };
            var protectedDocument = new Document() { Password = "owner" };

            Assert.True(viewModel.ProtectCommand.CanExecute(plain));
            Assert.False(viewModel.UnprotectCommand.CanExecute(plain));
            Assert.False(viewModel.ProtectCommand.CanExecute(protectedDocument));
            Assert.True(viewModel.UnprotectCommand.CanExecute(protectedDocument));
        }

        [Fact]
        public void EditorCommands_UndoRedoAndSaveFollowTheSteps()
        {
            // The PDF Clown file copies the whole stream into bytes as it is read, and each page
            // keeps those bytes. The editor's two pages can therefore be used without keeping the
            // stream around.
            var clownFile = new org.pdfclown.files.File(new org.pdfclown.bytes.Stream(File.OpenRead(TestFiles.Plain(folder, 200, 300))));
            var editor = new EditorViewModel(viewModel.Documents);
            editor.ImagePages.Add(new ImagePage() { PdfClownPage = clownFile.Document.Pages[0] });
            editor.ImagePages.Add(new ImagePage() { PdfClownPage = clownFile.Document.Pages[1] });

            // With no steps recorded, Undo is off, and rotating is off with a null parameter. One
            // rotation records a step: Undo turns on, and Redo stays off until that step is
            // undone.
            Assert.False(editor.UndoCommand.CanExecute(null));
            Assert.False(editor.RotatePageLeftCommand.CanExecute(null));
            editor.RotatePageLeftCommand.Execute(editor.ImagePages[0]);
            Assert.True(editor.UndoCommand.CanExecute(null));
            Assert.False(editor.RedoCommand.CanExecute(null));
            editor.UndoCommand.Execute(null);
            Assert.True(editor.RedoCommand.CanExecute(null));

            // Generating is on while pages are kept. Once DeleteAllPages has marked every page,
            // neither the PDF nor the PNG output is expected to be possible.
            Assert.True(editor.GenerateDocumentCommand.CanExecute(null));
            editor.DeleteAllPagesCommand.Execute(null);
            Assert.False(editor.GenerateDocumentCommand.CanExecute(null));
            Assert.False(editor.GeneratePngImagesCommand.CanExecute(null));
        }
    }
}
