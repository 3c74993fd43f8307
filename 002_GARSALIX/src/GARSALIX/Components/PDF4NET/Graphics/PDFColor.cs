namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// Base of the colours used by bookmarks and drawing.
    /// </summary>
    public abstract class PDFColor
    {
    }

    /// <summary>
    /// RGB colour, 0-255 per component.
    /// </summary>
    public class PDFRgbColor : PDFColor
    {
        private byte r;
        private byte g;
        private byte b;

        public PDFRgbColor(byte r, byte g, byte b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public byte R
        {
            get { return r; }
        }

        public byte G
        {
            get { return g; }
        }

        public byte B
        {
            get { return b; }
        }
    }
}
