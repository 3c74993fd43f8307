/*
 * Checks what PDFDocument writes when saved: page boxes and rotation, bookmarks, document
 * information, catalog entries, the version header, the escaping of strings and names, number
 * formatting, and the Flate and LZW stream codecs. Reopen saves into a memory stream and parses
 * the bytes with PdfFile; the image and layer tests use it too. Outline follows the top-level
 * bookmarks through /First and /Next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;
using Xunit;

namespace GARSALIX.Tests
{
    public class PDFDocumentTests
    {
        /// <summary>
        /// PdfFile reads PDF numbers as double, so any other element type in the array makes the
        /// cast fail.
        /// </summary>
        private static double[] Numbers(object array)
        {
            return ((List<object>)array).Select(n => (double)n).ToArray();
        }

        /// <summary>
        /// Each call saves the document again, so calling it twice checks that saving can be
        /// repeated.
        /// </summary>
        internal static PdfFile Reopen(PDFDocument document)
        {
            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            return new PdfFile(stream.ToArray());
        }

        private static List<Dictionary<string, object>> Outline(PdfFile pdf, Dictionary<string, object> catalog)
        {
            List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
            object next = pdf.Dict(catalog["/Outlines"])["/First"];
            // Only the top level is walked; children hung under /First of an item are not visited.
            while (next != null)
            {
                Dictionary<string, object> item = pdf.Dict(next);
                items.Add(item);
                next = item.ContainsKey("/Next") ? item["/Next"] : null;
            }
            return items;
        }

        [Fact]
        public void SavedFileHoldsThePagesBookmarksAndInformationSet()
        {
            PDFDocument document = new PDFDocument();
            // Size and orientation settings apply to the pages added afterwards: the first page is
            // A4 portrait, the second Letter landscape, the third 400 × 300 points.
            document.PageSize = PDFPageSize.A4;
            PDFPage first = document.AddPage();
            document.PageSize = PDFPageSize.Letter;
            document.PageOrientation = PDFPageOrientation.Landscape;
            document.AddPage();
            document.PageOrientation = PDFPageOrientation.Portrait;
            document.PageWidth = 400;
            document.PageHeight = 300;
            PDFPage third = document.AddPage();
            third.CropBox = new PDFRectangle(10, 10, 390, 290);
            document.Bookmarks.Add("First page", new PDFRgbColor(0, 0, 255), true, PDFBookmarkDisplayStyle.Bold, first, 842);
            document.Bookmarks.Add("Third page", new PDFRgbColor(255, 0, 0), true, PDFBookmarkDisplayStyle.Italic, third, 300);
            PDFDocumentInformation information = new PDFDocumentInformation();
            information.Title = "Report";
            information.Author = "회계팀";
            information.CreationDate = new DateTime(2024, 3, 5, 14, 30, 0);
            document.DocumentInformation = information;
            document.ViewerPreferences = new PDFViewerPreferences();
            document.ViewerPreferences.DisplayDocTitle = true;
            document.DisplayMode = PDFDisplayMode.UseOutlines;
            document.PageLayout = PDFPageLayout.OneColumn;
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            document.Save(path);
            byte[] bytes = File.ReadAllBytes(path);
            File.Delete(path);

            Assert.StartsWith("%PDF-1.4\n%", Encoding.ASCII.GetString(bytes, 0, 10));
            PdfFile pdf = new PdfFile(bytes);
            // Parsing every object listed in the cross-reference table proves each offset points
            // at a readable object.
            foreach (int number in pdf.Offsets.Keys)
                pdf.Object(number);
            // /Size is one more than the highest object number because numbering counts object 0.
            Assert.Equal((double)(pdf.Offsets.Keys.Max() + 1), pdf.Trailer["/Size"]);

            Dictionary<string, object> catalog = pdf.Dict(pdf.Trailer["/Root"]);
            Assert.Equal("/Catalog", catalog["/Type"].ToString());
            Assert.Equal("/UseOutlines", catalog["/PageMode"].ToString());
            Assert.Equal("/OneColumn", catalog["/PageLayout"].ToString());
            Assert.Equal(true, pdf.Dict(catalog["/ViewerPreferences"])["/DisplayDocTitle"]);

            Dictionary<string, object> pages = pdf.Dict(catalog["/Pages"]);
            List<object> kids = (List<object>)pages["/Kids"];
            Assert.Equal(3.0, pages["/Count"]);
            Assert.Equal(new double[] { 0, 0, 595, 842 }, Numbers(pdf.Dict(kids[0])["/MediaBox"]));
            // The landscape Letter page keeps the 612 × 792 MediaBox and gets /Rotate 90 instead
            // of swapped width and height.
            Assert.Equal(new double[] { 0, 0, 612, 792 }, Numbers(pdf.Dict(kids[1])["/MediaBox"]));
            Assert.Equal(90.0, pdf.Dict(kids[1])["/Rotate"]);
            Assert.Equal(new double[] { 0, 0, 400, 300 }, Numbers(pdf.Dict(kids[2])["/MediaBox"]));
            Assert.Equal(new double[] { 10, 10, 390, 290 }, Numbers(pdf.Dict(kids[2])["/CropBox"]));

            // Each page's canvas stream is closed and compressed; the unlicensed build stamps
            // every page with the evaluation text.
            List<object> contents = (List<object>)pdf.Dict(kids[0])["/Contents"];
            PdfFile.Stream canvas = (PdfFile.Stream)pdf.Resolve(contents[1]);
            Assert.Equal("/FlateDecode", canvas.Dictionary["/Filter"].ToString());
            // A canvas with nothing drawn still saves a balanced save/restore pair.
            Assert.Equal("q\nQ\n", Encoding.ASCII.GetString(PdfFile.Inflate(canvas.Data)));
            PdfFile.Stream stamp = (PdfFile.Stream)pdf.Resolve(contents[2]);
            // The stamp stream is read without inflating, so it is stored uncompressed.
            Assert.Contains("evaluation version", Encoding.ASCII.GetString(stamp.Data));

            List<Dictionary<string, object>> bookmarks = Outline(pdf, catalog);
            Assert.Equal(new[] { "First page", "Third page" }, bookmarks.Select(b => PdfFile.Text(b["/Title"])));
            // Colour components are scaled from 0..255 to 0..1, so blue 255 becomes 1.
            Assert.Equal(new double[] { 0, 0, 1 }, Numbers(bookmarks[0]["/C"]));
            // In the outline flags bold is 2 and italic is 1, so 2 matches
            // PDFBookmarkDisplayStyle.Bold.
            Assert.Equal(2.0, bookmarks[0]["/F"]);
            // The /XYZ destination is [page /XYZ left top zoom], so index 3 holds the top of 300
            // passed when the bookmark was added.
            List<object> target = (List<object>)pdf.Dict(bookmarks[1]["/A"])["/D"];
            Assert.Equal(((PdfFile.Ref)kids[2]).Number, ((PdfFile.Ref)target[0]).Number);
            Assert.Equal("/XYZ", target[1].ToString());
            Assert.Equal(300.0, target[3]);
            Assert.Equal("/GoTo", pdf.Dict(bookmarks[0]["/A"])["/S"].ToString());

            Dictionary<string, object> info = pdf.Dict(pdf.Trailer["/Info"]);
            Assert.Equal("Report", PdfFile.Text(info["/Title"]));
            Assert.Equal("회계팀", PdfFile.Text(info["/Author"]));
            // Only the D:YYYYMMDDHHmmSS prefix is compared, since a time-zone part may follow it.
            Assert.StartsWith("D:20240305143000", PdfFile.Text(info["/CreationDate"]));
        }

        [Fact]
        public void SavingToAStreamThatIsNotAFileOrMemoryGoesThroughABuffer()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            MemoryStream target = new MemoryStream();
            // BufferedStream is neither a file nor a memory stream; disposing it flushes into
            // target, whose ToArray still works after disposal.
            using (BufferedStream stream = new BufferedStream(target))
                document.Save(stream);

            PdfFile pdf = new PdfFile(target.ToArray());
            Dictionary<string, object> pages = pdf.Dict(pdf.Dict(pdf.Trailer["/Root"])["/Pages"]);
            // With no size set, a page gets the Letter default of 612 × 792.
            Assert.Equal(new double[] { 0, 0, 612, 792 }, Numbers(pdf.Dict(((List<object>)pages["/Kids"])[0])["/MediaBox"]));
        }

        [Fact]
        public void VersionIsWrittenToCatalogAndHeaderAndUnknownIsRefused()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            document.PDFVersion = PDFVersion.Version16;
            Assert.Equal(PDFVersion.Version16, document.PDFVersion);
            Assert.Throws<ArgumentOutOfRangeException>(() => document.PDFVersion = PDFVersion.Unknown);

            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            Assert.StartsWith("%PDF-1.6\n", Encoding.ASCII.GetString(stream.ToArray(), 0, 9));
            PdfFile pdf = new PdfFile(stream.ToArray());
            // The catalog's /Version is written as the name /1.6, alongside the %PDF-1.6 header.
            Assert.Equal("/1.6", pdf.Dict(pdf.Trailer["/Root"])["/Version"].ToString());
        }

        [Fact]
        public void RemovingABookmarkRelinksItsNeighbours()
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = document.AddPage();
            foreach (string title in new[] { "one", "two", "three" })
                document.Bookmarks.Add(title, new PDFRgbColor(0, 0, 0), true, PDFBookmarkDisplayStyle.Regular, page, 700);
            // Removes "two", the middle of the three bookmarks.
            document.Bookmarks.RemoveAt(1);

            PdfFile pdf = Reopen(document);
            Dictionary<string, object> catalog = pdf.Dict(pdf.Trailer["/Root"]);
            List<Dictionary<string, object>> bookmarks = Outline(pdf, catalog);
            Assert.Equal(new[] { "one", "three" }, bookmarks.Select(b => PdfFile.Text(b["/Title"])));
            Dictionary<string, object> outlines = pdf.Dict(catalog["/Outlines"]);
            // The outline's /Last and the /Prev of "three" must both skip the removed item.
            Assert.Equal("three", PdfFile.Text(pdf.Dict(outlines["/Last"])["/Title"]));
            Assert.Equal("one", PdfFile.Text(pdf.Dict(bookmarks[1]["/Prev"])["/Title"]));
        }

        [Fact]
        public void AnExpandedBookmarkStaysOpenWhenItGetsChildren()
        {
            PDFDocument document = new PDFDocument();
            PDFPage page = document.AddPage();
            PDFBookmark parent = document.Bookmarks.Add("parent", new PDFRgbColor(0, 0, 0), true, PDFBookmarkDisplayStyle.Regular, page, 700);
            parent.Bookmarks.Add("child", new PDFRgbColor(0, 0, 0), true, PDFBookmarkDisplayStyle.Regular, page, 600);

            Assert.True(parent.Expanded);
            PdfFile pdf = Reopen(document);
            // A positive /Count marks the parent as open, with one visible descendant.
            Assert.Equal(1.0, Outline(pdf, pdf.Dict(pdf.Trailer["/Root"]))[0]["/Count"]);
        }

        [Fact]
        public void StringsEscapeDelimitersAndControlsAndTextBeyondLatin1IsUtf16()
        {
            PDFDocument document = new PDFDocument();
            document.AddPage();
            document.DocumentInformation = new PDFDocumentInformation();
            document.DocumentInformation.Title = "a(b)c\\d\r\n\t";
            document.DocumentInformation.Subject = "café";
            document.DocumentInformation.Author = "가";
            MemoryStream stream = new MemoryStream();
            document.Save(stream);

            // Code page 28591 maps each byte to one character, so raw bytes can be matched as
            // text.
            string text = Encoding.GetEncoding(28591).GetString(stream.ToArray());
            // Parentheses and backslashes are escaped with a backslash, and CR, LF and tab become
            // \r, \n and \t.
            Assert.Contains("/Title (a\\(b\\)c\\\\d\\r\\n\\t)", text);
            // é fits in one byte, so it is written as the single byte E9.
            Assert.Contains("/Subject (caf\u00E9)", text);
            // 가 is U+AC00, so the string is written as UTF-16BE with the FE FF byte order mark
            // followed by the bytes AC 00.
            Assert.Contains("/Author (\u00FE\u00FF\u00AC\u0000)", text);
        }

        [Fact]
        public void NamesEscapeDelimitersWhitespaceHashAndHighBytes()
        {
            // Space, /, #, ( and the byte E9 each become # followed by two hex digits: #20, #2F,
            // #23, #28 and #E9.
            Assert.Equal("A#20B#2FC#23D#28#E9", PDFUtilities.EscapeName("A B/C#D(\u00E9"));
            Assert.Equal("A B/C#D(\u00E9", PDFUtilities.UnescapeName("A#20B#2FC#23D#28#E9"));
        }

        [Fact]
        public void NumbersAreWrittenWithAPointAndNoExponent()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The German culture uses a comma as the decimal separator, so these results prove the
            // formatting ignores the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("0.5", new PDFNumber(0.5).ToString());
                Assert.Equal("-1234.56789", new PDFNumber(-1234.56789).ToString());
                // A large integer is written in full without an exponent, and 1e-12 rounds to 0.
                Assert.Equal("12345678901", new PDFNumber(12345678901).ToString());
                Assert.Equal("0", new PDFNumber(1e-12).ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FlateStreamsAreZlibAndInflateBack()
        {
            byte[] content = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("0 0 m 100 100 l S\n", 50)));
            byte[] compressed = PDFUtilities.EncodeFlate(content);

            // The first two bytes are a zlib header, whose 16-bit big-endian value is always a
            // multiple of 31.
            Assert.Equal(0, ((compressed[0] << 8) | compressed[1]) % 31);
            Assert.Equal(content, PdfFile.Inflate(compressed));
            // Computes Adler-32 over the uncompressed content and compares it with the big-endian
            // checksum in the last four bytes of the zlib stream.
            uint a = 1, b = 0;
            foreach (byte c in content) { a = (a + c) % 65521; b = (b + a) % 65521; }
            int n = compressed.Length;
            Assert.Equal((b << 16) | a, (uint)(compressed[n - 4] << 24 | compressed[n - 3] << 16 | compressed[n - 2] << 8 | compressed[n - 1]));
            // DecodeStream, picking the codec from the filter name, must give back the same
            // content.
            Assert.Equal(content, PDFUtilities.DecodeStream(compressed, "/FlateDecode"));
        }

        [Fact]
        public void LzwStreamsDecodeWithEarlyChange()
        {
            // The example from the LZWDecode description of the PDF reference.
            byte[] encoded = { 0x80, 0x0B, 0x60, 0x50, 0x22, 0x0C, 0x0C, 0x85, 0x01 };
            Assert.Equal("-----A---B", Encoding.ASCII.GetString(PDFUtilities.DecodeStream(encoded, "/LZWDecode")));
        }
    }
}
