/*
 * Builds a sample PDF: three pages of different sizes made here, pages added by the other example
 * classes, bookmarks, document information and viewer settings, then a portfolio. It saves the
 * file and passes the document on to SecurityExample. Page size and orientation are held on the
 * document and apply to the next AddPage, so each is set before the page it is meant for.
 */
using System;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;

namespace PdfExample
{
    /// <summary>
    /// Makes a document with three pages of different sizes, two bookmarks and document
    /// information, and saves it: PdfExample.exe [output.pdf]
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string fileName = args.Length > 0 ? args[0] : "example.pdf";

            PDFDocument document = new PDFDocument();
            document.PageSize = PDFPageSize.A4;
            PDFPage first = document.AddPage();

            document.PageSize = PDFPageSize.Letter;
            document.PageOrientation = PDFPageOrientation.Landscape;
            document.AddPage();

            document.PageOrientation = PDFPageOrientation.Portrait;
            document.PageWidth = 400;
            document.PageHeight = 300;
            PDFPage third = document.AddPage();
            // The crop box trims 10 points from every edge of the 400 by 300 page.
            third.CropBox = new PDFRectangle(10, 10, 390, 290);
            DrawingExample.AddDrawingPage(document);
            TrueTypeExample.AddTrueTypePage(document);
            AnnotationExample.AddAnnotationPage(document, first, System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName)));

            // 842 is the height of an A4 page in points and 300 the height of the third page, so
            // each bookmark points at the top of its page.
            document.Bookmarks.Add("First page", new PDFRgbColor(0, 0, 255), true,
                PDFBookmarkDisplayStyle.Bold, first, 842);
            document.Bookmarks.Add("Third page", new PDFRgbColor(255, 0, 0), true,
                PDFBookmarkDisplayStyle.Italic, third, 300);

            PDFDocumentInformation information = new PDFDocumentInformation();
            information.Title = "GARSALIX example";
            information.Author = "회계팀";
            information.Subject = "Pages, bookmarks and document information";
            information.Keywords = "pdf, example";
            information.Creator = "PdfExample";
            information.CreationDate = DateTime.Now;
            document.DocumentInformation = information;

            // UseOutlines opens the document with the bookmarks panel shown.
            document.DisplayMode = PDFDisplayMode.UseOutlines;
            document.PageLayout = PDFPageLayout.OneColumn;
            document.ViewerPreferences = new PDFViewerPreferences();
            document.ViewerPreferences.DisplayDocTitle = true;

            AttachmentExample.AddTo(document);
            document.Save(fileName);
            Console.WriteLine("Saved " + fileName);
            SecurityExample.SaveEncrypted(document, fileName);
        }
    }
}
