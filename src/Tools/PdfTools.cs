using anyPDF.Models;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Advanced;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace anyPDF.Tools
{
    /// <summary>
    /// Turns a document's pages into page images with their form fields, and keeps the document's
    /// file locked while it is open.
    /// </summary>
    public static class PdfTools
    {
        /// <summary>
        /// Pages are drawn at this multiple of their size in points, so they stay sharp when shown
        /// larger than 100 %.
        /// </summary>
        private const double PageScaling = 1.5;

        /// <summary>
        /// PDFsharp needs a font resolver to read and write text fields. Windows fonts are used under
        /// Windows; elsewhere the package's fail-safe resolver.
        /// </summary>
        static PdfTools()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                }
                else
                {
                    GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
                }
            }
        }

        /// <summary>
        /// Gives each page of the document an ImagePage with its PdfSharp page, its picture and its
        /// form fields, then locks the file. The pictures are drawn off the calling thread; the pages
        /// are added on it, one by one, so a bound view shows them as they come.
        /// </summary>
        public static async Task ConvertPdfToImagesAndFillArrayAsync(Document document, LoadingInfo loadingInfo)
        {
            byte[] fileBytes = File.ReadAllBytes(document.Path);
            int pageCount = document.File.PageCount;
            loadingInfo?.Start(pageCount);

            for (int i = 0; i < pageCount; i++)
            {
                var imagePage = new ImagePage()
                {
                    PdfPage = document.File.Pages[i],
                    Index = i
                };
                int index = i;
                await Task.Run(() => DrawPage(imagePage, fileBytes, document.Password, index));
                AddFields(imagePage, document.File);
                document.AddImagePage(imagePage);

                if (loadingInfo != null)
                {
                    loadingInfo.Value = i + 1;
                }
            }

            LockFile(document);
        }

        /// <summary>
        /// Draws one page through PDFium on a white background into the page's Image. PDFium gives
        /// BGRA rows; they go through an in-memory BMP, since the page shows a BitmapImage. The image
        /// is frozen so that the thread that shows it may use it.
        /// </summary>
        private static void DrawPage(ImagePage imagePage, byte[] fileBytes, string password, int pageIndex)
        {
            using (var docReader = DocLib.Instance.GetDocReader(fileBytes, string.IsNullOrEmpty(password) ? null : password, new PageDimensions(PageScaling)))
            using (var pageReader = docReader.GetPageReader(pageIndex))
            {
                int width = pageReader.GetPageWidth();
                int height = pageReader.GetPageHeight();
                byte[] pixels = pageReader.GetImage(new NaiveTransparencyRemover(255, 255, 255));

                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4)));
                var image = new BitmapImage();
                using (var memory = new MemoryStream())
                {
                    encoder.Save(memory);
                    memory.Position = 0;
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = memory;
                    image.EndInit();
                }
                image.Freeze();
                imagePage.Image = image;
            }
        }

        /// <summary>
        /// Adds the text and check box fields whose widgets lie on the page, with their rectangle
        /// and value, through AddField so that edits mark the page. Documents without a form add
        /// none.
        /// </summary>
        public static void AddFields(ImagePage imagePage, PdfDocument file)
        {
            PdfArray annotations = imagePage.PdfPage.Elements.GetArray("/Annots");
            if (annotations == null || file.Internals.Catalog.Elements.GetDictionary("/AcroForm") == null)
            {
                return;
            }

            AddFields(imagePage, annotations, file.AcroForm.Fields);
        }

        private static void AddFields(ImagePage imagePage, PdfArray annotations, PdfAcroField.PdfAcroFieldCollection fields)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                PdfAcroField field = fields[i];
                // A flattened form's fields are read-only: they are part of the page, not boxes to fill.
                if (field.ReadOnly)
                {
                    continue;
                }
                PdfFieldType fieldType;
                if (field is PdfTextField)
                {
                    fieldType = PdfFieldType.Text;
                }
                else if (field is PdfCheckBoxField)
                {
                    fieldType = PdfFieldType.CheckBox;
                }
                else
                {
                    // Groups of fields hold their fields as kids.
                    if (field.HasKids)
                    {
                        AddFields(imagePage, annotations, field.Fields);
                    }
                    continue;
                }

                // A field is its own widget, or has its widgets as kids.
                PdfArray kids = field.Elements.GetArray("/Kids");
                PdfDictionary widget = kids != null && kids.Elements.Count > 0 ? (PdfDictionary)((PdfReference)kids.Elements[0]).Value : field;
                if (!annotations.Elements.Contains(widget.Reference))
                {
                    continue;
                }

                var pdfField = new PdfField()
                {
                    Field = field,
                    FieldType = fieldType,
                    FieldRectangle = widget.Elements.GetRectangle("/Rect")
                };
                if (field is PdfTextField textField)
                {
                    pdfField.ValueText = textField.Text;
                }
                else
                {
                    pdfField.ValueBool = ((PdfCheckBoxField)field).Checked;
                }
                pdfField.FieldValueChanged = false;
                imagePage.AddField(pdfField);
            }
        }

        /// <summary>
        /// Keeps the document's file open read-only in ActualFile, so no other program can change it
        /// while it is shown.
        /// </summary>
        public static void LockFile(Document document)
        {
            if (document.ActualFile == null)
            {
                document.ActualFile = new FileStream(document.Path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
        }

        /// <summary>
        /// Closes the stream LockFile opened, so the file can be written again.
        /// </summary>
        public static void UnlockFile(Document document)
        {
            if (document.ActualFile != null)
            {
                document.ActualFile.Dispose();
                document.ActualFile = null;
            }
        }

        public static org.pdfclown.documents.contents.entities.Image LoadPdfClownImage(string filename)
        {
            return org.pdfclown.documents.contents.entities.Image.Get(filename);
        }
    }
}
