/*
 * Turns the tables read by a TrueTypeParser into PDF font objects. SerializeToPDFObject builds the
 * font dictionary and descriptor at once, leaving /W empty and the embedded /CIDSet as an empty
 * object. BuildToUnicodeCMap and BuildFontFile read parser.UsedGlyphs as it stands when they run,
 * so glyphs drawn after serialising are still covered. BuildFontFile must run before CIDSet is
 * read, because CIDSet stays null until then. Subset tags come from one Random shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Subsetting;
using GARSALIX.Components.PDF4NET.TrueType;

namespace GARSALIX.Components.PDF4NET.TrueType
{
    /// <summary>
    /// The font program of a TrueType font in a PDF: the font dictionary it serialises to (a
    /// Type0 font over a CIDFontType2 with Identity-H codes and /W widths, or a simple TrueType
    /// font with WinAnsiEncoding widths), and, at save, the ToUnicode map of the glyphs used and
    /// the font file (BuildFontFile) with only those glyphs when the font is a subset. An embedded font's
    /// dictionary holds it under /PDF4NET:TTP until the document is saved
    /// (PDFPageUtils.EmbedFontFiles).
    /// </summary>
    internal class TrueTypeFontProgram
    {
        /// <summary>
        /// Shared by every instance; SubsetTag locks it because Random is not safe for concurrent
        /// calls.
        /// </summary>
        private static readonly Random tagRandom = new Random();
        private readonly TrueTypeParser parser;
        /// <summary>
        /// Null until BuildFontFile runs; each run overwrites it.
        /// </summary>
        private byte[] cidSet;

        internal TrueTypeFontProgram(TrueTypeParser parser)
        {
            this.parser = parser;
        }

        internal TrueTypeParser Parser
        {
            get { return parser; }
        }

        internal bool IsFontSubset
        {
            get { return parser.IsFontSubset; }
        }

        /// <summary>
        /// One bit a glyph id, set for the glyphs the font file holds (first bit: glyph 0), as
        /// the last BuildFontFile() built it.
        /// </summary>
        internal byte[] CIDSet
        {
            get { return cidSet; }
        }

        internal PDFCosObject SerializeToPDFObject(bool embed, bool unicode)
        {
            // PostScriptName has already removed spaces, so the name is a valid PDF name.
            string baseFont = "/" + parser.PostScriptName;
            // Only embedded subsets get a tag, for example "/QWERTY+" followed by the PostScript
            // name; each call draws a new tag.
            if (embed && parser.IsFontSubset)
                baseFont = "/" + SubsetTag() + "+" + parser.PostScriptName;

            // The descriptor receives the same name, so /FontName matches /BaseFont.
            PDFCosObject descriptor = CreateFontDescriptor(baseFont);
            PDFCosObject font = new PDFCosObject();
            font.Dictionary.SetName("/Type", "/Font");
            font.Dictionary.SetName("/BaseFont", baseFont);
            if (unicode)
            {
                PDFCosObject cidFont = new PDFCosObject();
                cidFont.Dictionary.SetName("/Type", "/Font");
                cidFont.Dictionary.SetName("/Subtype", "/CIDFontType2");
                cidFont.Dictionary.SetName("/BaseFont", baseFont);
                PDFDictionary systemInfo = new PDFDictionary();
                systemInfo.SetString("/Registry", "Adobe");
                systemInfo.SetString("/Ordering", "Identity");
                systemInfo.SetNumber("/Supplement", 0);
                cidFont.Dictionary.SetDictionary("/CIDSystemInfo", systemInfo);
                cidFont.Dictionary.SetCosObject("/FontDescriptor", descriptor);
                // With /W left empty, every CID takes the /DW width of 1000 unless entries are
                // added to this array.
                cidFont.Dictionary.SetNumber("/DW", 1000);
                cidFont.Dictionary.SetArray("/W", new PDFArray());
                // Together with Identity-H, the two-byte codes in content streams are used
                // directly as glyph ids.
                cidFont.Dictionary.SetName("/CIDToGIDMap", "/Identity");
                if (embed)
                    descriptor.Dictionary.SetCosObject("/CIDSet", new PDFCosObject());

                font.Dictionary.SetName("/Subtype", "/Type0");
                font.Dictionary.SetName("/Encoding", "/Identity-H");
                PDFArray descendants = new PDFArray();
                descendants.Add(cidFont);
                font.Dictionary.SetArray("/DescendantFonts", descendants);
            }
            else
            {
                font.Dictionary.SetName("/Subtype", "/TrueType");
                font.Dictionary.SetName("/Encoding", "/WinAnsiEncoding");
                font.Dictionary.SetNumber("/FirstChar", 32);
                font.Dictionary.SetNumber("/LastChar", 255);
                Encoding winAnsi = Encoding.GetEncoding(1252);
                // One width per code from 32 to 255: 255-32+1 = 224 entries.
                double[] widths = new double[224];
                for (int code = 32; code <= 255; code++)
                {
                    // Each code is decoded through code page 1252 and then looked up in the cmap.
                    // For example, code 65 decodes to 'A', whose glyph width lands in widths[33].
                    int sid = parser.GetSidByCharCode(winAnsi.GetChars(new byte[] { (byte)code })[0]);
                    // A negative glyph id, meaning no glyph for that character, gives width 0.
                    widths[code - 32] = sid >= 0 ? parser.GetWidthsBySid(sid) : 0;
                }
                font.Dictionary.SetArray("/Widths", new PDFArray(widths));
                font.Dictionary.SetCosObject("/FontDescriptor", descriptor);
            }
            if (embed)
                font.Dictionary.SetValue("/PDF4NET:TTP", new GARSALIX.Components.PDF4NET.Cos.PDFDataHolder(this));
            return font;
        }

        /// <summary>
        /// The ToUnicode CMap: each glyph used, by its two-byte code, to the character it was
        /// drawn for.
        /// </summary>
        internal PDFCosObject BuildToUnicodeCMap()
        {
            List<int> glyphs = new List<int>();
            foreach (KeyValuePair<int, char> used in parser.UsedGlyphs)
            {
                // Entries mapped to '\0' have no character to report, so they get no ToUnicode
                // line.
                if (used.Value != '\0')
                    glyphs.Add(used.Key);
            }
            // Sorting writes the codes in ascending order in every block.
            glyphs.Sort();
            StringBuilder cmap = new StringBuilder();
            cmap.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
            cmap.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
            cmap.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
            cmap.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
            // Each bfchar block holds at most 100 entries. For example, 250 glyphs give blocks of
            // 100, 100 and 50.
            for (int start = 0; start < glyphs.Count; start += 100)
            {
                int count = Math.Min(100, glyphs.Count - start);
                cmap.AppendFormat(CultureInfo.InvariantCulture, "{0} beginbfchar\n", count);
                for (int i = start; i < start + count; i++)
                    cmap.AppendFormat(CultureInfo.InvariantCulture, "<{0:X4}> <{1:X4}>\n", glyphs[i], (int)parser.UsedGlyphs[glyphs[i]]);
                cmap.Append("endbfchar\n");
            }
            cmap.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");

            PDFCosObject toUnicode = new PDFCosObject();
            // The CMap text is Flate-compressed, and /Filter names the decoder a reader must
            // apply.
            toUnicode.Stream = PDFUtilities.EncodeFlate(Encoding.ASCII.GetBytes(cmap.ToString()));
            toUnicode.Dictionary.SetName("/Filter", "/FlateDecode");
            return toUnicode;
        }

        /// <summary>
        /// The font file: only the glyphs used (with glyph 0 and the parts of composite glyphs)
        /// when the font is a subset, else every table of the font.
        /// </summary>
        internal byte[] BuildFontFile()
        {
            // A copy is used so that adding glyph 0 leaves parser.UsedGlyphs unchanged.
            Dictionary<int, char> glyphs = new Dictionary<int, char>(parser.UsedGlyphs);
            // Glyph 0 is always kept; '\0' also keeps it out of the ToUnicode map logic.
            glyphs[0] = '\0';
            TrueTypeSubsetter subsetter = new TrueTypeSubsetter(parser, glyphs);
            // When BuildSubset is false, the subsetter writes the whole font instead of a subset.
            subsetter.BuildSubset = parser.IsFontSubset;
            byte[] font = subsetter.BuildFont();
            cidSet = subsetter.CIDSet;
            // Without a set from the subsetter, every glyph is marked, high bit first. For 10
            // glyphs: (10+7)/8 = 2 bytes, 0xFF then 0xC0.
            if (cidSet == null)
            {
                cidSet = new byte[(parser.MaxpTable.NumGlyphs + 7) / 8];
                for (int glyph = 0; glyph < parser.MaxpTable.NumGlyphs; glyph++)
                    cidSet[glyph / 8] |= (byte)(0x80 >> (glyph % 8));
            }
            return font;
        }

        private PDFCosObject CreateFontDescriptor(string fontName)
        {
            HeadTable head = parser.HeadTable;
            OS2Table os2 = parser.OS2Table;
            PostTable post = parser.PostTable;
            // hhea ascender and descender are in font units and are scaled to thousandths like
            // every metric below.
            double ascent = parser.ToThousandths(parser.HheaTable.Ascender);
            double descent = parser.ToThousandths(parser.HheaTable.Descender);
            // Under the PDF font flags, 32 marks a nonsymbolic font, 1 fixed pitch and 64 italic.
            int flags = 32;
            if (post != null && post.IsFixedPitch)
                flags |= 1;
            // Bit 1 of the head table's macStyle is the italic bit; a nonzero post italic angle
            // also counts as italic.
            if ((head.MacStyle & 2) != 0 || (post != null && post.ItalicAngle != 0))
                flags |= 64;

            PDFCosObject descriptor = new PDFCosObject();
            PDFDictionary d = descriptor.Dictionary;
            d.SetName("/Type", "/FontDescriptor");
            d.SetName("/FontName", fontName);
            d.SetNumber("/Flags", flags);
            d.SetArray("/FontBBox", new PDFArray(new double[] {
                parser.ToThousandths(head.XMin), parser.ToThousandths(head.YMin),
                parser.ToThousandths(head.XMax), parser.ToThousandths(head.YMax) }));
            d.SetNumber("/ItalicAngle", post != null ? post.ItalicAngle : 0);
            d.SetNumber("/Ascent", ascent);
            d.SetNumber("/Descent", descent);
            d.SetNumber("/Leading", parser.ToThousandths(parser.HheaTable.LineGap));
            // Falls back to the ascent when the OS/2 table is missing or its cap height is not
            // positive.
            d.SetNumber("/CapHeight", os2 != null && os2.CapHeight > 0 ? parser.ToThousandths(os2.CapHeight) : ascent);
            if (os2 != null && os2.XHeight > 0)
                d.SetNumber("/XHeight", parser.ToThousandths(os2.XHeight));
            // The font has no measured stem width here, so 120 is used for weight 600 or above and
            // 80 otherwise.
            d.SetNumber("/StemV", os2 != null && os2.WeightClass >= 600 ? 120 : 80);
            if (os2 != null)
                d.SetNumber("/AvgWidth", parser.ToThousandths(os2.AvgCharWidth));
            d.SetNumber("/MaxWidth", parser.ToThousandths(parser.HheaTable.AdvanceWidthMax));
            return descriptor;
        }

        /// <summary>
        /// Six capital letters, the tag that names a subset.
        /// </summary>
        private static string SubsetTag()
        {
            char[] tag = new char[6];
            lock (tagRandom)
            {
                for (int i = 0; i < tag.Length; i++)
                    tag[i] = (char)('A' + tagRandom.Next(26));
            }
            return new string(tag);
        }
    }
}
