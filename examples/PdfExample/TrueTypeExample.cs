/*
 * Adds an A4 page whose text is drawn in NanumGothic, NanumMyeongjo and NanumGothic Bold, loaded
 * from an absolute folder, so it works only where those font files exist. A font can come from a
 * path or from an open stream, and a font already loaded can be reused at another size.
 */
using System.IO;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace PdfExample
{
    /// <summary>
    /// A page of Korean and Latin text in TrueType fonts from Debian's fonts-nanum, embedded as
    /// subsets: NanumGothic and NanumMyeongjo with Unicode (Identity-H) codes, NanumGothic Bold
    /// as a simple TrueType font for Latin text.
    /// </summary>
    internal static class TrueTypeExample
    {
        private const string FontFolder = "/usr/share/fonts/truetype/nanum/";

        internal static PDFPage AddTrueTypePage(PDFDocument document)
        {
            document.PageSize = PDFPageSize.A4;
            document.PageOrientation = PDFPageOrientation.Portrait;
            PDFPage page = document.AddPage();
            PDFCanvas canvas = page.Canvas;
            PDFBrush black = new PDFBrush(new PDFRgbColor(0, 0, 0));

            TrueTypeFont gothic = new TrueTypeFont(FontFolder + "NanumGothic.ttf", 20, true, true);
            canvas.DrawText("회계 보고서 2024년 5월", gothic, null, black, 50, 50, 0, PDFTextAlign.TopLeft);
            // The same face as gothic at 12 points, used for both body lines below.
            TrueTypeFont body = new TrueTypeFont(gothic, 12);
            canvas.DrawText("수입 합계: 1,250,000원 (Income total)", body, null, black, 50, 90, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("지출 합계: 980,000원 (Expenses total)", body, null, new PDFBrush(new PDFRgbColor(200, 0, 0)), 50, 110, 0, PDFTextAlign.TopLeft);

            // File.OpenRead throws if the font file is missing. Every use of myeongjo stays inside
            // this block, while the stream is still open.
            using (FileStream stream = File.OpenRead(FontFolder + "NanumMyeongjo.ttf"))
            {
                TrueTypeFont myeongjo = new TrueTypeFont(stream, 12, true, true);
                string paragraph = "이 문서는 트루타입 글꼴로 그린 한글과 Latin 글자를 보여 줍니다. " +
                    "글꼴은 쓰인 글자만 담아 문서에 들어갑니다.";
                canvas.DrawRectangle(new PDFPen(new PDFRgbColor(128, 128, 128), 0.5), null, 50, 140, 300, 60, 0);
                canvas.DrawText(paragraph, myeongjo, null, black, 50, 140, 300, 60,
                    new PDFTextFormatOptions { Align = PDFTextAlign.TopLeft });
            }

            // Only the last argument differs from the fonts above. This is the simple TrueType
            // font, so its text keeps to Latin letters, including accented ones such as é and ï.
            TrueTypeFont latin = new TrueTypeFont(FontFolder + "NanumGothicBold.ttf", 14, true, false);
            canvas.DrawText("Latin text in a simple TrueType font: Café, naïve", latin, null,
                new PDFBrush(new PDFRgbColor(0, 0, 200)), 50, 230, 0, PDFTextAlign.TopLeft);
            return page;
        }
    }
}
