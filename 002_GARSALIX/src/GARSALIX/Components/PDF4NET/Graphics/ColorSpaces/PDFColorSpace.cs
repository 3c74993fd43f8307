using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics.Resources;

namespace GARSALIX.Components.PDF4NET.Graphics.ColorSpaces
{
    public enum PDFColorSpaceType
    {
        DeviceGray,
        DeviceRGB,
        DeviceCMYK,
        Pattern
    }

    /// <summary>
    /// A colour space as PDFGraphicsContainer.AddColorSpace adds it to the page resources:
    /// device spaces are used by their name, the others are registered under Name.
    /// </summary>
    public abstract class PDFColorSpace
    {
        private PDFObject rawColorSpace;
        private string name;

        protected PDFColorSpace(PDFObject rawColorSpace, string name)
        {
            this.rawColorSpace = rawColorSpace;
            this.name = name;
        }

        public abstract PDFColorSpaceType Type { get; }

        internal PDFObject RawColorSpace
        {
            get { return rawColorSpace; }
        }

        internal string Name
        {
            get { return name; }
        }
    }

    /// <summary>
    /// The device RGB colour space: no resource entry, selected as /DeviceRGB.
    /// </summary>
    public class PDFRgbColorSpace : PDFColorSpace
    {
        public PDFRgbColorSpace()
            : base(new PDFName("/DeviceRGB"), "/DeviceRGB")
        {
        }

        public override PDFColorSpaceType Type
        {
            get { return PDFColorSpaceType.DeviceRGB; }
        }
    }

    /// <summary>
    /// Pattern colour space: registered in /Pattern under its pattern's name.
    /// </summary>
    public class PDFPatternColorSpace : PDFColorSpace
    {
        private PDFPattern pattern;

        public PDFPatternColorSpace(PDFPattern pattern)
            : base(new PDFName("/Pattern"), pattern.Name)
        {
            this.pattern = pattern;
        }

        public override PDFColorSpaceType Type
        {
            get { return PDFColorSpaceType.Pattern; }
        }

        public PDFPattern Pattern
        {
            get { return pattern; }
        }
    }
}
