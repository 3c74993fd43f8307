using System.Globalization;
using GARSALIX.Components.PDF4NET.Graphics.ColorSpaces;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// Base of the colours used by bookmarks and drawing.
    /// </summary>
    public abstract class PDFColor
    {
        /// <summary>
        /// The colour space the colour is given in; the content stream selects it by its name.
        /// </summary>
        internal abstract PDFColorSpace ColorSpace { get; }

        /// <summary>
        /// The colour components as the content stream writes them, "c1 c2 ..." each 0 to 1.
        /// </summary>
        internal abstract string Components { get; }

        /// <summary>The stroking colour operator, "c1 c2 ... SC".</summary>
        internal string ToStrokePatternString()
        {
            return Components + " SC";
        }

        /// <summary>The nonstroking (fill) colour operator, "c1 c2 ... sc".</summary>
        internal string ToNonstrokePatternString()
        {
            return Components + " sc";
        }
    }

    /// <summary>
    /// RGB colour, 0-255 per component.
    /// </summary>
    public class PDFRgbColor : PDFDeviceColor
    {
        private static readonly PDFRgbColorSpace rgbColorSpace = new PDFRgbColorSpace();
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

        internal override PDFColorSpace ColorSpace
        {
            get { return rgbColorSpace; }
        }

        internal override string Components
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:0.####} {1:0.####} {2:0.####}",
                    r / 255.0, g / 255.0, b / 255.0);
            }
        }

        internal override double[] GetRawArray()
        {
            return new double[] { r / 255.0, g / 255.0, b / 255.0 };
        }
    }
}
