// Stand-in for PDF Clown (org.pdfclown.documents, org.pdfclown.tools) over PDFsharp 6.
// Written from this project's callers; the PDF work is done by PDFsharp.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using org.pdfclown.documents.contents;

namespace org.pdfclown.documents.contents
{
    /// <summary>
    /// Page rotation; each value is its number of degrees clockwise.
    /// </summary>
    public enum RotationEnum
    {
        Degrees0 = 0,
        Degrees90 = 90,
        Degrees180 = 180,
        Degrees270 = 270
    }
}

namespace org.pdfclown.documents
{
    /// <summary>
    /// The document of a file: its pages and its information.
    /// </summary>
    public class Document
    {
        private readonly List<Page> pages = new List<Page>();
        private readonly Information information = new Information();

        public List<Page> Pages
        {
            get { return pages; }
        }

        public Information Information
        {
            get { return information; }
        }

        /// <summary>
        /// Builds a new PDFsharp document from the pages, each imported from its own content with
        /// its rotation.
        /// </summary>
        internal PdfDocument ToPdfSharp()
        {
            var pdfDocument = new PdfDocument();
            if (information.Title != null)
            {
                pdfDocument.Info.Title = information.Title;
            }
            if (information.Creator != null)
            {
                pdfDocument.Info.Creator = information.Creator;
            }

            // Pages sharing the same content are imported from one opened copy of it.
            var sources = new Dictionary<byte[], PdfDocument>();
            foreach (var page in pages)
            {
                var content = page.GetContent();
                if (!sources.TryGetValue(content, out PdfDocument source))
                {
                    source = PdfReader.Open(new MemoryStream(content), PdfDocumentOpenMode.Import);
                    sources.Add(content, source);
                }
                var pdfPage = pdfDocument.AddPage(source.Pages[page.PageIndex]);
                pdfPage.Rotate = (int)page.Rotation;
            }
            foreach (var source in sources.Values)
            {
                source.Dispose();
            }
            return pdfDocument;
        }
    }

    /// <summary>
    /// Document information. PDFsharp writes its own producer, so Producer is only kept here.
    /// </summary>
    public class Information
    {
        public string Title { get; set; }

        public string Creator { get; set; }

        public string Producer { get; set; }
    }

    /// <summary>
    /// A page with its size and rotation. Its content is PDF bytes holding it (the file it was
    /// read from, or its own one-page PDF once a new page is copied), so it stays copyable.
    /// </summary>
    public class Page
    {
        private readonly Document document;
        private byte[] content;
        private int pageIndex;
        private PdfDocument ownDocument;
        private SizeF size;
        private RotationEnum rotation;

        /// <summary>
        /// Creates a new blank page of the size in points, in its own one-page PDFsharp document.
        /// </summary>
        public Page(Document document, SizeF size)
        {
            this.document = document;
            this.size = size;
            ownDocument = new PdfDocument();
            var pdfPage = ownDocument.AddPage();
            pdfPage.Width = XUnit.FromPoint(size.Width);
            pdfPage.Height = XUnit.FromPoint(size.Height);
        }

        /// <summary>
        /// A page read from a file: page number pageIndex of the PDF bytes content.
        /// </summary>
        internal Page(Document document, byte[] content, int pageIndex, PdfPage pdfPage)
        {
            this.document = document;
            this.content = content;
            this.pageIndex = pageIndex;
            size = new SizeF((float)pdfPage.MediaBox.Width, (float)pdfPage.MediaBox.Height);
            rotation = (RotationEnum)(((pdfPage.Rotate % 360) + 360) % 360);
        }

        /// <summary>
        /// A copy of the page for another document, with the rotation it has now.
        /// </summary>
        internal Page(Document document, Page page)
        {
            this.document = document;
            content = page.GetContent();
            pageIndex = page.pageIndex;
            size = page.size;
            rotation = page.rotation;
        }

        public SizeF Size
        {
            get { return size; }
        }

        public RotationEnum Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// The PDFsharp page that a composer draws on (new pages only).
        /// </summary>
        internal PdfPage PdfPage
        {
            get { return ownDocument.Pages[0]; }
        }

        internal int PageIndex
        {
            get { return pageIndex; }
        }

        /// <summary>
        /// Gives the PDF bytes holding this page. A new page is saved to bytes the first time.
        /// </summary>
        internal byte[] GetContent()
        {
            if (content == null)
            {
                using (var stream = new MemoryStream())
                {
                    ownDocument.Save(stream, false);
                    content = stream.ToArray();
                }
                ownDocument.Dispose();
                ownDocument = null;
                pageIndex = 0;
            }
            return content;
        }
    }
}

namespace org.pdfclown.tools
{
    /// <summary>
    /// Copies pages into a document.
    /// </summary>
    public class PageManager
    {
        private readonly documents.Document document;

        public PageManager(documents.Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Appends a copy of each page, with its current rotation, to the document.
        /// </summary>
        public void Add(IList<documents.Page> pages)
        {
            foreach (var page in pages)
            {
                document.Pages.Add(new documents.Page(document, page));
            }
        }
    }
}
