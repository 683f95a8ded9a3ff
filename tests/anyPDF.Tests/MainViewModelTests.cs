/*
 * Drives MainViewModel against real PDFs that TestFiles writes into a temporary folder. The tests
 * cover opening, duplicate and failed opens, passwords, closing, reading and editing form fields,
 * saving, reverting, copies, compression sizes, session restore and feedback messages. xUnit
 * builds a new instance for each test, so each test gets its own folder and view model. Most tests
 * open files through TestFiles.OpenWithPages, which adds pages and fields without rendering them,
 * and then read the saved files back with PdfSharp to check the result.
 */
using anyPDF.Models;
using anyPDF.Tools;
using anyPDF.ViewModels;
using PdfSharp.Pdf.AcroForms;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace anyPDF.Tests
{
    public class MainViewModelTests
    {
        /// <summary>
        /// Both fields are created again for every test, so no documents or feedback carry over
        /// between tests in this class.
        /// </summary>
        private readonly string folder = TestFiles.NewFolder();
        private readonly MainViewModel viewModel = new MainViewModel();

        [Fact]
        public void OpenDocumentAndNavigate_OpensAndSelectsADocumentOnce()
        {
            // Two pages, 200 and 300 points wide, saved as plain.pdf.
            string path = TestFiles.Plain(folder, 200, 300);

            viewModel.OpenDocumentAndNavigate(path);
            // Opening the same path a second time adds nothing: exactly one document remains, and
            // it is the selected one.
            viewModel.OpenDocumentAndNavigate(path);

            Document document = Assert.Single(viewModel.Documents);
            Assert.Same(document, viewModel.SelectedDocument);
            Assert.Equal("plain.pdf", document.Name);
            Assert.Equal(2, document.File.PageCount);
            Assert.False(viewModel.ShowPlaceholder);
        }

        [Fact]
        public void OpenDocument_ProtectedWithOwnerPassword_KeepsThePassword()
        {
            string path = TestFiles.Protected(folder, "owner", "user");

            // The file has both passwords, so it is opened with the owner one. The stored password
            // is what lets CanUnprotectDocument return true.
            viewModel.OpenDocumentAndNavigate(path, "owner");

            Assert.Equal("owner", viewModel.SelectedDocument.Password);
            Assert.True(viewModel.CanUnprotectDocument(viewModel.SelectedDocument));
        }

        [Fact]
        public void OpenDocument_MissingOrNotAPdf_GivesFeedbackAndNoDocument()
        {
            string notPdf = Path.Combine(folder, "notes.pdf");
            File.WriteAllText(notPdf, "not a pdf");

            // Each failed open adds one feedback message and no document: one call for a missing
            // path and one for a file that ends in .pdf but holds plain text.
            viewModel.OpenDocument(Path.Combine(folder, "missing.pdf"));
            viewModel.OpenDocument(notPdf);

            Assert.Empty(viewModel.Documents);
            Assert.True(viewModel.ShowPlaceholder);
            Assert.Equal(2, viewModel.FeedbackMessages.Count);
            // Index 0 holds the message for notes.pdf, the second call, so the newest message
            // comes first. The text is the file name followed by the localized message.
            Assert.Equal("notes.pdf" + Language.Instance["FeedbackPdfCouldNotBeOpened"], viewModel.FeedbackMessages[0].Message);
        }

        [Fact]
        public void CloseDocument_RemovesItAndReleasesTheFile()
        {
            Document document = TestFiles.OpenWithPages(viewModel, TestFiles.Plain(folder, 200));

            // Besides returning true, closing clears ActualFile, which is the file handle the
            // document held.
            Assert.True(viewModel.CloseDocument(document));

            Assert.Empty(viewModel.Documents);
            Assert.Null(document.ActualFile);
            Assert.True(viewModel.ShowPlaceholder);
        }

        [Fact]
        public void FormFields_ReadByPdfTools_EditMarksTheDocument()
        {
            Document document = TestFiles.OpenWithPages(viewModel, TestFiles.Form(folder));
            ImagePage page = document.ImagePages[0];

            // The Form fixture gives the text field first, with value Alice and a width of 200
            // from its widget rectangle, then the unchecked check box.
            Assert.Collection(page.PdfFields,
                text => Assert.Equal(("Alice", PdfFieldType.Text, 200.0), (text.ValueText, text.FieldType, text.Width)),
                check => Assert.Equal((false, PdfFieldType.CheckBox), (check.ValueBool, check.FieldType)));
            Assert.False(document.AnyFieldValueInAnyPageChanged);

            // Changing a single field marks both its page and the whole document as changed.
            page.PdfFields[1].ValueBool = true;

            Assert.True(page.AnyFieldValueChanged);
            Assert.True(document.AnyFieldValueInAnyPageChanged);
        }

        [Fact]
        public void SaveFieldChanges_AfterACopyAndTwice_WritesTheEditedValuesToTheFile()
        {
            string path = TestFiles.Form(folder);
            Document document = TestFiles.OpenWithPages(viewModel, path);
            // The document is first saved as plain_copy.pdf, yet the reads below check the
            // original path, which is where SaveFieldChanges still writes.
            viewModel.SaveDocument(document, viewModel.DocumentPathWithSuffix(path, "_copy"));
            document.ImagePages[0].PdfFields[0].ValueText = "Bob";
            document.ImagePages[0].PdfFields[1].ValueBool = true;

            viewModel.SaveFieldChanges(document);

            // After saving, the change flags are cleared and the document still holds its file, so
            // a second save works too, as the Carol edit then shows.
            Assert.False(document.AnyFieldValueInAnyPageChanged);
            Assert.False(document.ImagePages[0].AnyFieldValueChanged);
            Assert.NotNull(document.ActualFile);
            PdfAcroField.PdfAcroFieldCollection fields = TestFiles.Read(path).AcroForm.Fields;
            Assert.Equal("Bob", ((PdfTextField)fields[0]).Text);
            Assert.True(((PdfCheckBoxField)fields[1]).Checked);

            document.ImagePages[0].PdfFields[0].ValueText = "Carol";
            viewModel.SaveFieldChanges(document);

            Assert.Equal("Carol", ((PdfTextField)TestFiles.Read(path).AcroForm.Fields[0]).Text);
            Assert.NotNull(document.ActualFile);
        }

        [Fact]
        public async Task SaveFieldChanges_AfterTheCompressionSizesAreMeasured_WritesTheFile()
        {
            string path = TestFiles.Form(folder);
            Document document = TestFiles.OpenWithPages(viewModel, path);
            // The compression sizes are measured before the edit, and saving the fields afterwards
            // must still write to the file.
            await viewModel.CalculateCompressionSizesAsync(document);
            document.ImagePages[0].PdfFields[0].ValueText = "Bob";

            viewModel.SaveFieldChanges(document);

            Assert.Equal("Bob", ((PdfTextField)TestFiles.Read(path).AcroForm.Fields[0]).Text);
        }

        [Fact]
        public void FlattenedForm_OpensWithNoFields()
        {
            string path = TestFiles.Form(folder);
            Document document = TestFiles.OpenWithPages(viewModel, path);
            // The flattened form is saved over the same path and closed, so reopening it reads the
            // file fresh and finds no fields.
            document.File.Flatten();
            viewModel.SaveDocument(document, path);
            viewModel.CloseDocument(document);

            Assert.Empty(TestFiles.OpenWithPages(viewModel, path).ImagePages[0].PdfFields);
        }

        [Fact]
        public void RevertFieldChanges_PutsTheFileValuesBack()
        {
            Document document = TestFiles.OpenWithPages(viewModel, TestFiles.Form(folder));
            PdfField text = document.ImagePages[0].PdfFields[0];
            text.ValueText = "Bob";

            // Reverting reloads the value from the file (Alice) and clears the change flags on
            // both the field and the document.
            viewModel.RevertFieldChanges(document);

            Assert.Equal("Alice", text.ValueText);
            Assert.False(text.FieldValueChanged);
            Assert.False(document.AnyFieldValueInAnyPageChanged);
        }

        [Fact]
        public void CreateDocumentCopy_SaveDocumentWritesACopyThatOpens()
        {
            Document document = TestFiles.OpenWithPages(viewModel, TestFiles.Plain(folder, 200, 300));
            string copy = viewModel.DocumentPathWithSuffix(document.Path, "_copy");

            viewModel.SaveDocument(document, copy);

            // The suffix goes before the extension and the folder stays the same: plain.pdf
            // becomes plain_copy.pdf.
            Assert.Equal(Path.Combine(folder, "plain_copy.pdf"), copy);
            Assert.Equal(2, TestFiles.Read(copy).PageCount);
            // Saving stamps anyPDF as the Creator in the document info.
            Assert.Equal("anyPDF", TestFiles.Read(copy).Info.Creator);
        }

        [Fact]
        public void CalculateCompressionSizes_GivesTheSizeBeforeAndAtEachQuality()
        {
            Document document = TestFiles.OpenWithPages(viewModel, TestFiles.Plain(folder, 200, 300));

            long[] sizes = viewModel.CalculateCompressionSizes(document);

            // Eleven sizes; by the test's name, these are the size before compression plus one
            // size for each of ten quality steps.
            Assert.Equal(11, sizes.Length);
            Assert.All(sizes, size => Assert.True(size > 0));
        }

        [Fact]
        public void DocumentsOfTheSession_AreReopenedNextSession()
        {
            string first = TestFiles.Plain(folder, 200);
            string second = TestFiles.Form(folder);
            viewModel.OpenDocumentAndNavigate(first);
            viewModel.OpenDocumentAndNavigate(second);

            // Returns true here, and the documents opened in this session are kept so that a new
            // MainViewModel reopens them in the order they were opened, with the last one
            // selected.
            Assert.True(viewModel.ApplicationExitChecklist());
            var nextSession = new MainViewModel();
            nextSession.OpenDocumentsFromLastSession();

            Assert.Equal(new[] { first, second }, new[] { nextSession.Documents[0].Path, nextSession.Documents[1].Path });
            Assert.Equal(second, nextSession.SelectedDocument.Path);
        }

        [Fact]
        public void GiveFeedback_CreatedPdfOffersToOpenIt_SavedImagesOfferTheFolder()
        {
            string pdf = Path.Combine(folder, "made.pdf");

            viewModel.GiveFeedback(FeedbackTypes.PdfCreated, pdf);
            // Created PDFs offer OpenDocumentCommand on the file, and saved images offer
            // OpenFolderWithExplorerCommand on the folder. As before, the newest message sits at
            // index 0.
            viewModel.GiveFeedback(FeedbackTypes.PdfImagesSaved, folder);

            FeedbackMessage images = viewModel.FeedbackMessages[0];
            FeedbackMessage created = viewModel.FeedbackMessages[1];
            Assert.Equal("made.pdf" + Language.Instance["FeedbackPdfCreated"], created.Message);
            Assert.Same(viewModel.OpenDocumentCommand, created.Command);
            Assert.Equal(pdf, created.CommandPath);
            Assert.Same(viewModel.OpenFolderWithExplorerCommand, images.Command);
            Assert.Equal(folder, images.CommandPath);

            // CloseFeedback returns true and removes only the message it is given.
            Assert.True(viewModel.CloseFeedback(created));
            Assert.Single(viewModel.FeedbackMessages);
        }

        [Fact]
        public void DocumentPrintInfo_LetsThePrintDialogBindToItsChanges()
        {
            // Only checks the interface that the print dialog's bindings listen to.
            Assert.IsAssignableFrom<System.ComponentModel.INotifyPropertyChanged>(new DocumentPrintInfo());
        }
    }
}
