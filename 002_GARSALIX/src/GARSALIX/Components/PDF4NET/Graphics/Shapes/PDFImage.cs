using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics.Shapes
{
    /// <summary>
    /// An image XObject (/Type /XObject /Subtype /Image). For now only the member the portfolio
    /// folder calls (its object, written as the folder's /Thumb); the images part extends it.
    /// </summary>
    public partial class PDFImage
    {
        private PDFCosObject imageObject;

        internal PDFImage(PDFCosObject imageObject)
        {
            this.imageObject = imageObject;
        }

        internal PDFCosObject ImageObject
        {
            get { return imageObject; }
        }
    }
}
