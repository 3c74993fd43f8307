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
            : this(new PDFCosObject())
        {
        }

        internal PDFCosObject RawStream
        {
            get { return rawStream; }
        }

        /// <summary>
        /// The box drawn into: [llx lly urx ury] of the page's crop box, else its media box.
        /// </summary>
        internal virtual double[] BoundingRectangle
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
        private PDFLayerCanvas canvas = new PDFLayerCanvas();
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

        internal PDFLayerCanvas LayerCanvas
        {
            get { return canvas; }
        }

        /// <summary>The name viewers list the layer by.</summary>
        public string Name
        {
            get { return layerObject.Dictionary.GetValue("/Name", ""); }
            set { layerObject.Dictionary.SetString("/Name", value); }
        }

        /// <summary>Whether the layer is shown when the document opens (/ON, else /OFF).</summary>
        public bool Visible
        {
            get { return layerObject.Dictionary.GetValue("/Visible", true); }
            set { layerObject.Dictionary.SetBoolean("/Visible", value); }
        }

        /// <summary>Whether viewers keep the layer's visibility from being changed (/Locked).</summary>
        public bool Locked
        {
            get { return layerObject.Dictionary.GetValue("/Locked", false); }
            set { layerObject.Dictionary.SetBoolean("/Locked", value); }
        }
    }

    /// <summary>
    /// The layers of a canvas, in drawing order.
    /// </summary>
    public class PDFLayerCollection : System.Collections.ObjectModel.Collection<PDFLayer>
    {
        private PDFBasicCanvas owner;

        internal PDFLayerCollection(PDFBasicCanvas owner)
        {
            this.owner = owner;
        }

        /// <summary>A layer draws in the coordinates and resources of the canvas it is added to.</summary>
        protected override void InsertItem(int index, PDFLayer item)
        {
            base.InsertItem(index, item);
            item.LayerCanvas.Owner = owner;
        }

        protected override void SetItem(int index, PDFLayer item)
        {
            base.SetItem(index, item);
            item.LayerCanvas.Owner = owner;
        }

        internal List<PDFLayer> GetLayers()
        {
            return new List<PDFLayer>(this.Items);
        }

        /// <summary>
        /// The layers' content streams in drawing order, after an /EndCanvasLayer stream that
        /// the save closes the canvas's "q" in: for each layer its opening marker (/OC name BDC),
        /// its canvas (which opens with "q"), "Q" and its closing marker (EMC).
        /// </summary>
        internal PDFArray GetLayerContentStreams()
        {
            PDFArray starts = GetLayerEnvelopeLineStarts();
            PDFArray after = GetLayerEnvelopeLinesAfter();
            PDFArray ends = GetLayerEnvelopeLineEnds();
            PDFCosObject endCanvas = new PDFCosObject();
            endCanvas.Dictionary.SetName("/PDF4NET:Type", "/EndCanvasLayer");
            endCanvas.Stream = new byte[0];
            PDFArray streams = new PDFArray();
            streams.Add(endCanvas);
            for (int i = 0; i < this.Count; i++)
            {
                streams.Add(starts[i]);
                streams.Add(this[i].Canvas.RawStream);
                streams.Add(after[i]);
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
