using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Actions;
using GARSALIX.Components.PDF4NET.Annotations;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace PdfExample
{
    /// <summary>
    /// A page with a BMP image, two layers (one hidden when the document opens) and a square
    /// annotation with its own appearance whose click goes to the first page.
    /// </summary>
    internal static class AnnotationExample
    {
        /// <summary>A square annotation (/Subtype /Square): the library's PDFAnnotation is the base for every kind.</summary>
        private class SquareAnnotation : PDFAnnotation
        {
            public SquareAnnotation()
            {
                Dictionary["/Subtype"] = new PDFName("/Square");
            }
        }

        internal static PDFPage AddAnnotationPage(PDFDocument document, PDFPage target, string imageFolder)
        {
            document.PageSize = PDFPageSize.A4;
            document.PageOrientation = PDFPageOrientation.Portrait;
            PDFPage page = document.AddPage();
            PDFBrush black = new PDFBrush(new PDFRgbColor(0, 0, 0));
            page.Canvas.DrawText("Image, layers and an annotation", new PDFFont(PDFFontFace.Helvetica, 20) { Bold = true },
                null, black, 50, 40, 0, PDFTextAlign.TopLeft);

            // A 24-bit BMP file of 64 x 48 pixels: red rises across, blue falls down.
            string bmpFile = Path.Combine(imageFolder, "ramp.bmp");
            using (Bitmap bitmap = new Bitmap(64, 48, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        bitmap.SetPixel(x, y, Color.FromArgb(x * 4, 160, 255 - y * 5));
                    }
                bitmap.Save(bmpFile, ImageFormat.Bmp);
            }
            PDFImage image = new PDFImage(bmpFile);
            page.Canvas.DrawImage(image, 50, 80, 256, 192, 0);

            // Layers: a grid shown when the document opens, a note hidden.
            PDFLayer grid = new PDFLayer("Grid");
            PDFLayer note = new PDFLayer("Hidden note") { Visible = false };
            page.Canvas.Layers.Add(grid);
            page.Canvas.Layers.Add(note);
            PDFPen gridPen = new PDFPen(new PDFRgbColor(0, 120, 0), 0.5);
            for (int i = 0; i <= 4; i++)
            {
                grid.Canvas.DrawLine(gridPen, 330, 80 + i * 48, 522, 80 + i * 48);
                grid.Canvas.DrawLine(gridPen, 330 + i * 48, 80, 330 + i * 48, 272);
            }
            note.Canvas.DrawText("This note is on a hidden layer.", new PDFFont(PDFFontFace.Helvetica, 12), null, black,
                330, 290, 0, PDFTextAlign.TopLeft);

            // The annotation: placed on the page, then given an appearance drawn on its canvas.
            SquareAnnotation square = new SquareAnnotation();
            page.Annotations.Add(square);
            square.Rectangle = new RectangleF(50, 320, 256, 90);
            square.Contents = "A square annotation; click to go to the first page.";
            square.Flags = PDFAnnotationFlags.Print | PDFAnnotationFlags.ReadOnly;
            square.Color = new PDFRgbColor(200, 0, 0);
            PDFGoToAction goToFirst = new PDFGoToAction();
            goToFirst.Destination = new PDFPageDestination { Page = target };
            square.MouseUp = goToFirst;
            PDFBasicCanvas appearance = square.Appearance.Canvas;
            appearance.DrawRectangle(null, new PDFBrush(new PDFRgbColor(255, 240, 150)), 3, 3, 250, 84, 0);
            appearance.DrawText("Annotation appearance", new PDFFont(PDFFontFace.TimesRoman, 18) { Bold = true }, null,
                new PDFBrush(new PDFRgbColor(200, 0, 0)), 128, 45, 0, PDFTextAlign.MiddleCenter);
            return page;
        }
    }
}
