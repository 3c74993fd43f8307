/*
 * Tests TrueTypeFont output: Type0 fonts with Identity-H encoding and subsets, simple TrueType
 * fonts with WinAnsi widths, ToUnicode maps, embedding choices and fonts taken from a collection.
 * FontFile reads the same font files independently, so each check compares what the PDF holds with
 * the file's own advance widths, cmap glyph ids and outline lengths. Documents come from
 * DocumentWithText or a hand-built page and are read back through PDFDocumentTests.Reopen. The
 * helpers then walk the first page's font resources down to the descendant font, its descriptor
 * and the embedded font stream. pdftotext checks text extraction, and Collection builds a .ttc in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using Xunit;

namespace GARSALIX.Tests
{
    public class TrueTypeTests
    {
        /// <summary>
        /// These are fixed system paths, so the tests need these font files installed; each file is
        /// read both through TrueTypeFont and through FontFile.
        /// </summary>
        private const string Gothic = "/usr/share/fonts/truetype/nanum/NanumGothic.ttf";
        private const string Myeongjo = "/usr/share/fonts/truetype/nanum/NanumMyeongjo.ttf";
        private const string DejaVu = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private const string Korean = "회계 보고서 Report 2024";
        private static readonly PDFBrush Black = new PDFBrush(new PDFRgbColor(0, 0, 0));

        /// <summary>
        /// Reads a TrueType file on its own, for the tests to check the library against: units per
        /// em, advance widths (hmtx), the glyph of a character (Windows Unicode cmap, format 4) and
        /// the length of each glyph's outline (loca).
        /// </summary>
        private class FontFile
        {
            private readonly byte[] data;
            /// <summary>
            /// Maps each table tag to the table's byte offset, filled once from the table
            /// directory.
            /// </summary>
            private readonly Dictionary<string, int> tables = new Dictionary<string, int>();

            internal FontFile(byte[] data)
            {
                this.data = data;
                // numTables is at byte 4. Directory entries of 16 bytes start at byte 12, each
                // holding a 4-byte tag, a checksum and, at +8, the offset. A repeated tag keeps
                // the last offset.
                for (int i = 0; i < U16(4); i++)
                    tables[Encoding.ASCII.GetString(data, 12 + 16 * i, 4)] = (int)U32(12 + 16 * i + 8);
            }

            /// <summary>
            /// Reads big-endian, as all TrueType integers are.
            /// </summary>
            private int U16(int offset) { return (data[offset] << 8) | data[offset + 1]; }
            private uint U32(int offset) { return ((uint)U16(offset) << 16) | (uint)U16(offset + 2); }

            /// <summary>
            /// unitsPerEm sits 18 bytes into head, and numGlyphs 4 bytes into maxp.
            /// </summary>
            internal int UnitsPerEm { get { return U16(tables["head"] + 18); } }
            internal int NumGlyphs { get { return U16(tables["maxp"] + 4); } }

            internal int Advance(int glyph)
            {
                // numberOfHMetrics comes from hhea. Glyphs past the last full metric share its
                // advance, hence the Min: with 100 long metrics, glyph 250 reads entry 99. Each
                // entry is 4 bytes, advance first.
                int longMetrics = U16(tables["hhea"] + 34);
                return U16(tables["hmtx"] + 4 * Math.Min(glyph, longMetrics - 1));
            }

            internal int Glyph(char c)
            {
                int cmap = tables["cmap"];
                // Scans the 8-byte encoding records after the 4-byte header for platform 3,
                // encoding 1 with a format 4 subtable. Other subtables are skipped, and a
                // character found in none maps to glyph 0.
                for (int i = 0; i < U16(cmap + 2); i++)
                {
                    int sub = cmap + (int)U32(cmap + 8 + 8 * i);
                    if (U16(cmap + 4 + 8 * i) != 3 || U16(cmap + 6 + 8 * i) != 1 || U16(sub) != 4)
                        continue;
                    // Halving segCountX2 gives the segment count. The endCode, startCode, idDelta
                    // and idRangeOffset arrays follow in that order, with a 2-byte pad after
                    // endCode that makes startCode begin at offset 16.
                    int segments = U16(sub + 6) / 2;
                    for (int s = 0; s < segments; s++)
                    {
                        int end = U16(sub + 14 + 2 * s), start = U16(sub + 16 + 2 * segments + 2 * s);
                        if (c < start || c > end)
                            continue;
                        int delta = U16(sub + 16 + 4 * segments + 2 * s);
                        int rangeAt = sub + 16 + 6 * segments + 2 * s, range = U16(rangeAt);
                        // With idRangeOffset 0 the glyph is the code plus idDelta. Otherwise the
                        // offset counts from the idRangeOffset entry itself to a slot in the glyph
                        // id array, and a zero found there stays 0.
                        int glyph = range == 0 ? c : U16(rangeAt + range + 2 * (c - start));
                        // idDelta is read unsigned and the sum is masked to 16 bits, which equals
                        // adding it as signed: code 0x41 with delta 0xFFE3 (-29) gives 0x10024,
                        // masked to 0x24, glyph 36.
                        return glyph == 0 ? 0 : (glyph + delta) & 0xFFFF;
                    }
                }
                return 0;
            }

            internal int OutlineLength(int glyph)
            {
                int loca = tables["loca"];
                // indexToLocFormat is at head+50. A value of 0 means 16-bit loca entries holding
                // half the offset, so the difference is doubled; otherwise the entries are 32-bit.
                // Each length is the next glyph's offset minus this one's, and 0 marks a glyph
                // with no outline.
                if (U16(tables["head"] + 50) == 0)
                    return 2 * (U16(loca + 2 * glyph + 2) - U16(loca + 2 * glyph));
                return (int)(U32(loca + 4 * glyph + 4) - U32(loca + 4 * glyph));
            }

            /// <summary>The glyphs a composite glyph is made of; none for a simple or empty glyph.</summary>
            internal List<int> Components(int glyph)
            {
                List<int> components = new List<int>();
                int loca = tables["loca"];
                // Finds the start of the glyph in glyf, reading loca the same way OutlineLength
                // does.
                int at = tables["glyf"] + (U16(tables["head"] + 50) == 0 ? 2 * U16(loca + 2 * glyph) : (int)U32(loca + 4 * glyph));
                // numberOfContours is signed: 0 or more means a simple glyph, and a negative value
                // means a composite.
                if (OutlineLength(glyph) == 0 || (short)U16(at) >= 0)
                    return components;
                // flags starts at 0x20 (more components) so that the loop runs at least once.
                // Components follow the 10-byte glyph header: flags, glyph index, two arguments
                // taking 4 bytes if flag 1 is set or 2 otherwise, then a scale of 2 bytes (0x8), 4
                // (0x40) or 8 (0x80). Only direct components are listed, not their own components.
                for (int flags = 0x20, p = at + 10; (flags & 0x20) != 0; )
                {
                    flags = U16(p);
                    components.Add(U16(p + 2));
                    p += 4 + ((flags & 1) != 0 ? 4 : 2) + ((flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0);
                }
                return components;
            }
        }

        /// <summary>The font dictionaries of the first page by their /BaseFont.</summary>
        private static Dictionary<string, Dictionary<string, object>> Fonts(PdfFile pdf)
        {
            // Returns the first page's font resources keyed by /BaseFont. ToDictionary throws if
            // two fonts share a base name, so a test that finds one font by name also proves only
            // one was written.
            Dictionary<string, object> fonts = pdf.Dict(pdf.Dict(DrawingTests.Page(pdf, 0)["/Resources"])["/Font"]);
            return fonts.Values.Select(pdf.Dict).ToDictionary(f => f["/BaseFont"].ToString());
        }

        private static Dictionary<string, object> Font(PdfFile pdf, string name)
        {
            // Single requires exactly one font whose base name ends with name, so a subset tag
            // prefix still matches.
            return Fonts(pdf).Single(f => f.Key.EndsWith(name)).Value;
        }

        private static Dictionary<string, object> Descendant(PdfFile pdf, Dictionary<string, object> font)
        {
            // Takes the first entry of /DescendantFonts, which for a Type0 font holds the CID
            // font.
            return pdf.Dict(((List<object>)font["/DescendantFonts"])[0]);
        }

        private static byte[] StreamData(PdfFile pdf, object reference)
        {
            // Inflates without looking at /Filter, so the stream must be FlateDecode.
            return PdfFile.Inflate(((PdfFile.Stream)pdf.Resolve(reference)).Data);
        }

        /// <summary>The font file embedded for a Type0 font.</summary>
        private static FontFile Embedded(PdfFile pdf, Dictionary<string, object> font)
        {
            Dictionary<string, object> descriptor = pdf.Dict(Descendant(pdf, font)["/FontDescriptor"]);
            // Reads /FontFile2 from the descendant's descriptor, so this only serves Type0 fonts.
            return new FontFile(StreamData(pdf, descriptor["/FontFile2"]));
        }

        private static PDFDocument DocumentWithText(PDFFontBase font, string text)
        {
            PDFDocument document = new PDFDocument();
            document.AddPage().Canvas.DrawText(text, font, null, Black, 50, 50, 0, PDFTextAlign.TopLeft);
            return document;
        }

        private static string PdfToText(PDFDocument document)
        {
            // Extracts page 1 only, writing to standard output ('-').
            return Encoding.UTF8.GetString(DrawingTests.Run(document, "pdftotext", "-f 1 -l 1 {0} -"));
        }

        [Fact]
        public void KoreanTextIsDrawnInAnEmbeddedSubsetAndExtracted()
        {
            // As the tests use it, the third constructor argument controls embedding and the
            // fourth chooses a Type0 font over a simple one.
            PDFDocument document = DocumentWithText(new TrueTypeFont(Gothic, 14, true, true), Korean);

            Assert.Contains(Korean, PdfToText(document));
            PdfFile pdf = PDFDocumentTests.Reopen(document);
            KeyValuePair<string, Dictionary<string, object>> font = Fonts(pdf).Single(f => f.Key.Contains("Nanum"));
            // Subset fonts carry a tag of six uppercase letters and '+' before the font name, and
            // the descriptor's /FontName must hold the same tagged name.
            Assert.Matches("^/[A-Z]{6}\\+NanumGothic$", font.Key);
            Assert.Equal("/Type0", font.Value["/Subtype"].ToString());
            Assert.Equal("/Identity-H", font.Value["/Encoding"].ToString());
            // The key /PDF4NET:TTP must not appear in the written font dictionary.
            Assert.False(font.Value.ContainsKey("/PDF4NET:TTP"));
            Dictionary<string, object> cidFont = Descendant(pdf, font.Value);
            Assert.Equal("/CIDFontType2", cidFont["/Subtype"].ToString());
            Assert.Equal("/Identity", cidFont["/CIDToGIDMap"].ToString());
            Dictionary<string, object> descriptor = pdf.Dict(cidFont["/FontDescriptor"]);
            Assert.Equal(font.Key, descriptor["/FontName"].ToString());
            PdfFile.Stream fontFile = (PdfFile.Stream)pdf.Resolve(descriptor["/FontFile2"]);
            // /Length1 is the font program's uncompressed length, compared as a double because
            // numbers are read back that way.
            Assert.Equal((double)PdfFile.Inflate(fontFile.Data).Length, fontFile.Dictionary["/Length1"]);
        }

        [Fact]
        public void GlyphWidthsAreTheFontFilesAdvanceWidths()
        {
            FontFile file = new FontFile(File.ReadAllBytes(Gothic));
            TrueTypeFont font = new TrueTypeFont(Gothic, 10, true, true);
            PdfFile pdf = PDFDocumentTests.Reopen(DocumentWithText(font, Korean));

            // /W lists each glyph drawn once, as "gid [width]", in thousandths of the size
            List<object> w = (List<object>)Descendant(pdf, Font(pdf, "NanumGothic"))["/W"];
            Dictionary<int, double> widths = new Dictionary<int, double>();
            // Reads the entries as pairs: a glyph id, then a one-element width array. Single fails
            // if a run of widths was written instead, and Add fails on a glyph listed twice.
            for (int i = 0; i < w.Count; i += 2)
                widths.Add((int)(double)w[i], (double)((List<object>)w[i + 1]).Single());
            // Each distinct character drawn, the space included, must have its glyph listed, and
            // no other glyph may appear.
            Assert.Equal(Korean.Distinct().Select(file.Glyph).OrderBy(g => g), widths.Keys.OrderBy(g => g));
            foreach (KeyValuePair<int, double> width in widths)
                Assert.Equal(file.Advance(width.Key) * 1000.0 / file.UnitsPerEm, width.Value, 6);

            // MeasureString at size 10 must sum the advances scaled by size over the em; for
            // example, an advance of 1024 in a 2048-unit em counts 5 points.
            double measured = Korean.Sum(c => file.Advance(file.Glyph(c))) * 10.0 / file.UnitsPerEm;
            Assert.Equal(measured, font.MeasureString(Korean), 6);
        }

        [Fact]
        public void SimpleTrueTypeFontHasWinAnsiWidthsAndShowsLatinText()
        {
            FontFile file = new FontFile(File.ReadAllBytes(Gothic));
            PDFDocument document = DocumentWithText(new TrueTypeFont(Gothic, 12, true, false), "Café (naïve) W");

            Assert.Contains("Café (naïve) W", PdfToText(document));
            PdfFile pdf = PDFDocumentTests.Reopen(document);
            Dictionary<string, object> font = Font(pdf, "NanumGothic");
            Assert.Equal("/TrueType", font["/Subtype"].ToString());
            Assert.Equal("/WinAnsiEncoding", font["/Encoding"].ToString());
            // With /FirstChar 32, the width of code c sits at index c - 32.
            Assert.Equal(32.0, font["/FirstChar"]);
            List<object> widths = (List<object>)font["/Widths"];
            foreach (char c in "W é")
            {
                // The character's single Windows-1252 byte is its WinAnsi code, so only characters
                // that have such a byte can be checked this way.
                int code = Encoding.GetEncoding(1252).GetBytes(new[] { c })[0];
                Assert.Equal(file.Advance(file.Glyph(c)) * 1000.0 / file.UnitsPerEm, (double)widths[code - 32], 6);
            }
            Assert.True(pdf.Dict(font["/FontDescriptor"]).ContainsKey("/FontFile2"));
        }

        [Fact]
        public void SubsetHoldsJustTheGlyphsUsed()
        {
            FontFile original = new FontFile(File.ReadAllBytes(Gothic));
            PdfFile pdf = PDFDocumentTests.Reopen(DocumentWithText(new TrueTypeFont(Gothic, 14, true, true), Korean));
            Dictionary<string, object> font = Font(pdf, "NanumGothic");
            FontFile subset = Embedded(pdf, font);

            // glyph ids stay as they are; only the outlines of .notdef and the glyphs drawn remain
            Assert.Equal(original.NumGlyphs, subset.NumGlyphs);
            // The expected outlines are glyph 0 and each glyph drawn, less any whose outline is
            // empty in the original.
            HashSet<int> expected = new HashSet<int>(Korean.Select(original.Glyph).Concat(new[] { 0 })
                .Where(g => original.OutlineLength(g) > 0));
            HashSet<int> kept = new HashSet<int>(Enumerable.Range(0, subset.NumGlyphs).Where(g => subset.OutlineLength(g) > 0));
            Assert.Equal(expected.OrderBy(g => g), kept.OrderBy(g => g));
            foreach (int glyph in kept)
                Assert.Equal(original.OutlineLength(glyph), subset.OutlineLength(glyph));

            // /CIDSet: the high bit of the first byte is glyph 0
            Dictionary<string, object> descriptor = pdf.Dict(Descendant(pdf, font)["/FontDescriptor"]);
            byte[] cidSet = StreamData(pdf, descriptor["/CIDSet"]);
            // Glyph g is bit (0x80 >> (g % 8)) of byte g / 8, so glyph 10 is byte 1 under mask
            // 0x20.
            HashSet<int> marked = new HashSet<int>(Enumerable.Range(0, cidSet.Length * 8).Where(g => (cidSet[g / 8] & (0x80 >> (g % 8))) != 0));
            // Superset requires every marked glyph to be one with a kept outline, and the next
            // line requires glyph 0 to be marked.
            Assert.Superset(expected, marked);
            Assert.Contains(0, marked);
        }

        [Fact]
        public void SubsetKeepsTheComponentsOfNestedCompositeGlyphs()
        {
            // In DejaVu Sans, Ǖ is U and a composite mark, which is itself made of two glyphs.
            FontFile original = new FontFile(File.ReadAllBytes(DejaVu));
            PdfFile pdf = PDFDocumentTests.Reopen(DocumentWithText(new TrueTypeFont(DejaVu, 14, true, true), "Ǖ"));
            FontFile subset = Embedded(pdf, Font(pdf, "DejaVuSans"));

            // Takes the one component of the glyph that is itself composite. Its own components
            // must keep their outlines, so the subset must follow composites more than one level
            // deep.
            int mark = original.Components(original.Glyph('Ǖ')).Single(g => original.Components(g).Count > 0);
            Assert.All(original.Components(mark), g => Assert.Equal(original.OutlineLength(g), subset.OutlineLength(g)));
        }

        [Fact]
        public void WholeFontIsEmbeddedWhenNotSubset()
        {
            FontFile original = new FontFile(File.ReadAllBytes(Gothic));
            TrueTypeFont font = new TrueTypeFont(Gothic, 14, true, true);
            // Subsetting is turned off before drawing, so the base name below has no subset tag.
            font.IsFontSubset = false;
            PdfFile pdf = PDFDocumentTests.Reopen(DocumentWithText(font, Korean));

            Dictionary<string, object> dictionary = Fonts(pdf)["/NanumGothic"];
            FontFile whole = Embedded(pdf, dictionary);
            // Sample glyph ids, the last one included, must keep their original outline lengths;
            // glyph 5000 needs a font with more glyphs than that.
            Assert.All(new[] { 0, 100, 5000, original.NumGlyphs - 1 }, g => Assert.Equal(original.OutlineLength(g), whole.OutlineLength(g)));
        }

        [Fact]
        public void ToUnicodeMapsEachGlyphToTheCharacterDrawn()
        {
            FontFile file = new FontFile(File.ReadAllBytes(Gothic));
            PdfFile pdf = PDFDocumentTests.Reopen(DocumentWithText(new TrueTypeFont(Gothic, 14, true, true), Korean));

            string cmap = Encoding.ASCII.GetString(StreamData(pdf, Font(pdf, "NanumGothic")["/ToUnicode"]));
            // Only the bfchar section is parsed. Each entry pairs a 4-hex-digit glyph id with a
            // 4-hex-digit UTF-16 code.
            string bfchar = cmap.Substring(cmap.IndexOf("beginbfchar", StringComparison.Ordinal));
            Dictionary<int, char> map = Regex.Matches(bfchar, "<([0-9A-F]{4})> <([0-9A-F]{4})>").Cast<Match>().ToDictionary(
                m => int.Parse(m.Groups[1].Value, NumberStyles.HexNumber), m => (char)int.Parse(m.Groups[2].Value, NumberStyles.HexNumber));
            // Expects one entry per distinct character, keyed by its glyph; ToDictionary would
            // throw if two drawn characters shared a glyph.
            Assert.Equal(Korean.Distinct().ToDictionary(file.Glyph, c => c).OrderBy(p => p.Key), map.OrderBy(p => p.Key));
            // The code space is two bytes, <0000> to <FFFF>, matching the Identity-H glyph ids.
            Assert.Contains("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange", cmap);
        }

        [Fact]
        public void FontNotEmbeddedHasNoFontFileNorSubsetTag()
        {
            // With the third argument false the font is not embedded, so it gets no tag and the
            // exact name /NanumGothic is looked up.
            PdfFile pdf = PDFDocumentTests.Reopen(DocumentWithText(new TrueTypeFont(Gothic, 14, false, true), Korean));

            Dictionary<string, object> font = Fonts(pdf)["/NanumGothic"];
            Assert.False(pdf.Dict(Descendant(pdf, font)["/FontDescriptor"]).ContainsKey("/FontFile2"));
        }

        [Fact]
        public void TwoFontsFromOneFileShareOneSubsetHoldingBothTexts()
        {
            PDFDocument document = new PDFDocument();
            PDFCanvas canvas = document.AddPage().Canvas;
            // Two TrueTypeFont objects from one file, at different sizes.
            canvas.DrawText("회계", new TrueTypeFont(Gothic, 14, true, true), null, Black, 50, 50, 0, PDFTextAlign.TopLeft);
            canvas.DrawText("보고서", new TrueTypeFont(Gothic, 20, true, true), null, Black, 50, 100, 0, PDFTextAlign.TopLeft);

            FontFile original = new FontFile(File.ReadAllBytes(Gothic));
            PdfFile pdf = PDFDocumentTests.Reopen(document);
            // Font finds exactly one NanumGothic dictionary, whose subset must hold the glyphs of
            // both strings.
            FontFile subset = Embedded(pdf, Font(pdf, "NanumGothic"));
            Assert.All("회계보고서", c => Assert.True(subset.OutlineLength(original.Glyph(c)) > 0, c.ToString()));
        }

        /// <summary>
        /// A collection (.ttc) of the given fonts: the header, then each font with its table
        /// offsets moved by where it starts.
        /// </summary>
        private static byte[] Collection(params string[] files)
        {
            MemoryStream ttc = new MemoryStream();
            // The header is 12 bytes (tag, version, font count) plus a 4-byte offset per font: 20
            // bytes for two fonts.
            int headerLength = 12 + 4 * files.Length;
            // The count is written as a 4-byte big-endian value with only the low byte set, so at
            // most 255 fonts fit.
            ttc.Write(new byte[] { (byte)'t', (byte)'t', (byte)'c', (byte)'f', 0, 1, 0, 0, 0, 0, 0, (byte)files.Length }, 0, 12);
            long start = headerLength;
            List<byte[]> fonts = files.Select(File.ReadAllBytes).ToList();
            foreach (byte[] font in fonts)
            {
                // Writes each font's start, big-endian: with two fonts the first starts at 20 and
                // the second at 20 plus the first file's length.
                ttc.Write(new[] { (byte)(start >> 24), (byte)(start >> 16), (byte)(start >> 8), (byte)start }, 0, 4);
                start += font.Length;
            }
            start = headerLength;
            foreach (byte[] font in fonts)
            {
                // Table offsets in a lone font count from its own start, but in a collection from
                // the file's start, so each is moved by where the font begins. A table at 256 in
                // the second font, after a 1000-byte first font, ends up at 20 + 1000 + 256 =
                // 1276. The arrays are the copies read above, so the font files on disk are
                // untouched.
                int tables = (font[4] << 8) | font[5];
                for (int i = 0; i < tables; i++)
                {
                    int at = 12 + 16 * i + 8;
                    long offset = ((long)font[at] << 24 | (long)font[at + 1] << 16 | (long)font[at + 2] << 8 | font[at + 3]) + start;
                    font[at] = (byte)(offset >> 24); font[at + 1] = (byte)(offset >> 16); font[at + 2] = (byte)(offset >> 8); font[at + 3] = (byte)offset;
                }
                ttc.Write(font, 0, font.Length);
                start += font.Length;
            }
            return ttc.ToArray();
        }

        [Fact]
        public void CollectionFontIsPickedByIndex()
        {
            byte[] collection = Collection(Gothic, Myeongjo);

            // Index 1 picks the second font. Its name must equal that of Myeongjo read on its own,
            // and it must draw extractable text.
            TrueTypeFont second = new TrueTypeFont(new MemoryStream(collection), 1, 12, true, true);
            Assert.Equal(new TrueTypeFont(Myeongjo, 12, true, true).Name, second.Name);
            Assert.Contains("보고서", PdfToText(DocumentWithText(second, "보고서")));
            // With two fonts in the collection, index 2 is past the end.
            Assert.Throws<ArgumentOutOfRangeException>(() => new TrueTypeFont(new MemoryStream(collection), 2, 12, true, true));
        }

        [Fact]
        public void FileThatIsNotAFontIsRefused()
        {
            // Data that is not a font file is refused with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => new TrueTypeFont(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4 not a font")), 12, true));
        }
    }
}
