namespace GARSALIX.Components.PDF4NET.Graphics.Shapes
{
    /// <summary>
    /// What happens to text that does not fit the box it is drawn in.
    /// </summary>
    public enum PDFClipText
    {
        /// <summary>Every line is drawn, also outside the box.</summary>
        ClipNone,
        /// <summary>Only whole lines that fit the box are drawn.</summary>
        ClipWords,
        /// <summary>A line crossing the edge is drawn too, cut at the box.</summary>
        ClipGlyphs
    }

    /// <summary>
    /// How text is laid out in a box: alignment, clipping, indent of a paragraph's first line and
    /// extra space between lines.
    /// </summary>
    public class PDFTextFormatOptions
    {
        private PDFTextAlign align = PDFTextAlign.TopLeft;
        private PDFClipText clipText = PDFClipText.ClipWords;
        private double firstLineIndent;
        private double lineSpacing;

        public PDFTextAlign Align
        {
            get { return align; }
            set { align = value; }
        }

        public PDFClipText ClipText
        {
            get { return clipText; }
            set { clipText = value; }
        }

        public double FirstLineIndent
        {
            get { return firstLineIndent; }
            set { firstLineIndent = value; }
        }

        public double LineSpacing
        {
            get { return lineSpacing; }
            set { lineSpacing = value; }
        }
    }
}
