using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// Content stream of a page or form that drawing writes to. RawStream is tagged
    /// /PDF4NET:Type /Canvas and opens with "q"; PDFDocument closes it with "Q", drops the tag
    /// and compresses it when the document is saved.
    /// </summary>
    public partial class PDFBasicCanvas
    {
        private PDFCosObject rawStream;
        private double[] boundingRectangle;
        private PDFLayerCollection layers;

        internal PDFBasicCanvas()
        {
            this.rawStream = new PDFCosObject();
            this.rawStream.Dictionary.SetName("/PDF4NET:Type", "/Canvas");
            this.rawStream.Stream = Encoding.ASCII.GetBytes("q\n");
            this.layers = new PDFLayerCollection();
        }

        internal PDFCosObject RawStream
        {
            get { return rawStream; }
        }

        /// <summary>
        /// The box drawn into: [llx lly urx ury] of the page's crop box, else its media box.
        /// </summary>
        internal double[] BoundingRectangle
        {
            get { return boundingRectangle; }
            set { boundingRectangle = value; }
        }

        public PDFLayerCollection Layers
        {
            get { return layers; }
        }
    }

    /// <summary>
    /// The canvas of a page.
    /// </summary>
    public class PDFCanvas : PDFBasicCanvas
    {
        private PDFPage page;

        internal PDFCanvas(PDFPage page)
        {
            this.page = page;
        }

        internal override PDFGraphicsContainer Container
        {
            get { return page; }
        }

        internal override int Rotation
        {
            get { return (int)page.Rotation; }
        }
    }

    /// <summary>
    /// An optional content group (layer) drawn on a canvas.
    /// </summary>
    public class PDFLayer
    {
        private PDFCosObject layerObject = new PDFCosObject();
        private PDFBasicCanvas canvas = new PDFBasicCanvas();
        private string id;

        public PDFLayer(string name)
        {
            this.id = "/OC" + System.Guid.NewGuid().ToString("N");
            this.layerObject.Dictionary.SetName("/Type", "/OCG");
            this.layerObject.Dictionary.SetString("/Name", name);
        }

        internal string ID
        {
            get { return id; }
        }

        internal PDFCosObject LayerObject
        {
            get { return layerObject; }
        }

        public PDFBasicCanvas Canvas
        {
            get { return canvas; }
        }
    }

    /// <summary>
    /// The layers of a canvas, in drawing order.
    /// </summary>
    public class PDFLayerCollection : System.Collections.ObjectModel.Collection<PDFLayer>
    {
        internal List<PDFLayer> pdf4net_symbol00()
        {
            return new List<PDFLayer>(this.Items);
        }

        /// <summary>
        /// The layers' content streams in drawing order: for each layer its opening marker
        /// (/OC name BDC), its canvas and its closing marker (EMC).
        /// </summary>
        internal PDFArray bqz()
        {
            PDFArray starts = GetLayerEnvelopeLineStarts();
            PDFArray ends = GetLayerEnvelopeLineEnds();
            PDFArray streams = new PDFArray();
            for (int i = 0; i < this.Count; i++)
            {
                streams.Add(starts[i]);
                streams.Add(this[i].Canvas.RawStream);
                streams.Add(ends[i]);
            }
            return streams;
        }

        internal PDFArray GetLayerEnvelopeLineStarts()
        {
            return envelope(delegate(PDFLayer layer) { return "/OC " + layer.ID + " BDC\n"; });
        }

        internal PDFArray GetLayerEnvelopeLineEnds()
        {
            return envelope(delegate(PDFLayer layer) { return "EMC\n"; });
        }

        internal PDFArray GetLayerEnvelopeLinesBefore()
        {
            return envelope(delegate(PDFLayer layer) { return "q\n"; });
        }

        internal PDFArray GetLayerEnvelopeLinesAfter()
        {
            return envelope(delegate(PDFLayer layer) { return "Q\n"; });
        }

        private PDFArray envelope(System.Func<PDFLayer, string> line)
        {
            PDFArray streams = new PDFArray();
            foreach (PDFLayer layer in this.Items)
            {
                PDFCosObject stream = new PDFCosObject();
                stream.Stream = Encoding.ASCII.GetBytes(line(layer));
                streams.Add(stream);
            }
            return streams;
        }
    }
}
