/*
 * Reads the tables of a TrueType font from their raw bytes. TrueTypeTable keeps one table's tag,
 * checksum and bytes and gives its subclasses big-endian readers that take offsets from the
 * table's first byte. Most subclasses read their fixed fields once in the constructor into
 * read-only properties, so later reads never touch the bytes. HmtxTable and NameTable read on
 * demand instead, and HmtxTable needs the long-metric count from HheaTable passed to each call.
 * CmapTable picks one subtable and expands it into a character-to-glyph dictionary at
 * construction, and any read past the end of Data throws IndexOutOfRangeException.
 */
using System.Collections.Generic;
using System.Text;

namespace GARSALIX.Components.PDF4NET.TrueType
{
    /// <summary>
    /// A table of a TrueType font as its table directory lists it: tag, checksum and bytes.
    /// Numbers in the bytes are big-endian.
    /// </summary>
    internal class TrueTypeTable
    {
        /// <summary>
        /// Keeps the array it is given rather than a copy, so a later change to that array changes
        /// what every reader returns.
        /// </summary>
        internal TrueTypeTable(string tag, uint checksum, byte[] data)
        {
            Tag = tag;
            Checksum = checksum;
            Data = data;
        }

        internal string Tag { get; private set; }
        internal uint Checksum { get; private set; }
        internal byte[] Data { get; private set; }

        /// <summary>
        /// Throws NullReferenceException when Data is null.
        /// </summary>
        internal int Length
        {
            get { return Data.Length; }
        }

        /// <summary>
        /// Returns an int in 0 to 65535, high byte first, so the bytes 0x01 0x2C give 300.
        /// </summary>
        protected int UShort(int offset)
        {
            return (Data[offset] << 8) | Data[offset + 1];
        }

        /// <summary>
        /// Reads the same two bytes as signed, so 0xFF 0xF6 gives -10 rather than 65526.
        /// </summary>
        protected short Short(int offset)
        {
            return (short)UShort(offset);
        }

        /// <summary>
        /// Shifting the first byte by 24 makes the int negative when that byte's top bit is set,
        /// and the cast to uint keeps the bits, so 0x80 0x00 0x00 0x00 gives 2147483648.
        /// </summary>
        protected uint ULong(int offset)
        {
            return (uint)((Data[offset] << 24) | (Data[offset + 1] << 16) | (Data[offset + 2] << 8) | Data[offset + 3]);
        }
    }

    /// <summary>'head': units per em, the bounding box of all glyphs, style and the loca format.</summary>
    internal class HeadTable : TrueTypeTable
    {
        internal HeadTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
            // Fixed offsets of the 'head' layout; the last read ends at byte 51, so a table
            // shorter than 52 bytes throws here.
            UnitsPerEm = UShort(18);
            XMin = Short(36);
            YMin = Short(38);
            XMax = Short(40);
            YMax = Short(42);
            MacStyle = UShort(44);
            // Kept signed as stored; in the TrueType 'loca' scheme 0 means 16-bit offsets and 1
            // means 32-bit offsets.
            IndexToLocFormat = Short(50);
        }

        internal int UnitsPerEm { get; private set; }
        internal int XMin { get; private set; }
        internal int YMin { get; private set; }
        internal int XMax { get; private set; }
        internal int YMax { get; private set; }
        internal int MacStyle { get; private set; }
        internal int IndexToLocFormat { get; private set; }
    }

    /// <summary>'maxp': the number of glyphs.</summary>
    internal class MaxpTable : TrueTypeTable
    {
        internal MaxpTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
            // The glyph count follows the 4-byte version field.
            NumGlyphs = UShort(4);
        }

        internal int NumGlyphs { get; private set; }
    }

    /// <summary>'hhea': ascender, descender, line gap and how many glyphs have their own advance.</summary>
    internal class HheaTable : TrueTypeTable
    {
        internal HheaTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
            Ascender = Short(4);
            Descender = Short(6);
            LineGap = Short(8);
            AdvanceWidthMax = UShort(10);
            // This count is what HmtxTable.GetAdvanceWidth expects as its second argument.
            NumberOfHMetrics = UShort(34);
        }

        internal int Ascender { get; private set; }
        internal int Descender { get; private set; }
        internal int LineGap { get; private set; }
        internal int AdvanceWidthMax { get; private set; }
        internal int NumberOfHMetrics { get; private set; }
    }

    /// <summary>'hmtx': the advance width of each glyph, in font units.</summary>
    internal class HmtxTable : TrueTypeTable
    {
        internal HmtxTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
        }

        /// <summary>
        /// The glyphs past the last long metric repeat its advance.
        /// </summary>
        internal ushort GetAdvanceWidth(int glyph, int numberOfHMetrics)
        {
            // Each long metric is 4 bytes, advance then left side bearing, so glyph g's advance
            // starts at g * 4. With numberOfHMetrics 3, glyph 7 is read as glyph 2 at offset 8. A
            // count of 0 turns any glyph into -1 and a negative offset, which throws.
            if (glyph >= numberOfHMetrics)
                glyph = numberOfHMetrics - 1;
            return (ushort)UShort(glyph * 4);
        }
    }

    /// <summary>'OS/2': average width, x-height and cap height (version 2 and up).</summary>
    internal class OS2Table : TrueTypeTable
    {
        internal OS2Table(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
            AvgCharWidth = Short(2);
            WeightClass = UShort(4);
            // The version is the table's first field. Both tests must pass for XHeight and
            // CapHeight to be read, so a version 1 table leaves them at 0; the length test asks
            // for at least 92 bytes.
            if (UShort(0) >= 2 && data.Length >= 92)
            {
                XHeight = Short(86);
                CapHeight = Short(88);
            }
        }

        internal int AvgCharWidth { get; private set; }
        internal int WeightClass { get; private set; }
        internal int XHeight { get; private set; }
        internal int CapHeight { get; private set; }
    }

    /// <summary>'post': italic angle and fixed pitch.</summary>
    internal class PostTable : TrueTypeTable
    {
        internal PostTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
            // The italic angle is 16.16 fixed point: a signed whole part and an unsigned fraction.
            // -12.5 is stored as 0xFFF3 0x8000 and gives -13 + 32768 / 65536 = -12.5.
            ItalicAngle = Short(4) + UShort(6) / 65536d;
            // Any nonzero 32-bit value counts as fixed pitch.
            IsFixedPitch = ULong(12) != 0;
        }

        internal double ItalicAngle { get; private set; }
        internal bool IsFixedPitch { get; private set; }
    }

    /// <summary>'name': the names of the font, read from the Windows (English first) or Unicode records.</summary>
    internal class NameTable : TrueTypeTable
    {
        internal NameTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
        }

        /// <summary>
        /// Scans every name record in table order and returns the first Windows record in language
        /// 0x409 at once. Otherwise it returns the first Windows or Unicode record with this name
        /// ID, or null when none has it.
        /// </summary>
        internal string GetName(int nameId)
        {
            // The record count is at offset 2 and the start of the string storage at 4. The
            // 12-byte records start at 6 and hold platform, encoding, language, name ID, length
            // and offset, so record 2 begins at 30.
            int count = UShort(2);
            int strings = UShort(4);
            string found = null;
            for (int i = 0; i < count; i++)
            {
                int record = 6 + i * 12;
                int platform = UShort(record);
                int language = UShort(record + 4);
                // Records of any platform other than 3 or 0 are passed over, because only their
                // strings are decoded as UTF-16 big-endian.
                if (UShort(record + 6) != nameId || (platform != 3 && platform != 0))
                    continue;
                // The string's offset counts from the storage start and its length is in bytes; a
                // record that points past the table throws.
                string name = Encoding.BigEndianUnicode.GetString(Data, strings + UShort(record + 10), UShort(record + 8));
                if (platform == 3 && language == 0x409)
                    return name;
                if (found == null)
                    found = name;
            }
            return found;
        }
    }

    /// <summary>
    /// 'cmap': which glyph shows each character, from the Unicode subtable (Windows 3,10 or 3,1,
    /// else Unicode platform 0; format 4 or 12), else the Windows symbol subtable (3,0), whose
    /// codes are also found at U+F000 and up.
    /// </summary>
    internal class CmapTable : TrueTypeTable
    {
        /// <summary>
        /// Filled only by the constructor and never changed afterwards, so every lookup reads the
        /// same mapping.
        /// </summary>
        private readonly Dictionary<int, int> glyphs = new Dictionary<int, int>();
        private readonly bool symbol;

        internal CmapTable(string tag, uint checksum, byte[] data) : base(tag, checksum, data)
        {
            // Encoding records of 8 bytes start at offset 4: platform, encoding, and a 32-bit
            // offset of the subtable from the start of the cmap table.
            int count = UShort(2);
            int best = -1, bestRank = 0;
            for (int i = 0; i < count; i++)
            {
                int platform = UShort(4 + i * 8);
                int encoding = UShort(6 + i * 8);
                int offset = (int)ULong(8 + i * 8);
                int format = UShort(offset);
                // Other formats are skipped before ranking, so a Windows Unicode subtable in
                // format 6 never competes.
                if (format != 4 && format != 12)
                    continue;
                // Ranks: 3,10 is 4, 3,1 is 3, any platform 0 subtable is 2, 3,0 is 1, and anything
                // else is 0, which can never win because bestRank starts at 0.
                int rank = platform == 3 && encoding == 10 ? 4 : platform == 3 && encoding == 1 ? 3 : platform == 0 ? 2 : platform == 3 && encoding == 0 ? 1 : 0;
                // Only a strictly higher rank replaces the choice, so among subtables of equal
                // rank the first one listed is kept.
                if (rank > bestRank)
                {
                    best = offset;
                    bestRank = rank;
                }
            }
            // Symbol lookups are turned on only when the Windows symbol subtable is the one
            // chosen.
            symbol = bestRank == 1;
            // With no usable subtable the dictionary stays empty and GetGlyph always returns -1.
            if (best < 0)
                return;
            if (UShort(best) == 4)
                ReadFormat4(best);
            else
                ReadFormat12(best);
        }

        /// <summary>The glyph of the character, -1 where the font has none.</summary>
        internal int GetGlyph(int charCode)
        {
            int glyph;
            // The code is tried as given first; in a symbol font 0x41 is then tried again as
            // 0xF041.
            if (glyphs.TryGetValue(charCode, out glyph) || (symbol && glyphs.TryGetValue(0xF000 + charCode, out glyph)))
                return glyph;
            return -1;
        }

        private void ReadFormat4(int table)
        {
            // The segment count is stored doubled at offset 6. The four parallel arrays of end
            // codes, start codes, deltas and range offsets follow from offset 14, with two pad
            // bytes after the end codes.
            int segments = UShort(table + 6) / 2;
            int ends = table + 14, starts = ends + segments * 2 + 2;
            int deltas = starts + segments * 2, rangeOffsets = deltas + segments * 2;
            for (int s = 0; s < segments; s++)
            {
                int end = UShort(ends + s * 2), start = UShort(starts + s * 2);
                // The delta is read unsigned. Adding it and keeping 16 bits matches signed
                // addition modulo 65536, so delta 65507 maps code 65 to glyph 36.
                int delta = UShort(deltas + s * 2), rangeOffset = UShort(rangeOffsets + s * 2);
                // Code 0xFFFF is never mapped; the test also ends the closing segment, whose end
                // code is 0xFFFF.
                for (int c = start; c <= end && c != 0xFFFF; c++)
                {
                    int glyph;
                    if (rangeOffset == 0)
                        glyph = (c + delta) & 0xFFFF;
                    else
                    {
                        // A nonzero range offset counts in bytes from its own slot in the
                        // range-offset array. The glyph for c lies that far past the slot, plus
                        // two bytes per code from start, and a nonzero glyph read there still has
                        // the delta added.
                        int at = rangeOffsets + s * 2 + rangeOffset + (c - start) * 2;
                        glyph = UShort(at);
                        if (glyph != 0)
                            glyph = (glyph + delta) & 0xFFFF;
                    }
                    // Glyph 0 is not stored, so GetGlyph reports such a code as -1.
                    if (glyph != 0)
                        glyphs[c] = glyph;
                }
            }
        }

        private void ReadFormat12(int table)
        {
            // The group count sits at 12, after the format, reserved, length and language fields,
            // and the 12-byte groups start at 16.
            uint groups = ULong(table + 12);
            for (int g = 0; g < groups; g++)
            {
                int group = table + 16 + g * 12;
                uint start = ULong(group), end = ULong(group + 4), glyph = ULong(group + 8);
                // Only codes up to 0xFFFF are kept. Glyphs count up from each group's start glyph,
                // so a group 0x41 to 0x43 with glyph 10 maps 0x43 to 12. A later group overwrites
                // an earlier entry for the same code.
                for (uint c = start; c <= end && c <= 0xFFFF; c++)
                    glyphs[(int)c] = (int)(glyph + c - start);
            }
        }
    }
}
