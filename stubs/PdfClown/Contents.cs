// Stand-in for PDF Clown (org.pdfclown.documents.contents.*) over PDFsharp 6: images and drawing
// them on a page. Written from this project's callers; the PDF work is done by PDFsharp.
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;

namespace org.pdfclown.documents.contents.entities
{
    /// <summary>
    /// An image read from an image file (whatever PDFsharp's XImage reads: JPEG, PNG, BMP...).
    /// </summary>
    public class Image
    {
        private readonly XImage xImage;

        private Image(XImage xImage)
        {
            this.xImage = xImage;
        }

        /// <summary>
        /// Reads the image file at the path.
        /// </summary>
        public static Image Get(string path)
        {
            return new Image(XImage.FromStream(new MemoryStream(System.IO.File.ReadAllBytes(path))));
        }

        /// <summary>
        /// Width in points (the image's size at its own resolution).
        /// </summary>
        public double Width
        {
            get { return xImage.PointWidth; }
        }

        /// <summary>
        /// Height in points (the image's size at its own resolution).
        /// </summary>
        public double Height
        {
            get { return xImage.PointHeight; }
        }

        /// <summary>
        /// Gives the image as an object that a composer can show on the document's pages.
        /// </summary>
        public xObjects.XObject ToXObject(Document context)
        {
            return new xObjects.XObject(xImage, new SizeF((float)Width, (float)Height));
        }
    }
}

namespace org.pdfclown.documents.contents.xObjects
{
    /// <summary>
    /// An image ready to be shown on a page, with its size in points.
    /// </summary>
    public class XObject
    {
        internal XObject(XImage image, SizeF size)
        {
            Image = image;
            Size = size;
        }

        internal XImage Image { get; }

        internal SizeF Size { get; }
    }
}

namespace org.pdfclown.documents.contents.composition
{
    /// <summary>
    /// Draws on a new page through PDFsharp's XGraphics (origin at the top-left corner).
    /// </summary>
    public class PrimitiveComposer
    {
        private readonly XGraphics graphics;

        public PrimitiveComposer(Page page)
        {
            graphics = XGraphics.FromPdfPage(page.PdfPage);
        }

        /// <summary>
        /// Draws the object at its own size with its top-left corner at the point.
        /// </summary>
        public void ShowXObject(xObjects.XObject xObject, PointF location)
        {
            graphics.DrawImage(xObject.Image, location.X, location.Y, xObject.Size.Width, xObject.Size.Height);
        }

        /// <summary>
        /// Ends the drawing, writing it into the page.
        /// </summary>
        public void Flush()
        {
            graphics.Dispose();
        }
    }
}
