// Stand-in for PdfiumViewer's PdfDocument (used by MainViewModel.PrintDocument): Load(Stream) and
// CreatePrintDocument(). The pages are drawn through Docnet.Core instead of PdfiumViewer's PDFium.
using System;
using System.Drawing.Printing;
using System.IO;

namespace PdfiumViewer
{
    /// <summary>
    /// A PDF held as bytes, ready to be printed. Disposable like the real one; it holds no
    /// native resources here.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        private readonly byte[] bytes;

        private PdfDocument(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Reads the whole stream from its start. The stream stays open: the caller keeps using it.
        /// </summary>
        public static PdfDocument Load(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return new PdfDocument(memory.ToArray());
        }

        /// <summary>
        /// Gives a PrintDocument that prints the pages in its printer settings' range.
        /// </summary>
        public PrintDocument CreatePrintDocument()
        {
            return new PdfPrintDocument(bytes);
        }

        public void Dispose()
        {
        }
    }
}
