using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.FontParsing
{
    /// <summary>
    /// A font program as the font that draws with it sees it: the glyph of each character, glyph
    /// widths, the glyphs used so far (with the character each one shows) and the PDF font
    /// dictionary it serialises to. Widths by sid are in thousandths of the font size.
    /// </summary>
    internal abstract class FontParser
    {
        private bool isFontSubset = true;
        private readonly Dictionary<int, char> usedGlyphs = new Dictionary<int, char>();

        /// <summary>
        /// Whether only the glyphs used are embedded; on until the font turns it off.
        /// </summary>
        internal bool IsFontSubset
        {
            get { return isFontSubset; }
            set { isFontSubset = value; }
        }

        /// <summary>
        /// The glyphs used so far, each with the character it was drawn for ('\0' where none is
        /// known).
        /// </summary>
        internal Dictionary<int, char> UsedGlyphs
        {
            get { return usedGlyphs; }
        }

        internal abstract string FriendlyName { get; }

        /// <summary>
        /// Reads what serialising the font and measuring text need from the font program.
        /// </summary>
        internal abstract void TuneForResourceRegistration();

        /// <summary>
        /// The glyph id (sid) that shows the character, -1 where the font has none.
        /// </summary>
        internal abstract int GetSidByCharCode(char charCode);

        internal abstract ushort GetGlyphWidthFontUnits(int glyph);

        internal abstract double GetWidthsBySid(int sid);

        /// <summary>
        /// The font dictionary: a Type0 font over a CIDFontType2 with Identity-H codes when
        /// unicode is set, else a simple TrueType font with WinAnsiEncoding; the font program goes
        /// in at save when embed is set.
        /// </summary>
        internal abstract PDFCosObject SerializeToPDFObject(bool embed, bool unicode);

        /// <summary>
        /// Marks glyphs as used.
        /// </summary>
        internal void DefineSids(int[] sids)
        {
            foreach (int sid in sids)
            {
                if (sid >= 0 && !usedGlyphs.ContainsKey(sid))
                    usedGlyphs[sid] = '\0';
            }
        }

        /// <summary>
        /// Marks the glyphs of the text as used, each showing its character.
        /// </summary>
        internal void StringRegistered(string text)
        {
            foreach (char c in text)
            {
                int sid = GetSidByCharCode(c);
                if (sid >= 0)
                    usedGlyphs[sid] = c;
            }
        }
    }
}
