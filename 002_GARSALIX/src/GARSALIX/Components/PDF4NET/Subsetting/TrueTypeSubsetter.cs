/*
 * Builds a TrueType font file in memory from a parsed font, keeping either every table or only the
 * tables needed for rendering with the glyph outlines cut down to the glyphs in use. BuildFont
 * drives it: unless the font has a CFF table or subsetting was turned off, CreateNewGlyphTables
 * first adds composite-glyph components to the used set, rebuilds glyf and loca, and fills the CID
 * set bitmap. Then the header, table directory and table bodies are written in that order. The
 * directory and the bodies walk the same tag array, so the offsets written in the directory match
 * where each padded table lands.
 */
using System;
using System.IO;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.TrueType;
using GARSALIX.Components.PDF4NET.FontData;

namespace GARSALIX.Components.PDF4NET.Subsetting
{
    class TrueTypeSubsetter
    {
        /// <summary>
        /// Bits of the flags word that starts each component of a composite glyph, used to add
        /// components to the used set and to work out how many argument and transform bytes to
        /// skip.
        /// </summary>
        private const int Arg1And2AreWords = 0x0001;
        private const int WeHaveAScale = 0x0008;
        private const int MoreComponents = 0x0020;
        private const int WeHaveAnXAndYScale = 0x0040;
        private const int WeHaveATwoByTwo = 0x0080;
        private string[] allTables;
        /// <summary>
        /// Indexed by table count, this holds the largest z with 2^z at or below the count, for
        /// counts 0 through 32; for example, index 10 gives 3.
        /// </summary>
        private int[] entrySelectors = new int[] { 0x0000, 0x0000, 0x0001, 0x0001, 0x0002, 0x0002, 0x0002, 0x0002, 0x0003, 0x0003, 0x0003, 0x0003, 0x0003, 0x0003, 0x0003, 0x0003, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0004, 0x0005 };
        /// <summary>
        /// Each tag is four characters long, including the trailing space in "cvt ", because
        /// WriteString writes the tag bytes straight into the directory.
        /// </summary>
        private string[] subsetTables = new string[] { "cmap", "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "prep" };
        /// <summary>
        /// The caller's dictionary, held by reference; AddCompositeGlyph adds component glyph ids
        /// to it with a space as the value.
        /// </summary>
        private Dictionary<int, char> usedGlyphs;
        private Dictionary<string, TrueTypeTable> tables;
        private int locaFormat;
        private int glyphCount;
        private byte[] locaTableData;
        private byte[] glyfTableData;
        private bool buildSubset;
        private byte[] cidSet;

        /// <summary>
        /// Only tables with data are kept, in the parser's directory order, and subsetTables is
        /// narrowed to the listed tags the font actually has, so both tag arrays point only at
        /// entries in tables.
        /// </summary>
        internal TrueTypeSubsetter(TrueTypeParser ttp, Dictionary<int, char> usedGlyphs)
        {
            List<string> tableDir = new List<string>();
            List<string> subsetTableDir = new List<string>();
            tables = new Dictionary<string, TrueTypeTable>();
            foreach (KeyValuePair<string, TrueTypeTable> kvp in ttp.TableDirectory)
            {
                if (kvp.Value != null)
                {
                    tables[kvp.Key] = kvp.Value;
                    tableDir.Add(kvp.Key);
                    if (Array.IndexOf(subsetTables, kvp.Key) >= 0)
                    {
                        // subset table
                        subsetTableDir.Add(kvp.Key);
                    }
                }
            }
            allTables = tableDir.ToArray();
            subsetTables = subsetTableDir.ToArray();
            locaFormat = ttp.HeadTable.IndexToLocFormat;
            glyphCount = (int)ttp.MaxpTable.NumGlyphs;
            this.usedGlyphs = usedGlyphs;
            buildSubset = true;
        }

        internal bool BuildSubset
        {
            get
            {
                return buildSubset;
            }
            set
            {
                buildSubset = value;
            }
        }

        internal byte[] CIDSet
        {
            get
            {
                return cidSet;
            }
        }

        private void CopyTable(string tag, TrueTypeParser ttp)
        {
            if (ttp.TableDirectory.ContainsKey(tag))
            {
                tables[tag] = ttp.TableDirectory[tag];
            }
        }

        private void WriteShort(MemoryStream stream, int val)
        {
            stream.WriteByte((byte)(val >> 8));
            stream.WriteByte((byte)(val));
        }

        private void WriteInt(MemoryStream stream, int val)
        {
            stream.WriteByte((byte)(val >> 24));
            stream.WriteByte((byte)(val >> 16));
            stream.WriteByte((byte)(val >> 8));
            stream.WriteByte((byte)(val));
        }

        private void WriteString(MemoryStream stream, string val)
        {
            // Windows-1252 gives one byte per character, so a four-character tag becomes exactly
            // four bytes.
            byte[] b = System.Text.Encoding.GetEncoding("windows-1252").GetBytes(val);
            stream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// Sums each byte column separately and then shifts the columns into place, which gives the
        /// same result as adding big-endian 32-bit words with wraparound; for example, bytes 00 00
        /// 01 02 00 00 00 03 give 0x105. Only whole four-byte groups are read.
        /// </summary>
        private int CalculateChecksum(byte[] b)
        {
            int len = b.Length / 4;
            int acc4 = 0;
            int acc3 = 0;
            int acc2 = 0;
            int acc1 = 0;
            int outer = 0;
            for (int i = 0; i < len; i++)
            {
                acc1 += (int)b[outer++] & 0xff;
                acc2 += (int)b[outer++] & 0xff;
                acc3 += (int)b[outer++] & 0xff;
                acc4 += (int)b[outer++] & 0xff;
            }
            return acc4 + (acc3 << 8) + (acc2 << 16) + (acc1 << 24);
        }

        private int[] ReadLocaTable()
        {
            int[] lidx = new int[glyphCount + 1];
            byte[] table = tables["loca"].Data;
            // Format 0 stores offsets halved as 16-bit values, so bytes 00 0A become offset 20;
            // format 1 stores full 32-bit offsets. The array has one extra entry, so the length of
            // glyph k is lidx[k+1] minus lidx[k].
            if (locaFormat == 0)
            {
                for (int k = 0; k < lidx.Length; ++k)
                {
                    lidx[k] = ((table[k * 2] << 8) + table[k * 2 + 1]) * 2;
                }
            }
            else if (locaFormat == 1)
            {
                for (int k = 0; k < lidx.Length; ++k)
                {
                    lidx[k] = (table[k * 4] << 24) + (table[k * 4 + 1] << 16)
                            + (table[k * 4 + 2] << 8) + (table[k * 4 + 3]);
                }
            }
            return lidx;
        }

        private void AddCompositeGlyphs(int[] lidx)
        {
            byte[] glyphTable = tables["glyf"].Data;
            int[] glyphArray = new int[usedGlyphs.Count];
            // The keys are copied first because AddCompositeGlyph adds to usedGlyphs, and changing
            // a dictionary while enumerating it throws.
            usedGlyphs.Keys.CopyTo(glyphArray, 0);
            for (int i = 0; i < glyphArray.Length; i++)
            {
                AddCompositeGlyph(glyphArray[i], glyphTable, lidx);
            }
        }

        /// <summary>
        /// A glyph with no data, or with a contour count of zero or more, is simple and has nothing
        /// to add. For a composite glyph, each component's id is added and followed recursively, so
        /// nested composites pull in their leaves; an id already present is not followed again.
        /// </summary>
        private void AddCompositeGlyph(int gid, byte[] glyphTable, int[] lidx)
        {
            if (gid == -1)
            {
                return;
            }
            int start = lidx[gid];
            if (start == lidx[gid + 1])
            {
                return; // no contour
            }
            int contourCount = (short)((glyphTable[start] << 8) + glyphTable[start + 1]);
            if (contourCount >= 0)
            {
                return; // no compound gliph
            }
            // Skips the 2-byte contour count and the four 16-bit bounding box values to reach the
            // first component record.
            int componentIndex = start + 2 + 8;
            while (true)
            {
                int flags = (((glyphTable[componentIndex] << 8) + glyphTable[componentIndex + 1]) & 0xffff);
                componentIndex += 2;
                int glyphIndex = ((glyphTable[componentIndex] << 8) + glyphTable[componentIndex + 1]) & 0xffff;
                componentIndex += 2;
                if (!usedGlyphs.ContainsKey(glyphIndex))
                {
                    usedGlyphs.Add(glyphIndex, ' ');
                    AddCompositeGlyph(glyphIndex, glyphTable, lidx);
                }
                if ((flags & MoreComponents) == 0)
                {
                    return;
                }
                // The remaining bytes of the component are its two arguments (bytes or words) plus
                // an optional transform of one, two or four 16-bit values. For example, flags with
                // word arguments and a single scale skip 4 + 2 = 6 bytes.
                int skip;
                if ((flags & Arg1And2AreWords) != 0)
                {
                    skip = 4; // ARG_1_AND_2_ARE_WORDS
                }
                else
                {
                    skip = 2;
                }
                if ((flags & WeHaveAScale) != 0)
                {
                    skip += 2; // WE_HAVE_A_SCALE
                }
                else
                {
                    if ((flags & WeHaveAnXAndYScale) != 0)
                    {
                        skip += 4; // WE_HAVE_AN_X_AND_Y_SCALE
                    }
                }
                if ((flags & WeHaveATwoByTwo) != 0)
                {
                    skip += 8; // WE_HAVE_A_TWO_BY_TWO
                }
                componentIndex += skip;
            }
        }

        private void CreateNewGlyphTables()
        {
            // The new loca keeps the original glyph count, so glyph ids stay valid; unused glyphs
            // get an offset equal to the next one, which makes them empty. For example, with three
            // glyphs of 20, 30 and 12 bytes and glyphs 0 and 2 used, the new loca is 0, 20, 20,
            // 32.
            int[] newLocaTable = new int[glyphCount + 1];
            int[] locaTable = ReadLocaTable();
            AddCompositeGlyphs(locaTable);
            int[] glyphArray = new int[usedGlyphs.Count];
            usedGlyphs.Keys.CopyTo(glyphArray, 0);
            // Sorted ids let the loop below step through them with one index while walking every
            // glyph in order.
            Array.Sort(glyphArray);
            CreateCIDSet(glyphArray);
            byte[] glyphTable = tables["glyf"].Data;
            MemoryStream newGlyphStream = new MemoryStream();
            int glyfOffset = 0;
            int glyphArrayIndex = 0;
            for (int i = 0; i < newLocaTable.Length; i++)
            {
                newLocaTable[i] = glyfOffset;
                if (glyphArrayIndex < glyphArray.Length && glyphArray[glyphArrayIndex] == i)
                {
                    glyphArrayIndex += 1;
                    int start = locaTable[i];
                    int len = locaTable[i + 1] - start;
                    if (len > 0)
                    {
                        newGlyphStream.Write(glyphTable, start, len);
                        glyfOffset += len;
                    }
                }
            }
            glyfTableData = newGlyphStream.ToArray();
            newGlyphStream.Close();
            newGlyphStream = null;
            MemoryStream locaStream = new MemoryStream();
            for (int i = 0; i < newLocaTable.Length; i++)
            {
                if (locaFormat == 0)
                {
                    // Format 0 stores half the offset, matching the doubling in ReadLocaTable.
                    WriteShort(locaStream, newLocaTable[i] / 2);
                }
                else
                {
                    WriteInt(locaStream, newLocaTable[i]);
                }
            }
            locaTableData = locaStream.ToArray();
            locaStream.Close();
            locaStream = null;
        }

        private void CreateCIDSet(int[] gidArray)
        {
            // One bit per glyph, rounded up to whole bytes, with the highest bit first; glyph 10
            // sets 0x20 in byte 1.
            int gidArrayLen = (glyphCount + 7) / 8;
            cidSet = new byte[gidArrayLen];
            for (int i = 0; i < gidArray.Length; i++)
            {
                cidSet[gidArray[i] / 8] |= (byte)(0x80 >> (gidArray[i] % 8));
            }
        }

        private void WriteFontHeader(MemoryStream stream)
        {
            if (tables.ContainsKey("CFF "))
            {
                // The version tag depends on whether the outlines are in a CFF table.
                WriteInt(stream, 0x4F54544F);
            }
            else
            {
                WriteInt(stream, 0x00010000);
            }

            int tableCount = buildSubset ? subsetTables.Length : allTables.Length;
            WriteShort(stream, tableCount);
            // With 10 tables, z is 3, so the header holds a search range of 128, an entry selector
            // of 3 and a range shift of 32.
            int z = entrySelectors[tableCount];
            WriteShort(stream, (1 << z) * 16);
            WriteShort(stream, z);
            WriteShort(stream, (tableCount - (1 << z)) * 16);
        }

        private void WriteTableDirectory(MemoryStream stream)
        {
            int realSize = 0;
            string[] tabs = buildSubset ? subsetTables : allTables;
            // The first table starts after the 12-byte header and one 16-byte entry per table.
            int offset = 16 * tabs.Length + 12;
            foreach (string tag in tabs)
            {
                TrueTypeTable tableDef = tables[tag];
                if (tableDef != null)
                {
                    WriteString(stream, tag);
                    if (tag.Equals("glyf") && buildSubset)
                    {
                        // When subsetting, glyf and loca get their checksum and length from the
                        // rebuilt data, not from the parsed table.
                        WriteInt(stream, CalculateChecksum(glyfTableData));
                        realSize = glyfTableData.Length;
                    }
                    else if (tag.Equals("loca") && buildSubset)
                    {
                        WriteInt(stream, CalculateChecksum(locaTableData));
                        realSize = locaTableData.Length;
                    }
                    else
                    {
                        int v = (int)tableDef.Checksum;
                        // A stored checksum of zero is replaced by one computed from the table
                        // data.
                        if (v == 0)
                        {
                            v = CalculateChecksum(tableDef.Data);
                        }
                        WriteInt(stream, v);
                        realSize = (int)tableDef.Length;
                    }
                    WriteInt(stream, offset);
                    WriteInt(stream, realSize);
                    // Addition binds tighter than the bitwise and, so this rounds the size up to a
                    // multiple of four; a 13-byte table moves the next offset by 16, the same
                    // padding WriteTables adds.
                    offset += realSize + 3 & ~3;
                }
            }
        }

        private void WriteTables(MemoryStream stream)
        {
            string[] tabs = buildSubset ? subsetTables : allTables;
            foreach (string tag in tabs)
            {
                TrueTypeTable tableDef = tables[tag];
                if (tableDef != null)
                {
                    if (tag.Equals("glyf") && buildSubset)
                    {
                        stream.Write(glyfTableData, 0, glyfTableData.Length);
                    }
                    else if (tag.Equals("loca") && buildSubset)
                    {
                        stream.Write(locaTableData, 0, locaTableData.Length);
                    }
                    else
                    {
                        stream.Write(tableDef.Data, 0, tableDef.Data.Length);
                    }

                    // Pads each table with zero bytes up to a four-byte boundary so it lines up
                    // with the offsets in the directory.
                    int len = (int)stream.Position + 3 & ~3;
                    len -= (int)stream.Position;
                    for (int i = 0; i < len; ++i)
                    {
                        stream.WriteByte(0);
                    }
                }
            }
        }

        internal byte[] BuildFont()
        {
            byte[] ret = null;
            MemoryStream outputStream = new MemoryStream();

            // Once turned off here, buildSubset stays false for this instance.
            if (tables.ContainsKey("CFF "))
            {
                // Do not build font subset based on glyph usage if this
                // font contains a CFF table, since we don't have a
                // subsetter for CFF tables.
                buildSubset = false;
            }

            if (buildSubset)
            {
                // Must run before the directory is written, since WriteTableDirectory reads the
                // rebuilt glyf and loca data; the CID set is only filled on this path.
                CreateNewGlyphTables();
            }
            WriteFontHeader(outputStream);
            WriteTableDirectory(outputStream);
            WriteTables(outputStream);
            ret = outputStream.ToArray();
            outputStream.Close();
            return ret;
        }
    }
}
