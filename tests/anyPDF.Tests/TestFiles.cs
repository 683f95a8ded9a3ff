using anyPDF.Models;
using anyPDF.Tools;
using anyPDF.ViewModels;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// DataStorage and Language are shared by the whole program, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace anyPDF.Tests
{
    /// <summary>
    /// Makes the PDFs the tests open, in a temporary folder, and points LocalApplicationData (where
    /// DataStorage keeps its database) at another one.
    /// </summary>
    internal static class TestFiles
    {
        [ModuleInitializer]
        internal static void PointLocalApplicationDataAtTemporaryFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("anyPDF-data").FullName);
        }

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("anyPDF-test").FullName;
        }

        /// <summary>
        /// One page per width given, each as high as it is wide plus 100, so a page can be told by
        /// its size.
        /// </summary>
        public static string Plain(string folder, params double[] widths)
        {
            var document = new PdfDocument();
            foreach (double width in widths)
            {
                PdfPage page = document.AddPage();
                page.Width = XUnit.FromPoint(width);
                page.Height = XUnit.FromPoint(width + 100);
            }
            return Save(document, folder, "plain.pdf");
        }

        public static string Protected(string folder, string ownerPassword, string userPassword)
        {
            var document = new PdfDocument();
            document.AddPage();
            document.SecuritySettings.OwnerPassword = ownerPassword;
            document.SecuritySettings.UserPassword = userPassword;
            return Save(document, folder, "protected.pdf");
        }

        /// <summary>
        /// A one-page form with the text field "Name" (value "Alice") and the check box "Agree"
        /// (unchecked), each its own widget.
        /// </summary>
        public static string Form(string folder)
        {
            var document = new PdfDocument();
            PdfPage page = document.AddPage();

            PdfDictionary text = Widget(document, "/Tx", "Name", new PdfString("Alice"), 700);
            text.Elements["/DA"] = new PdfString("/Helv 12 Tf 0 g");
            PdfDictionary check = Widget(document, "/Btn", "Agree", new PdfName("/Off"), 650);
            check.Elements["/AS"] = new PdfName("/Off");
            var states = new PdfDictionary(document);
            states.Elements["/Yes"] = new PdfDictionary(document);
            states.Elements["/Off"] = new PdfDictionary(document);
            var appearance = new PdfDictionary(document);
            appearance.Elements["/N"] = states;
            check.Elements["/AP"] = appearance;

            page.Elements["/Annots"] = new PdfArray(document, text.Reference, check.Reference);
            var form = new PdfDictionary(document);
            form.Elements["/Fields"] = new PdfArray(document, text.Reference, check.Reference);
            document.Internals.Catalog.Elements["/AcroForm"] = form;
            return Save(document, folder, "form.pdf");
        }

        private static PdfDictionary Widget(PdfDocument document, string fieldType, string name, PdfItem value, double y)
        {
            var widget = new PdfDictionary(document);
            widget.Elements["/Type"] = new PdfName("/Annot");
            widget.Elements["/Subtype"] = new PdfName("/Widget");
            widget.Elements["/FT"] = new PdfName(fieldType);
            widget.Elements["/T"] = new PdfString(name);
            widget.Elements["/V"] = value;
            widget.Elements["/Rect"] = new PdfRectangle(new XRect(50, y, 200, 20));
            document.Internals.AddObject(widget);
            return widget;
        }

        private static string Save(PdfDocument document, string folder, string name)
        {
            string path = Path.Combine(folder, name);
            document.Save(path);
            return path;
        }

        /// <summary>
        /// Opens the file as the main window does, then gives the document its pages and fields as
        /// PdfTools does, without the page pictures (WPF does not run here), and locks the file.
        /// </summary>
        public static Document OpenWithPages(MainViewModel viewModel, string path, string password = "")
        {
            viewModel.OpenDocumentAndNavigate(path, password, generatePages: false);
            Document document = viewModel.SelectedDocument;
            for (int i = 0; i < document.File.PageCount; i++)
            {
                var imagePage = new ImagePage() { PdfPage = document.File.Pages[i], Index = i };
                PdfTools.AddFields(imagePage, document.File);
                document.AddImagePage(imagePage);
            }
            PdfTools.LockFile(document);
            return document;
        }

        public static PdfDocument Read(string path, string password = "")
        {
            return PdfReader.Open(path, password, PdfDocumentOpenMode.Import);
        }
    }
}
