/*
 * Tests the canvas and text layout by checking the written content stream and what poppler's tools
 * make of the saved page: pdftotext for word boxes, pdftoppm for pixels and pdffonts for the fonts
 * used. Run saves a document to a temporary file, runs a tool on it and returns the tool's
 * standard output, which Render and Words parse. A4Page, Run, Render and Page are shared with the
 * other test classes. Canvas coordinates start at the top left with y growing downwards, so pixels
 * and word boxes compare directly with the drawn values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;
using Xunit;

namespace GARSALIX.Tests
{
    public class DrawingTests
    {
        private static readonly PDFBrush Black = new PDFBrush(new PDFRgbColor(0, 0, 0));

        internal static PDFPage A4Page(PDFDocument document)
        {
            // The page size is set on the document before the page is added, so the new page is
            // A4, 595 by 842 points.
            document.PageSize = PDFPageSize.A4;
            return document.AddPage();
        }

        /// <summary>Saves the document to a temporary file and runs a poppler tool on it ({0} is the file).</summary>
        internal static byte[] Run(PDFDocument document, string tool, string arguments)
        {
            // GetTempFileName creates an empty file that Save then overwrites; the finally block
            // deletes it even when the tool or an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                document.Save(file);
                // arguments is a String.Format pattern, so any literal brace in it would have to
                // be doubled.
                ProcessStartInfo start = new ProcessStartInfo(tool, string.Format(arguments, file));
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                using (Process process = Process.Start(start))
                using (MemoryStream output = new MemoryStream())
                {
                    // Output is read to its end before waiting, so a large image cannot block the
                    // tool on a full pipe.
                    process.StandardOutput.BaseStream.CopyTo(output);
                    process.WaitForExit();
                    Assert.Equal(0, process.ExitCode);
                    return output.ToArray();
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>The words pdftotext finds on the first page, with their boxes (top-left of the crop box).</summary>
        private static Dictionary<string, double[]> Words(PDFDocument document)
        {
            // With -bbox, pdftotext writes an HTML page of word elements with coordinates in
            // points from the crop box's top-left corner, and - sends it to standard output.
            string html = Encoding.UTF8.GetString(Run(document, "pdftotext", "-f 1 -l 1 -cropbox -bbox {0} -"));
            Dictionary<string, double[]> words = new Dictionary<string, double[]>();
            // Each match gives xMin, yMin, xMax, yMax and the HTML-decoded word; a word that
            // occurs twice keeps the box of its last occurrence.
            foreach (Match m in Regex.Matches(html, "<word xMin=\"([^\"]+)\" yMin=\"([^\"]+)\" xMax=\"([^\"]+)\" yMax=\"([^\"]+)\">([^<]*)</word>"))
                words[System.Net.WebUtility.HtmlDecode(m.Groups[5].Value)] = Enumerable.Range(1, 4)
                    .Select(i => double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
            return words;
        }

        /// <summary>The first page's crop box rendered at 72 dpi (one pixel a point): RGB of the pixel at (x, y).</summary>
        internal static Func<int, int, int[]> Render(PDFDocument document)
        {
            // pdftoppm writes a binary PPM to standard output: P6, width, height, maximum value
            // 255, then three bytes a pixel, row by row.
            byte[] ppm = Run(document, "pdftoppm", "-f 1 -l 1 -cropbox -r 72 {0}");
            // Splitting the first 20 bytes into at most five parts leaves the pixel bytes in the
            // last part, while the four header fields are parsed.
            string[] header = Encoding.ASCII.GetString(ppm, 0, 20).Split(new[] { ' ', '\n' }, 5);
            int width = int.Parse(header[1]);
            // Rejoining the four fields with one separator each restores the header length: an A4
            // page's header "P6\n595 842\n255\n" is 15 bytes.
            int offset = Encoding.ASCII.GetByteCount(string.Join("\n", header.Take(4)) + "\n");
            // The pixel at (x, y) starts 3 × (y × width + x) bytes after the header; on A4, (1, 0)
            // starts at byte 18.
            return (x, y) => Enumerable.Range(0, 3).Select(c => (int)ppm[offset + 3 * (y * width + x) + c]).ToArray();
        }

        /// <summary>The dictionary of the saved document's page (0 first).</summary>
        internal static Dictionary<string, object> Page(PdfFile pdf, int page)
        {
            Dictionary<string, object> catalog = pdf.Dict(pdf.Trailer["/Root"]);
            // Indexes the /Kids of the root /Pages node directly, in page order.
            return pdf.Dict(((List<object>)pdf.Dict(catalog["/Pages"])["/Kids"])[page]);
        }

        /// <summary>The canvas content stream of the page as written (the one before the last).</summary>
        private static string CanvasContent(PdfFile pdf, int page)
        {
            List<object> contents = (List<object>)Page(pdf, page)["/Contents"];
            PdfFile.Stream canvas = (PdfFile.Stream)pdf.Resolve(contents[contents.Count - 2]);
            // Code page 1252 maps each byte to one character, so escaped strings and WinAnsi
            // characters such as é can be matched as written.
            return Encoding.GetEncoding(1252).GetString(PdfFile.Inflate(canvas.Data));
        }

        private static string CanvasContent(PDFDocument document)
        {
            return CanvasContent(PDFDocumentTests.Reopen(document), 0);
        }

        /// <summary>x and y of the text matrix (Tm) of each text drawn.</summary>
        private static List<double[]> TextOrigins(string content)
        {
            // Of the six Tm operands, the last two, e and f, are the text origin.
            return Regex.Matches(content, @"\S+ \S+ \S+ \S+ (\S+) (\S+) Tm").Cast<Match>()
                .Select(m => new[] { double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) })
                .ToList();
        }

        [Fact]
        public void LinesAndRectanglesShowWhereTheyWereDrawn()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas canvas = A4Page(document).Canvas;
            // A 4-point line at y 100 covers y 98 to 102, so y 95 is white.
            canvas.DrawLine(new PDFPen(new PDFRgbColor(0, 0, 255), 4), 100, 100, 300, 100);
            canvas.DrawRectangle(null, new PDFBrush(new PDFRgbColor(255, 0, 0)), 100, 200, 100, 50, 0);
            // This rectangle is only stroked: the outline at x 300 is green, while the inside at x
            // 350 stays white.
            canvas.DrawRectangle(new PDFPen(new PDFRgbColor(0, 128, 0), 4), null, 300, 200, 100, 50, 0);
            canvas.DrawRectangle(new PDFPen(new PDFRgbColor(0, 0, 0), 2), new PDFBrush(new PDFRgbColor(255, 255, 0)), 100, 400, 100, 50, 0);
            // turned 90 degrees counterclockwise around its top-left corner: it then lies above (100, 600)
            canvas.DrawRectangle(null, new PDFBrush(new PDFRgbColor(0, 0, 255)), 100, 600, 100, 20, 90);

            Func<int, int, int[]> pixel = Render(document);
            Assert.Equal(new[] { 0, 0, 255 }, pixel(200, 100));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(200, 95));
            Assert.Equal(new[] { 255, 0, 0 }, pixel(150, 225));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(150, 255));
            Assert.Equal(new[] { 0, 128, 0 }, pixel(300, 225));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(350, 225));
            Assert.Equal(new[] { 255, 255, 0 }, pixel(150, 425));
            Assert.Equal(new[] { 0, 0, 0 }, pixel(100, 425));
            // The turned rectangle spans x 100 to 120 and y 500 to 600, so (110, 550) is blue, and
            // (150, 610), where it would lie unturned, is white.
            Assert.Equal(new[] { 0, 0, 255 }, pixel(110, 550));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(150, 610));
        }

        [Fact]
        public void TextShowsInEachStandardFaceWhereItWasDrawn()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas canvas = A4Page(document).Canvas;
            PDFFontFace[] faces = { PDFFontFace.Helvetica, PDFFontFace.TimesRoman, PDFFontFace.Courier, PDFFontFace.Arial, PDFFontFace.Verdana };
            // Bold goes to odd indexes and italic to indexes above 2. So Times-Roman is bold,
            // Arial bold italic and Verdana italic, the names pdffonts is expected to list.
            for (int i = 0; i < faces.Length; i++)
                canvas.DrawText("Face" + i, new PDFFont(faces[i], 12) { Bold = i % 2 == 1, Italic = i > 2 }, null, Black, 100, 100 + 30 * i, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("Big", new PDFFont(PDFFontFace.Helvetica, 40), null, new PDFBrush(new PDFRgbColor(255, 0, 0)), 300, 300, 0, PDFTextAlign.BottomLeft);

            Dictionary<string, double[]> words = Words(document);
            for (int i = 0; i < faces.Length; i++)
            {
                Assert.Equal(100, words["Face" + i][0], 1);
                // TopLeft puts the top of the capitals at the given y, and pdftotext's box starts
                // a little higher, hence the range from 3 points above to 1 below.
                Assert.InRange(words["Face" + i][1], 100 + 30 * i - 3, 100 + 30 * i + 1);
            }
            // BottomLeft puts the baseline at 300, so the word's top is the capital height 40 ×
            // 0.718 = 28.72 higher, at 271.28.
            Assert.Equal(300 - 40 * 0.718, words["Big"][1], 1);
            Assert.Equal(300 + new PDFFont(PDFFontFace.Helvetica, 40).MeasureString("Big"), words["Big"][2], 1);

            string fonts = Encoding.ASCII.GetString(Run(document, "pdffonts", "-f 1 -l 1 {0}"));
            foreach (string name in new[] { "Helvetica ", "Times-Bold ", "Courier ", "Arial,BoldItalic ", "Verdana,Italic " })
                Assert.Contains(name, fonts);
            Func<int, int, int[]> pixel = Render(document);
            // Looks for any red pixel in the 60 by 28 area just above the baseline, x 300 to 359
            // and y 272 to 299.
            Assert.Contains(Enumerable.Range(300, 60).SelectMany(x => Enumerable.Range(272, 28).Select(y => pixel(x, y))),
                rgb => rgb.SequenceEqual(new[] { 255, 0, 0 }));
        }

        [Fact]
        public void CharactersAreMeasuredWithTheWidthsOfTheFaceAndStyle()
        {
            // Helvetica H e l l o: 722 556 222 222 556; bold: 722 556 278 278 611; Courier: 600 each
            Assert.Equal(22.78, new PDFFont(PDFFontFace.Helvetica, 10).MeasureString("Hello"), 6);
            // Widths are in thousandths of the font size: 2278 × 10 / 1000 = 22.78, the bold sum
            // 2445 gives 24.45, and Courier gives 5 × 600 × 20 / 1000 = 60.
            Assert.Equal(24.45, new PDFFont(PDFFontFace.Helvetica, 10) { Bold = true }.MeasureString("Hello"), 6);
            Assert.Equal(60, new PDFFont(PDFFontFace.Courier, 20).MeasureString("Hello"), 6);
            // the euro is WinAnsi code 128; Symbol measures by its own encoding (alpha 631)
            Assert.Equal(556, new PDFFont(PDFFontFace.Helvetica, 10).GetCharWidth('€'));
            Assert.Equal(631, new PDFFont(PDFFontFace.Symbol, 10).GetCharWidth('a'));
            // GetCharWidth and Descent stay in those units whatever the size, while AbsoluteHeight
            // scales the capital height: 718 at size 10 is 7.18.
            Assert.Equal(7.18, new PDFFont(PDFFontFace.Helvetica, 10).AbsoluteHeight, 6);
            Assert.Equal(-207, new PDFFont(PDFFontFace.Helvetica, 10).Metrics.Descent);
        }

        [Fact]
        public void TextIsBrokenAtSpacesAndLineBreaksToFitTheWidth()
        {
            PDFFont font = new PDFFont(PDFFontFace.Courier, 10); // 6 points a character
            PDFTextFormatOptions options = new PDFTextFormatOptions();
            // Courier 10 fits 48 / 6 = 8 characters: "one two " is exactly 8 with its trailing
            // space, which stays on the line, and "three" starts the next.
            Assert.Equal(new[] { "one two ", "three" }, TextLayoutHelper.SplitLines("one two three", font, 48, options));
            // A CR LF pair ends a line, the CR kept at its end and the LF dropped.
            Assert.Equal(new[] { "one\r", "two" }, TextLayoutHelper.SplitLines("one\r\ntwo", font, 100, options));
            // a word longer than the width is cut; a tab counts as four spaces
            Assert.Equal(new[] { "abcd", "ef" }, TextLayoutHelper.SplitLines("abcdef", font, 24, options));
            Assert.Equal(new[] { "    a" }, TextLayoutHelper.SplitLines("\ta", font, 100, options));
            // the first line of a paragraph is narrowed by the indent
            options.FirstLineIndent = 20;
            // The indent leaves 56 − 20 = 36 points, 6 characters, for the first line, so only
            // "one " fits. The next line has all 56 points, 9 characters, and "two three" is
            // exactly 9.
            Assert.Equal(new[] { "one ", "two three" }, TextLayoutHelper.SplitLines("one two three", font, 56, options));
            // 5 points is narrower than one 6-point character, so no line can be made.
            Assert.Empty(TextLayoutHelper.SplitLines("one", font, 5, options));
        }

        [Fact]
        public void LinesThatDoNotFitTheHeightAreLeftOutOrCut()
        {
            PDFFont font = new PDFFont(PDFFontFace.Helvetica, 10); // lines 10 apart, capitals 7.18 high
            List<string> lines = new List<string> { "a", "b", "c", "d" };
            double baseline;
            PDFTextFormatOptions options = new PDFTextFormatOptions { Align = PDFTextAlign.TopLeft, ClipText = PDFClipText.ClipWords };
            // From the top, the baselines lie at 7.18, 17.18 and 27.18; ClipWords stops at c,
            // whose baseline falls below the height 25.
            Assert.Equal(new[] { "a", "b" }, TextLayoutHelper.FitLines(lines, 25, font, options, out baseline));
            Assert.Equal(7.18, baseline, 6);
            options.ClipText = PDFClipText.ClipGlyphs;
            // ClipGlyphs also keeps c, whose line starts at 20 inside the box, but not d, which
            // starts at 30.
            Assert.Equal(new[] { "a", "b", "c" }, TextLayoutHelper.FitLines(lines, 25, font, options, out baseline));
            options.ClipText = PDFClipText.ClipNone;
            Assert.Equal(4, TextLayoutHelper.FitLines(lines, 25, font, options, out baseline).Count);
            // bottom alignment keeps the last lines, the last baseline on the bottom edge
            options = new PDFTextFormatOptions { Align = PDFTextAlign.BottomLeft, ClipText = PDFClipText.ClipWords };
            Assert.Equal(new[] { "c", "d" }, TextLayoutHelper.FitLines(lines, 25, font, options, out baseline));
            // Bottom alignment puts d's baseline on the bottom edge at 25 and c's 10 higher at 15,
            // which is the first baseline returned.
            Assert.Equal(15, baseline, 6);
        }

        [Fact]
        public void TextInABoxIsWrappedAlignedAndClipped()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas canvas = A4Page(document).Canvas;
            PDFFont font = new PDFFont(PDFFontFace.Courier, 10);
            // A 60-point box holds 10 Courier characters a line: "aaa bb cccc" would be 11, so
            // "aaa bb " ends the first line and "cccc dd " the second.
            canvas.DrawText("aaa bb cccc dd eee", font, null, Black, 100, 100, 60, 25,
                new PDFTextFormatOptions { Align = PDFTextAlign.TopRight, ClipText = PDFClipText.ClipGlyphs });
            string content = CanvasContent(document);

            // lines "aaa bb " and "cccc dd " fit 60 points, "eee" crosses the bottom and is cut
            Assert.Contains("100 100 m\n160 100 l\n160 125 l\n100 125 l\nh\nW\nn\n", content);
            List<double[]> origins = TextOrigins(content);
            Assert.Equal(3, origins.Count);
            // Right alignment measures each line without its trailing space: "aaa bb" is 36 from
            // the right edge 160, "cccc dd" 42 and "eee" 18. The first baseline lies 5.62,
            // Courier's capital height at size 10, below the top, and each next baseline is 10
            // lower.
            Assert.Equal(new[] { 160 - 36.0, 100 + 5.62 }, origins[0]);
            Assert.Equal(new[] { 160 - 42.0, 100 + 5.62 + 10 }, origins[1]);
            Assert.Equal(new[] { 160 - 18.0, 100 + 5.62 + 20 }, origins[2]);
            Assert.Contains("[(aaa bb)] TJ", content);
            Assert.Contains("[(cccc dd)] TJ", content);
        }

        [Fact]
        public void TextIsAlignedToItsPointAndTurnedAroundIt()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas canvas = A4Page(document).Canvas;
            PDFFont font = new PDFFont(PDFFontFace.Helvetica, 10); // "Hello" 22.78 wide, capitals 7.18 high
            canvas.DrawText("Hello", font, null, Black, 100, 200, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("Hello", font, null, Black, 100, 200, 0, PDFTextAlign.MiddleCenter);
            canvas.DrawText("Hello", font, null, Black, 100, 200, 0, PDFTextAlign.BottomRight);
            canvas.DrawText("Hello", font, null, Black, 100, 200, 0, PDFTextAlign.DescTop | PDFTextAlign.Left);
            canvas.DrawText("Hello", font, null, Black, 100, 200, 90, PDFTextAlign.TopLeft);
            List<double[]> origins = TextOrigins(CanvasContent(document));

            // TopLeft moves the baseline down by the capital height, to 200 + 7.18. MiddleCenter
            // moves by half of each dimension, to x 100 − 11.39 and y 200 + 3.59. BottomRight
            // keeps the baseline at 200 and starts the text 22.78 left of x 100.
            Assert.Equal(new[] { 100, 207.18 }, origins[0]);
            Assert.Equal(new[] { 88.61, 203.59 }, origins[1]);
            Assert.Equal(new[] { 77.22, 200.0 }, origins[2]);
            // DescTop places the baseline above the point, here at 197.516.
            Assert.Equal(new[] { 100, 200 - 1.2 * 2.07 }, origins[3].Select(v => Math.Round(v, 6)));
            // turned 90 degrees counterclockwise, "below the top" turns into "right of the point"
            Assert.Equal(new[] { 107.18, 200 }, origins[4].Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void TextIsEscapedInTheContentStreamAndTheRenderingModeFollowsPenAndBrush()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas canvas = A4Page(document).Canvas;
            PDFFont font = new PDFFont(PDFFontFace.Helvetica, 12);
            PDFPen pen = new PDFPen(new PDFRgbColor(0, 0, 255), 0.5);
            canvas.DrawText("a(b)c\\d é", font, null, Black, 100, 100, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("Pen", font, pen, null, 100, 150, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("Both", font, pen, Black, 100, 200, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("None", font, null, null, 100, 250, 0, PDFTextAlign.TopLeft);
            string content = CanvasContent(document);

            // Parentheses and the backslash are escaped with a backslash, while é is written as
            // its single WinAnsi byte.
            Assert.Contains("0 Tr\n/Helvetica 12 Tf\n[(a\\(b\\)c\\\\d é)] TJ", content);
            // With a pen only, the pen's colour and width are set and the text matrix flips y. The
            // baseline sits at 150 + 12 × 0.718 = 158.616, and mode 1 strokes the outlines.
            Assert.Contains("0 0 1 SC\n0.5 w\nBT\n1 0 0 -1 100 158.616 Tm\n1 Tr\n", content);
            // Mode 2 fills and strokes when both pen and brush are given; mode 3 draws invisibly
            // when neither is.
            Assert.Contains("2 Tr\n/Helvetica 12 Tf\n[(Both)] TJ", content);
            Assert.Contains("3 Tr\n/Helvetica 12 Tf\n[(None)] TJ", content);
            Assert.Contains("a(b)c\\d é", Encoding.UTF8.GetString(Run(document, "pdftotext", "-f 1 -l 1 {0} -")));
        }

        [Fact]
        public void EachFontIsRegisteredOncePerPageAndThePrivateKeysAreNotSaved()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas first = A4Page(document).Canvas;
            PDFCanvas second = A4Page(document).Canvas;
            PDFFont font = new PDFFont(PDFFontFace.TimesRoman, 10);
            first.DrawText("one", font, null, Black, 100, 100, 0, PDFTextAlign.TopLeft);
            first.DrawText("two", new PDFFont(PDFFontFace.TimesRoman, 14), null, Black, 100, 150, 0, PDFTextAlign.TopLeft);
            first.DrawText("three", new PDFFont(PDFFontFace.TimesRoman, 10) { Bold = true }, null, Black, 100, 200, 0, PDFTextAlign.TopLeft);
            second.DrawText("four", font, null, Black, 100, 100, 0, PDFTextAlign.TopLeft);

            PdfFile pdf = PDFDocumentTests.Reopen(document);
            string content = CanvasContent(pdf, 0);
            Dictionary<string, object> fonts = pdf.Dict(pdf.Dict(Page(pdf, 0)["/Resources"])["/Font"]);
            string[] drawn = { "/Times-Roman", "/Times-Bold" };
            // The same face in two sizes shares one resource, since the size goes on each Tf,
            // while the bold style is a separate font; /Helv is left out of the comparison.
            Assert.Equal(drawn, fonts.Keys.Where(k => k != "/Helv").OrderByDescending(k => k));
            foreach (string key in drawn)
            {
                Dictionary<string, object> dictionary = pdf.Dict(fonts[key]);
                Assert.Equal(key, dictionary["/BaseFont"].ToString());
                Assert.Equal("/WinAnsiEncoding", dictionary["/Encoding"].ToString());
                // /Src and /ResName are not written to the saved font dictionaries.
                Assert.False(dictionary.ContainsKey("/Src") || dictionary.ContainsKey("/ResName"));
            }
            // Both Times-Roman sizes select the same resource name.
            Assert.Equal(2, Regex.Matches(content, "/Times-Roman \\d+ Tf").Count);

            content = CanvasContent(pdf, 1);
            fonts = pdf.Dict(pdf.Dict(Page(pdf, 1)["/Resources"])["/Font"]);
            // The second page gets its own font resources, even for the font object already used
            // on the first page.
            Assert.Equal(new[] { "/Helv", "/Times-Roman" }, fonts.Keys.OrderBy(k => k));
            Assert.Contains("/Times-Roman 10 Tf", content);
        }

        [Fact]
        public void DrawingFollowsTheCropBoxAndThePageRotation()
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = A4Page(document);
            page.CropBox = new PDFRectangle(100, 100, 400, 600);
            page.Rotation = PDFRotationMode.Rotate90Degrees;
            page.Canvas.DrawRectangle(null, new PDFBrush(new PDFRgbColor(255, 0, 0)), 200, 100, 50, 20, 0);
            page.Canvas.DrawText("Corner", new PDFFont(PDFFontFace.Helvetica, 10), null, Black, 20, 50, 0, PDFTextAlign.TopLeft);

            // The canvas transform composes three steps: move to the crop box origin (100, 100),
            // turn 90 degrees, then flip y so canvas y grows downwards.
            Assert.Contains("1 0 0 1 100 100 cm\n0 1 -1 0 0 0 cm\n1 0 0 -1 0 0 cm\n", CanvasContent(document));
            // shown turned, the crop box is 500 x 300 and its top-left corner is (0, 0)
            Func<int, int, int[]> pixel = Render(document);
            // The red rectangle at (200, 100, 50, 20) shows at x 200 to 250 and y 100 to 120, so
            // (225, 110) is red and (225, 125) is white.
            Assert.Equal(new[] { 255, 0, 0 }, pixel(225, 110));
            Assert.Equal(new[] { 255, 255, 255 }, pixel(225, 125));
            // The word's top-left corner lands at (20, 50), where the text was drawn.
            Assert.Equal(new[] { 20.0, 50.0 }, Words(document)["Corner"].Take(2).Select(v => Math.Round(v)));
        }
    }
}
