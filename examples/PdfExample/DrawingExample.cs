/*
 * Adds one A4 portrait page that exercises the canvas: pens of several widths and a dash pattern,
 * stroked and filled rectangles, the built-in faces and styles, text anchored by alignment or
 * turned by an angle, and text wrapped in boxes. Each call takes a pen for outlines and a brush
 * for fills, and null leaves that part out.
 */
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace PdfExample
{
    /// <summary>
    /// A page of lines, rectangles and text in the standard fonts. Coordinates are points from
    /// the page's top-left corner.
    /// </summary>
    internal static class DrawingExample
    {
        internal static PDFPage AddDrawingPage(PDFDocument document)
        {
            // Size and orientation are set again because the document keeps whatever the previous
            // caller left, such as the 400 by 300 size that Program sets, and AddPage takes them
            // from there.
            document.PageSize = PDFPageSize.A4;
            document.PageOrientation = PDFPageOrientation.Portrait;
            PDFPage page = document.AddPage();
            PDFCanvas canvas = page.Canvas;
            PDFRgbColor black = new PDFRgbColor(0, 0, 0);
            PDFRgbColor red = new PDFRgbColor(220, 0, 0);
            PDFRgbColor blue = new PDFRgbColor(0, 0, 200);
            PDFRgbColor green = new PDFRgbColor(0, 150, 0);
            PDFBrush blackBrush = new PDFBrush(black);

            canvas.DrawText("Lines, rectangles and text", new PDFFont(PDFFontFace.Helvetica, 20) { Bold = true },
                null, blackBrush, 50, 40, 0, PDFTextAlign.TopLeft);

            // Lines: widths and colours, a dashed line.
            canvas.DrawLine(new PDFPen(black, 0.5), 50, 80, 545, 80);
            // Like the line above, these run from x 50 to 545, which leaves 50 points at each side
            // of the 595-point A4 width.
            canvas.DrawLine(new PDFPen(red, 2), 50, 90, 545, 90);
            // A dash pattern of 12 and 6 draws 12 points of line, then leaves 6 points blank, and
            // repeats.
            canvas.DrawLine(new PDFPen(blue, 4) { DashPattern = new double[] { 12, 6 } }, 50, 102, 545, 102);
            canvas.DrawLine(new PDFPen(green, 1), 50, 110, 150, 170);

            // Rectangles: stroked, filled, both, rotated 30 degrees around the top-left corner.
            canvas.DrawRectangle(new PDFPen(blue, 2), null, 180, 120, 80, 50, 0);
            // After the pen and brush come x, y, width, height and a rotation angle. A null pen
            // fills without an outline, just as the null brush above strokes without filling.
            canvas.DrawRectangle(null, new PDFBrush(red), 280, 120, 80, 50, 0);
            canvas.DrawRectangle(new PDFPen(black, 1), new PDFBrush(new PDFRgbColor(255, 220, 0)), 380, 120, 80, 50, 0);
            canvas.DrawRectangle(new PDFPen(green, 1.5), null, 480, 160, 50, 30, 30);

            // Each standard face.
            double y = 200;
            string[] names = { "Helvetica", "Times", "Courier", "Arial", "Verdana" };
            PDFFontFace[] faces = { PDFFontFace.Helvetica, PDFFontFace.TimesRoman, PDFFontFace.Courier, PDFFontFace.Arial, PDFFontFace.Verdana };
            // Each face gets one row. y starts at 200 and grows by 20, so the five rows sit at 200
            // to 280 and y is 300 when the loop ends.
            for (int i = 0; i < faces.Length; i++)
            {
                canvas.DrawText(names[i] + " regular", new PDFFont(faces[i], 12), null, blackBrush, 50, y, 0, PDFTextAlign.TopLeft);
                canvas.DrawText("bold", new PDFFont(faces[i], 12) { Bold = true }, null, blackBrush, 230, y, 0, PDFTextAlign.TopLeft);
                canvas.DrawText("italic", new PDFFont(faces[i], 12) { Italic = true }, null, blackBrush, 330, y, 0, PDFTextAlign.TopLeft);
                canvas.DrawText("bold italic", new PDFFont(faces[i], 12) { Bold = true, Italic = true }, null, blackBrush, 430, y, 0, PDFTextAlign.TopLeft);
                y += 20;
            }
            canvas.DrawText("abgd", new PDFFont(PDFFontFace.Symbol, 14), null, blackBrush, 50, y, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("3456", new PDFFont(PDFFontFace.ZapfDingbats, 14), null, blackBrush, 230, y, 0, PDFTextAlign.TopLeft);

            // Sizes and colours; outlined text.
            canvas.DrawText("8 pt", new PDFFont(PDFFontFace.Helvetica, 8), null, new PDFBrush(blue), 50, 340, 0, PDFTextAlign.BottomLeft);
            // BottomLeft anchors the bottom of each text at y 340, so texts from 8 to 32 points
            // share one bottom edge.
            canvas.DrawText("16 pt", new PDFFont(PDFFontFace.Helvetica, 16), null, new PDFBrush(green), 100, 340, 0, PDFTextAlign.BottomLeft);
            canvas.DrawText("32 pt", new PDFFont(PDFFontFace.Helvetica, 32), null, new PDFBrush(red), 180, 340, 0, PDFTextAlign.BottomLeft);
            // A pen with a null brush outlines the glyphs without filling them.
            canvas.DrawText("Outline", new PDFFont(PDFFontFace.TimesRoman, 32) { Bold = true }, new PDFPen(blue, 0.8), null, 320, 340, 0, PDFTextAlign.BottomLeft);

            // Alignment around a cross at (297, 400), and text turned 45 degrees.
            canvas.DrawLine(new PDFPen(red, 0.5), 197, 400, 397, 400);
            canvas.DrawLine(new PDFPen(red, 0.5), 297, 370, 297, 430);
            PDFFont aligned = new PDFFont(PDFFontFace.Helvetica, 10);
            // With y growing downward, TopRight puts this text left of and below the cross, and
            // BottomLeft puts the next one right of and above it.
            canvas.DrawText("TopRight", aligned, null, blackBrush, 297, 400, 0, PDFTextAlign.TopRight);
            canvas.DrawText("BottomLeft", aligned, null, blackBrush, 297, 400, 0, PDFTextAlign.BottomLeft);
            canvas.DrawText("turned 45", aligned, null, new PDFBrush(blue), 450, 430, 45, PDFTextAlign.BottomLeft);

            // Text in boxes: wrapped, centred, clipped to the box.
            PDFPen boxPen = new PDFPen(new PDFRgbColor(128, 128, 128), 0.5);
            string paragraph = "Text in a box is broken into lines at spaces so that each line fits the width; " +
                "what does not fit the height is left out, or cut at the edge.";
            canvas.DrawRectangle(boxPen, null, 50, 460, 150, 80, 0);
            // This overload takes x, y, width and height for the box. The rectangle drawn just
            // before uses the same four numbers, so the box edges show around the text.
            canvas.DrawText(paragraph, new PDFFont(PDFFontFace.TimesRoman, 11), null, blackBrush, 50, 460, 150, 80,
                new PDFTextFormatOptions { Align = PDFTextAlign.TopLeft, ClipText = PDFClipText.ClipWords });
            canvas.DrawRectangle(boxPen, null, 220, 460, 150, 80, 0);
            canvas.DrawText(paragraph, new PDFFont(PDFFontFace.Helvetica, 9), null, blackBrush, 220, 460, 150, 80,
                new PDFTextFormatOptions { Align = PDFTextAlign.MiddleCenter, ClipText = PDFClipText.ClipWords });
            canvas.DrawRectangle(boxPen, null, 390, 460, 150, 40, 0);
            // This box is only 40 points high, so less of the paragraph fits. ClipGlyphs cuts the
            // text at the edge, where ClipWords above leaves out words that do not fit.
            canvas.DrawText(paragraph, new PDFFont(PDFFontFace.Courier, 10), null, new PDFBrush(red), 390, 460, 150, 40,
                new PDFTextFormatOptions { Align = PDFTextAlign.TopRight, ClipText = PDFClipText.ClipGlyphs });

            // Parentheses and backslashes delimit and escape PDF string literals, so this line
            // shows that they are written out correctly.
            canvas.DrawText("Escaped: (parentheses) and \\backslash\\", new PDFFont(PDFFontFace.Courier, 11), null, blackBrush,
                50, 580, 0, PDFTextAlign.TopLeft);
            return page;
        }
    }
}
