// Stand-in for the PrintDocument that PdfiumViewer's PdfDocument.CreatePrintDocument gives: each page
// of the printer settings' range is drawn by Docnet.Core into a bitmap, fitted to the printable area.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    /// <summary>
    /// Prints a PDF's pages, one bitmap per sheet.
    /// </summary>
    internal class PdfPrintDocument : PrintDocument
    {
        // Pixels per inch of the page bitmaps.
        private const int RenderDpi = 200;

        private readonly byte[] bytes;
        private int currentPage;
        private int lastPage;

        public PdfPrintDocument(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Sets the 0-based range to print: all pages, or FromPage to ToPage (1-based) when the
        /// settings ask for some pages.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            int pageCount;
            using (var reader = DocLib.Instance.GetDocReader(bytes, new PageDimensions(1.0)))
            {
                pageCount = reader.GetPageCount();
            }

            currentPage = 0;
            lastPage = pageCount - 1;
            if (PrinterSettings.PrintRange == PrintRange.SomePages)
            {
                currentPage = Math.Max(PrinterSettings.FromPage - 1, 0);
                lastPage = Math.Min(PrinterSettings.ToPage - 1, pageCount - 1);
            }
            base.OnBeginPrint(e);
        }

        /// <summary>
        /// Draws the current page centred and fitted in the printable area, then moves to the next.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            if (currentPage > lastPage)
            {
                e.HasMorePages = false;
                return;
            }

            // Printable area in hundredths of an inch; it is given for portrait, so it is turned for
            // landscape. The graphics origin is already at its top-left corner.
            RectangleF area = e.PageSettings.PrintableArea;
            float areaWidth = e.PageSettings.Landscape ? area.Height : area.Width;
            float areaHeight = e.PageSettings.Landscape ? area.Width : area.Height;

            int width = (int)(areaWidth * RenderDpi / 100);
            int height = (int)(areaHeight * RenderDpi / 100);
            var dimensions = new PageDimensions(Math.Min(width, height), Math.Max(width, height));

            using (var reader = DocLib.Instance.GetDocReader(bytes, dimensions))
            using (var pageReader = reader.GetPageReader(currentPage))
            using (Bitmap bitmap = ToBitmap(pageReader.GetImage(), pageReader.GetPageWidth(), pageReader.GetPageHeight()))
            {
                float scale = Math.Min(areaWidth / bitmap.Width, areaHeight / bitmap.Height);
                float drawWidth = bitmap.Width * scale;
                float drawHeight = bitmap.Height * scale;
                e.Graphics.DrawImage(bitmap, (areaWidth - drawWidth) / 2, (areaHeight - drawHeight) / 2, drawWidth, drawHeight);
            }

            currentPage++;
            e.HasMorePages = currentPage <= lastPage;
        }

        /// <summary>
        /// Makes a bitmap from Docnet's BGRA bytes.
        /// </summary>
        private static Bitmap ToBitmap(byte[] bgra, int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < height; row++)
            {
                Marshal.Copy(bgra, row * width * 4, data.Scan0 + row * data.Stride, width * 4);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
