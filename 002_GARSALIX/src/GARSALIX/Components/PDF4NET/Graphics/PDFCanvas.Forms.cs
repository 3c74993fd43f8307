using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    public partial class PDFBasicCanvas
    {
        /// <summary>
        /// A canvas that writes into the given stream object (a new one, or an annotation
        /// appearance's form); an object without a stream yet is tagged and opened with "q".
        /// </summary>
        internal PDFBasicCanvas(PDFCosObject rawStream)
        {
            this.rawStream = rawStream;
            if (rawStream.Stream == null)
            {
                rawStream.Dictionary.SetName("/PDF4NET:Type", "/Canvas");
                rawStream.Stream = System.Text.Encoding.ASCII.GetBytes("q\n");
            }
            this.layers = new PDFLayerCollection(this);
        }
    }

    /// <summary>
    /// The canvas of a layer: it draws in the coordinates (box and rotation) and registers fonts
    /// and images in the resources of the canvas the layer was added to.
    /// </summary>
    internal class PDFLayerCanvas : PDFBasicCanvas
    {
        private PDFBasicCanvas owner;

        internal PDFBasicCanvas Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        internal override PDFGraphicsContainer Container
        {
            get { return owner != null ? owner.Container : null; }
        }

        internal override int Rotation
        {
            get { return owner != null ? owner.Rotation : 0; }
        }

        internal override double[] BoundingRectangle
        {
            get { return owner != null ? owner.BoundingRectangle : base.BoundingRectangle; }
            set { base.BoundingRectangle = value; }
        }
    }
}
