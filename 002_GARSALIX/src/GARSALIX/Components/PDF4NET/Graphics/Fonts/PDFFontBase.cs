using System.Text;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace GARSALIX.Components.PDF4NET.Graphics.Fonts
{
    /// <summary>
    /// The standard faces PDFFont draws with, written without embedding.
    /// </summary>
    public enum PDFFontFace
    {
        Helvetica,
        TimesRoman,
        Courier,
        Arial,
        Verdana,
        Symbol,
        ZapfDingbats
    }

    /// <summary>
    /// Base of the fonts text is drawn with: size and style, the font dictionary the page
    /// resources register, and measuring. Character widths are in thousandths of the size, the
    /// measured lengths in points.
    /// </summary>
    public abstract class PDFFontBase
    {
        private double size = 10;
        private bool bold;
        private bool italic;
        private bool underline;
        private bool strikethrough;
        private bool overline;
        private PDFCosObject fontDictionaryObject;
        internal PDFFontMetrics fontMetrics;

        public double Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public virtual bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public bool Underline
        {
            get { return underline; }
            set { underline = value; }
        }

        public bool Strikethrough
        {
            get { return strikethrough; }
            set { strikethrough = value; }
        }

        public bool Overline
        {
            get { return overline; }
            set { overline = value; }
        }

        public PDFFontMetrics Metrics
        {
            get { return fontMetrics; }
        }

        /// <summary>
        /// The name of the font as its metrics give it.
        /// </summary>
        internal string FontName
        {
            get { return fontMetrics != null ? fontMetrics.Name : null; }
        }

        /// <summary>
        /// The /Font dictionary the page resources hold for this font.
        /// </summary>
        internal PDFCosObject FontDictionaryObject
        {
            get { return fontDictionaryObject; }
            set { fontDictionaryObject = value; }
        }

        /// <summary>
        /// Width of a character in thousandths of the font size.
        /// </summary>
        public abstract double GetCharWidth(char charCode);

        /// <summary>
        /// Height of the capitals above the baseline, in points.
        /// </summary>
        internal abstract double AbsoluteHeight { get; }

        /// <summary>
        /// Distance from one line's baseline to the next, in points.
        /// </summary>
        internal abstract double Height { get; }

        internal abstract bool IsWordSpacingSupported { get; }

        /// <summary>
        /// The text as the operand of a text showing operator.
        /// </summary>
        internal virtual byte[] EncodeText(string text)
        {
            return EncodeString(text);
        }

        /// <summary>
        /// The text as a literal string of Windows-1252 codes, the form simple fonts take.
        /// </summary>
        internal virtual byte[] EncodeString(string text)
        {
            return Encoding.GetEncoding(1252).GetBytes("(" + ProtectString(text) + ")");
        }

        /// <summary>
        /// The text as it is shown to fill maxWidth: a font with word spacing leaves the spacing
        /// to the Tw operator and writes the text as it is.
        /// </summary>
        internal virtual byte[] DoTextOperatorWithMP(string text, double maxWidth)
        {
            return EncodeString(text);
        }

        /// <summary>
        /// Called for each text drawn with the font, before it is encoded.
        /// </summary>
        internal virtual void OnStringRegistered(string text)
        {
        }

        internal string ProtectString(string text)
        {
            return EscapeString(text);
        }

        /// <summary>
        /// Width of the text in points.
        /// </summary>
        public double MeasureString(string text)
        {
            double width = 0;
            foreach (char c in text)
                width += GetCharWidth(c);
            return width * size / 1000;
        }

        /// <summary>
        /// How many characters of the text make the first line no wider than maxWidth: the line
        /// ends after a line break ('\r', which it keeps), else after the last space that fits,
        /// else inside the word that does not fit; 0 when not even the first character fits.
        /// </summary>
        internal int GetFittedTextLength(string text, double maxWidth, PDFTextFormatOptions options)
        {
            double width = 0;
            int lastSpace = -1;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\r')
                    return i + 1;
                width += GetCharWidth(c) * size / 1000;
                if (width > maxWidth)
                {
                    if (c == ' ')
                        return i + 1;
                    return lastSpace >= 0 ? lastSpace + 1 : i;
                }
                if (c == ' ')
                    lastSpace = i;
            }
            return text.Length;
        }

        /// <summary>
        /// Escapes a text for a literal string: backslash and parentheses get a backslash, CR and
        /// LF become \r and \n.
        /// </summary>
        internal static string EscapeString(string text)
        {
            StringBuilder escaped = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\\\"); break;
                    case '(': escaped.Append("\\("); break;
                    case ')': escaped.Append("\\)"); break;
                    case '\r': escaped.Append("\\r"); break;
                    case '\n': escaped.Append("\\n"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }
    }
}
