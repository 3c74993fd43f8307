/*
 * Loads the whole font into memory and reads its table directory into a dictionary keyed by tag.
 * Known tags become typed table objects. Changing FontIndex rereads the directory and drops the
 * cached cmap. The cmap is loaded on first need by TuneForResourceRegistration, which every glyph
 * lookup calls first. Widths come from hmtx and are scaled to thousandths of the font size through
 * head's unitsPerEm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.FontParsing;

namespace GARSALIX.Components.PDF4NET.TrueType
{
    /// <summary>
    /// Reads a TrueType font file (.ttf) or one font of a collection (.ttc): the table directory,
    /// then the tables that glyph lookup, widths and the font dictionary need.
    /// </summary>
    internal class TrueTypeParser : FontParser
    {
        /// <summary>
        /// The whole file, including every font of a collection; table data is copied out of it per
        /// table.
        /// </summary>
        private readonly byte[] fontData;
        private int fontIndex;
        private Dictionary<string, TrueTypeTable> tableDirectory;
        /// <summary>
        /// Null until the first lookup, and reset each time the directory is reread.
        /// </summary>
        private CmapTable cmap;

        /// <summary>
        /// Reads the whole stream; a collection starts at its first font (see FontIndex).
        /// </summary>
        internal TrueTypeParser(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            // Copies from the stream's current position to its end; the caller still owns and
            // closes the stream.
            stream.CopyTo(copy);
            fontData = copy.ToArray();
            ReadTableDirectory();
        }

        /// <summary>
        /// The font of a collection that is read; a single font file has only font 0.
        /// </summary>
        internal int FontIndex
        {
            get { return fontIndex; }
            set
            {
                fontIndex = value;
                // Rereading makes tables, names and the cmap all follow the newly selected font.
                ReadTableDirectory();
            }
        }

        internal Dictionary<string, TrueTypeTable> TableDirectory
        {
            get { return tableDirectory; }
        }

        internal HeadTable HeadTable
        {
            // ReadTableDirectory guarantees head, maxp and hhea exist and CreateTable types them,
            // so these direct casts succeed. OS/2 and post use "as" and are null when the font
            // lacks them.
            get { return (HeadTable)GetTable("head"); }
        }

        internal MaxpTable MaxpTable
        {
            get { return (MaxpTable)GetTable("maxp"); }
        }

        internal HheaTable HheaTable
        {
            get { return (HheaTable)GetTable("hhea"); }
        }

        internal OS2Table OS2Table
        {
            get { return GetTable("OS/2") as OS2Table; }
        }

        internal PostTable PostTable
        {
            get { return GetTable("post") as PostTable; }
        }

        /// <summary>
        /// The full name of the font (name 4), else its PostScript name.
        /// </summary>
        internal override string FriendlyName
        {
            get
            {
                NameTable names = GetTable("name") as NameTable;
                // Null when the name table or name 4 is missing, which falls through to
                // PostScriptName.
                string name = names != null ? names.GetName(4) : null;
                return name ?? PostScriptName;
            }
        }

        /// <summary>
        /// The PostScript name (name 6), else the full name, without spaces: the /BaseFont of the
        /// font dictionary.
        /// </summary>
        internal string PostScriptName
        {
            get
            {
                NameTable names = GetTable("name") as NameTable;
                // The ?? applies inside the false branch: name 6, then name 4, then the fixed
                // fallback. For example, "My Font" becomes "MyFont".
                string name = names == null ? null : names.GetName(6) ?? names.GetName(4);
                return (name ?? "TrueTypeFont").Replace(" ", "");
            }
        }

        /// <summary>
        /// Font units to thousandths of the font size.
        /// </summary>
        internal double ToThousandths(int fontUnits)
        {
            // The 1000d forces floating-point division. For example, 1000 units at 2048 units per
            // em gives 488.28125.
            return fontUnits * 1000d / HeadTable.UnitsPerEm;
        }

        internal override void TuneForResourceRegistration()
        {
            if (cmap == null)
            {
                // Loaded once and cached; a font without a cmap fails here with
                // InvalidDataException.
                cmap = GetTable("cmap") as CmapTable;
                if (cmap == null)
                    throw new InvalidDataException("The TrueType font has no cmap table.");
            }
        }

        internal override int GetSidByCharCode(char charCode)
        {
            TuneForResourceRegistration();
            return cmap.GetGlyph(charCode);
        }

        internal override ushort GetGlyphWidthFontUnits(int glyph)
        {
            HmtxTable hmtx = (HmtxTable)GetTable("hmtx");
            // Glyph ids outside 0..NumGlyphs-1, including the negative id of an unmapped
            // character, give width 0.
            if (glyph < 0 || glyph >= MaxpTable.NumGlyphs)
                return 0;
            // The hhea count of full metrics is passed along, since in TrueType glyphs past that
            // count share the last advance width.
            return hmtx.GetAdvanceWidth(glyph, HheaTable.NumberOfHMetrics);
        }

        internal override double GetWidthsBySid(int sid)
        {
            return ToThousandths(GetGlyphWidthFontUnits(sid));
        }

        internal override PDFCosObject SerializeToPDFObject(bool embed, bool unicode)
        {
            TuneForResourceRegistration();
            // TuneForResourceRegistration runs first, so a missing cmap fails before any PDF
            // object is built; each call creates a new program.
            return new TrueTypeFontProgram(this).SerializeToPDFObject(embed, unicode);
        }

        private TrueTypeTable GetTable(string tag)
        {
            TrueTypeTable table;
            // A missing tag leaves table as null, and callers decide whether that is an error.
            tableDirectory.TryGetValue(tag, out table);
            return table;
        }

        private int UShort(int offset)
        {
            // Big-endian 16-bit read: bytes 00 0C give 12.
            return (fontData[offset] << 8) | fontData[offset + 1];
        }

        private uint ULong(int offset)
        {
            // Big-endian 32-bit read: bytes 00 01 00 00 give 0x00010000.
            return (uint)((fontData[offset] << 24) | (fontData[offset + 1] << 16) | (fontData[offset + 2] << 8) | fontData[offset + 3]);
        }

        /// <summary>
        /// The offset table of the font (in a collection, the one its header lists at FontIndex)
        /// and each table it lists, in the order listed.
        /// </summary>
        private void ReadTableDirectory()
        {
            // Both a single font's offset table and a collection header need at least 12 bytes.
            if (fontData.Length < 12)
                throw new InvalidDataException("Not a TrueType font.");
            int offset = 0;
            // In a collection, the font count is at byte 8 and one 4-byte offset per font follows
            // from byte 12.
            if (Encoding.ASCII.GetString(fontData, 0, 4) == "ttcf")
            {
                if (fontIndex < 0 || fontIndex >= ULong(8))
                    throw new ArgumentOutOfRangeException("FontIndex", "The collection holds " + ULong(8) + " fonts.");
                // For example, fontIndex 1 reads its offset table position from bytes 16 to 19.
                offset = (int)ULong(12 + 4 * fontIndex);
            }
            else if (fontIndex != 0)
            {
                throw new ArgumentOutOfRangeException("FontIndex", "The file holds one font, not a collection.");
            }
            uint version = ULong(offset);
            // Any other version value throws.
            if (version != 0x00010000 && version != 0x74727565)
                throw new InvalidDataException("Not a TrueType font.");
            // Cleared so a cmap cached from the previously selected font is not reused.
            cmap = null;
            tableDirectory = new Dictionary<string, TrueTypeTable>();
            int count = UShort(offset + 4);
            for (int i = 0; i < count; i++)
            {
                // Each record is 16 bytes after the 12-byte header: tag, checksum, offset, length.
                // Record 2 therefore starts at offset+44.
                int record = offset + 12 + i * 16;
                string tag = Encoding.ASCII.GetString(fontData, record, 4);
                uint checksum = ULong(record + 4);
                byte[] data = new byte[ULong(record + 12)];
                // A record whose offset and length reach past the end of the file makes BlockCopy
                // throw.
                Buffer.BlockCopy(fontData, (int)ULong(record + 8), data, 0, data.Length);
                // If a tag repeats, the later record replaces the earlier one.
                tableDirectory[tag] = CreateTable(tag, checksum, data);
            }
            // Only these four tables are required; cmap, name, OS/2 and post are optional at this
            // stage.
            foreach (string tag in new string[] { "head", "maxp", "hhea", "hmtx" })
            {
                if (!tableDirectory.ContainsKey(tag))
                    throw new InvalidDataException("The TrueType font has no " + tag + " table.");
            }
        }

        private static TrueTypeTable CreateTable(string tag, uint checksum, byte[] data)
        {
            switch (tag)
            {
                case "head": return new HeadTable(tag, checksum, data);
                case "maxp": return new MaxpTable(tag, checksum, data);
                case "hhea": return new HheaTable(tag, checksum, data);
                case "hmtx": return new HmtxTable(tag, checksum, data);
                case "cmap": return new CmapTable(tag, checksum, data);
                case "name": return new NameTable(tag, checksum, data);
                case "OS/2": return new OS2Table(tag, checksum, data);
                case "post": return new PostTable(tag, checksum, data);
                // Tags without a dedicated class are kept as plain tables holding their raw bytes.
                default: return new TrueTypeTable(tag, checksum, data);
            }
        }
    }
}
