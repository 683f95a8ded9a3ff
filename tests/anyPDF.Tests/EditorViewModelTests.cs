/*
 * Drives the page editor's commands as its view would, on a three-page document. It checks
 * rotation, deletion marks, moves by typed number, and undo and redo of each step. It then builds
 * the PDF the editor would save by calling its two private building methods through reflection.
 * xUnit builds a fresh instance per fact, so each test starts from an unedited editor with no
 * steps.
 */
using anyPDF.Models;
using anyPDF.Tools;
using anyPDF.ViewModels;
using PdfSharp.Pdf;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace anyPDF.Tests
{
    /// <summary>
    /// The page editor's steps through its commands, as its view calls them, and the PDF it saves.
    /// </summary>
    public class EditorViewModelTests
    {
        private readonly string folder = TestFiles.NewFolder();
        private readonly MainViewModel mainViewModel = new MainViewModel();
        private readonly EditorViewModel editor;

        public EditorViewModelTests()
        {
            // Pages 200, 300 and 400 points wide, so each can be told apart in the saved PDF.
            Document document = TestFiles.OpenWithPages(mainViewModel, TestFiles.Plain(folder, 200, 300, 400));
            editor = new EditorViewModel(mainViewModel.Documents);
            AddPages(document);
        }

        /// <summary>
        /// What AddDocumentAndPagesToEditor does for the first document, without handing on each
        /// page's picture (a WPF type, which does not load here).
        /// </summary>
        private void AddPages(Document document)
        {
            // The file's bytes are read into a MemoryStream for PDF Clown. Index is the page's
            // 0-based place in the document, and EditorIndex is the 1-based position shown in the
            // editor.
            editor.Documents.Add(document);
            var clownFile = new org.pdfclown.files.File(new org.pdfclown.bytes.Stream(new MemoryStream(File.ReadAllBytes(document.Path))));
            for (int i = 0; i < document.ImagePages.Count; i++)
            {
                editor.ImagePages.Add(new ImagePage() { Index = i, EditorIndex = i + 1, PdfClownPage = clownFile.Document.Pages[i] });
            }
        }

        /// <summary>
        /// Gives the page at the current position in the editor's list, so after a move it refers
        /// to whichever page now sits there.
        /// </summary>
        private ImagePage Page(int position) => editor.ImagePages[position];

        [Fact]
        public void Rotate_OneAndAll_UndoAndRedo()
        {
            // Right gives the first page 90, and all-left takes 90 from each, giving 0, -90 and
            // -90. The first undo reverts the whole all-pages step at once.
            editor.RotatePageRightCommand.Execute(Page(0));
            editor.RotateAllPagesLeftCommand.Execute(null);
            Assert.Equal(new[] { 0, -90, -90 }, editor.ImagePages.Select(page => page.RotationAngle));

            editor.UndoCommand.Execute(null);
            Assert.Equal(new[] { 90, 0, 0 }, editor.ImagePages.Select(page => page.RotationAngle));
            editor.UndoCommand.Execute(null);
            Assert.Equal(0, Page(0).RotationAngle);
            editor.RedoCommand.Execute(null);
            Assert.Equal(90, Page(0).RotationAngle);

            // A new step after an undo drops what could be redone.
            editor.UndoCommand.Execute(null);
            // This new step clears the redo list, so Redo is off and running it changes nothing:
            // page 0 stays at 0 and page 1 at -90.
            editor.RotatePageLeftCommand.Execute(Page(1));
            Assert.False(editor.RedoCommand.CanExecute(null));
            editor.RedoCommand.Execute(null);
            Assert.Equal(new[] { 0, -90 }, editor.ImagePages.Take(2).Select(page => page.RotationAngle));
        }

        [Fact]
        public void Delete_TogglesTheMark_UndoAndRedo()
        {
            // DeleteAllPages toggles each page's mark rather than setting it, so page 1, already
            // marked, comes out unmarked.
            editor.DeletePageCommand.Execute(Page(1));
            Assert.True(Page(1).ToBeRemoved);
            editor.DeleteAllPagesCommand.Execute(null);
            Assert.Equal(new[] { true, false, true }, editor.ImagePages.Select(page => page.ToBeRemoved));

            editor.UndoCommand.Execute(null);
            editor.UndoCommand.Execute(null);
            Assert.All(editor.ImagePages, page => Assert.False(page.ToBeRemoved));
            editor.RedoCommand.Execute(null);
            Assert.True(Page(1).ToBeRemoved);
        }

        [Fact]
        public void MovePage_ByTypedNumber_OutOfRangeResets_UndoAndRedo()
        {
            // Typing 3 moves the first page to the last position and renumbers every page 1 to 3.
            // Typing 9 is past the end, so the page stays and its number resets to 3. A single
            // undo then puts it back in front, which means the out-of-range attempt left no step
            // of its own.
            ImagePage first = Page(0);
            first.EditorIndex = 3;
            editor.MovePageCommand.Execute(first);
            Assert.Same(first, Page(2));
            Assert.Equal(new[] { 1, 2, 3 }, editor.ImagePages.Select(page => page.EditorIndex));

            first.EditorIndex = 9;
            editor.MovePageCommand.Execute(first);
            Assert.Same(first, Page(2));
            Assert.Equal(3, first.EditorIndex);

            editor.UndoCommand.Execute(null);
            Assert.Same(first, Page(0));
            editor.RedoCommand.Execute(null);
            Assert.Same(first, Page(2));
        }

        [Fact]
        public void UndoAdd_TakesTheAddedPagesOut_RedoPutsThemBack()
        {
            // Adding to ImagePages alone records nothing. CreateStep with Add records the step, so
            // undo removes exactly the pages it lists and redo puts them back.
            var added = new ImagePage();
            editor.ImagePages.Add(added);
            editor.CreateStep(EditorStepType.Add, new ObservableCollection<ImagePage>() { added });

            Assert.Equal(4, editor.ImagePages.Count);
            editor.UndoCommand.Execute(null);
            Assert.Equal(3, editor.ImagePages.Count);
            editor.RedoCommand.Execute(null);
            Assert.Equal(4, editor.ImagePages.Count);
        }

        [Fact]
        public void SavedPdf_HasTheKeptPagesInOrderWithTheirRotation()
        {
            // Trace: moving the 200-point page to the end gives 300, 400, 200. The 300-point page,
            // now first, is turned left to -90, and the 400-point page, now second, is marked for
            // removal. Two pages remain: 300 turned, then 200.
            ImagePage first = Page(0);
            first.EditorIndex = 3;
            editor.MovePageCommand.Execute(first);
            editor.RotatePageLeftCommand.Execute(Page(0));
            editor.DeletePageCommand.Execute(Page(1));

            // GenerateDocument asks its saving options first (WPF); the PDF it saves is built by
            // these two steps. It is built twice, as when the first save is cancelled, and the
            // rotation must not be added twice.
            typeof(EditorViewModel).GetMethod("CreatePdfClownDocument", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
            object clownFile = typeof(EditorViewModel).GetMethod("CreatePdfClownDocument", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
            // Only the second build is converted. Its expected /Rotate of 270, that is -90 plus
            // 360, rather than 180 shows the rotation was applied once.
            var saved = (PdfDocument)typeof(EditorViewModel).GetMethod("ConvertPdfClownToPdfSharp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new[] { clownFile });

            Assert.Equal(2, saved.PageCount);
            // The three widths differ, so the widths show which source page landed at each
            // position.
            Assert.Equal(new[] { 300.0, 200.0 }, saved.Pages.Cast<PdfPage>().Select(page => page.MediaBox.Width));
            Assert.Equal(new[] { 270, 0 }, saved.Pages.Cast<PdfPage>().Select(page => page.Elements.GetInteger("/Rotate")));
        }

        [Fact]
        public void SuggestedNames_KeepTheSuffixBeforePdf()
        {
            // The suffix goes just before the final ".pdf", and any earlier dots in the name, as
            // in report.v2, are kept. Both view models are expected to give this result.
            Assert.Equal(Path.Combine(folder, "b.anyPDF-3.pdf"), editor.DocumentPathWithSuffix(Path.Combine(folder, "b.pdf"), ".anyPDF-3"));
            Assert.Equal(Path.Combine(folder, "report.v2_copy.pdf"), mainViewModel.DocumentPathWithSuffix(Path.Combine(folder, "report.v2.pdf"), "_copy"));
        }
    }
}
