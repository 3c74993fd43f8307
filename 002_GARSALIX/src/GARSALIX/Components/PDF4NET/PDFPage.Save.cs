using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// What PDFDocument asks of each page when it saves.
    /// </summary>
    public partial class PDFPage
    {
        /// <summary>
        /// Brings the page contents up to date before saving: a document without a valid serial
        /// number gets the evaluation text (PrepareOldPage).
        /// </summary>
        internal void brd()
        {
            if (this.Document != null && !this.Document.IsValidSerialNumber)
                this.PrepareOldPage();
        }

        /// <summary>
        /// Draws the appearances that belong to the page contents before they are closed and
        /// compressed: those of its annotations, which come in with the annotations issue.
        /// </summary>
        internal void bre()
        {
        }

        /// <summary>All layers (optional content groups) of the page canvas.</summary>
        internal PDFArray pdf4net_symbol06()
        {
            return layerObjects(null);
        }

        /// <summary>The layers in display order.</summary>
        internal PDFArray pdf4net_symbol07()
        {
            return layerObjects(null);
        }

        /// <summary>The layers shown when the document opens (/Visible not false).</summary>
        internal PDFArray pdf4net_symbol08()
        {
            return layerObjects(true);
        }

        /// <summary>The layers hidden when the document opens (/Visible false).</summary>
        internal PDFArray pdf4net_symbol09()
        {
            return layerObjects(false);
        }

        private PDFArray layerObjects(bool? visible)
        {
            PDFArray layers = new PDFArray();
            if (this.Canvas == null)
                return layers;
            foreach (PDFLayer layer in this.Canvas.Layers)
            {
                if (visible == null || layer.LayerObject.Dictionary.GetValue("/Visible", true) == visible.Value)
                    layers.Add(layer.LayerObject);
            }
            return layers;
        }
    }
}
