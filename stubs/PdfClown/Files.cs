// Stand-in for PDF Clown (org.pdfclown.bytes, org.pdfclown.files) over PDFsharp 6.
// Written from this project's callers; the PDF work is done by PDFsharp.
using System;
using System.IO;
using PdfSharp.Pdf;

namespace org.pdfclown.bytes
{
    /// <summary>
    /// Wraps a .NET stream that a file is read from or saved to.
    /// </summary>
    public class Stream : IDisposable
    {
        private readonly System.IO.Stream baseStream;

        public Stream(System.IO.Stream baseStream)
        {
            this.baseStream = baseStream;
        }

        internal System.IO.Stream BaseStream
        {
            get { return baseStream; }
        }

        /// <summary>
        /// Gives the whole content of the stream, wherever its position is.
        /// </summary>
        public byte[] ToByteArray()
        {
            if (baseStream is MemoryStream memoryStream)
            {
                return memoryStream.ToArray();
            }

            using (var copy = new MemoryStream())
            {
                baseStream.Position = 0;
                baseStream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        public void Dispose()
        {
            baseStream.Dispose();
        }
    }
}

namespace org.pdfclown.files
{
    /// <summary>
    /// How a file is written. PDFsharp always writes the whole file, so every mode gives the same
    /// result.
    /// </summary>
    public enum SerializationModeEnum
    {
        Incremental
    }

    /// <summary>
    /// A PDF file: a new empty one, or one read from a stream. Its pages keep their own content,
    /// so they can still be copied after the file is disposed.
    /// </summary>
    public class File : IDisposable
    {
        private readonly documents.Document document;

        /// <summary>
        /// Creates a new file with an empty document.
        /// </summary>
        public File()
        {
            document = new documents.Document();
        }

        /// <summary>
        /// Reads a PDF from the stream. Each page keeps the file's bytes and its own number, so it
        /// can be imported by PDFsharp whenever it is copied.
        /// </summary>
        public File(bytes.Stream stream)
        {
            document = new documents.Document();

            var content = stream.ToByteArray();
            using (var pdfDocument = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(content), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                for (int i = 0; i < pdfDocument.Pages.Count; i++)
                {
                    document.Pages.Add(new documents.Page(document, content, i, pdfDocument.Pages[i]));
                }
            }
        }

        public documents.Document Document
        {
            get { return document; }
        }

        /// <summary>
        /// Writes the document as a PDF file at the path.
        /// </summary>
        public void Save(string path, SerializationModeEnum mode)
        {
            using (var pdfDocument = document.ToPdfSharp())
            {
                pdfDocument.Save(path);
            }
        }

        /// <summary>
        /// Writes the document as a PDF into the stream, which stays open.
        /// </summary>
        public void Save(bytes.Stream stream, SerializationModeEnum mode)
        {
            using (var pdfDocument = document.ToPdfSharp())
            {
                pdfDocument.Save(stream.BaseStream, false);
            }
        }

        /// <summary>
        /// Nothing is held open: the pages keep their content for later copies.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
