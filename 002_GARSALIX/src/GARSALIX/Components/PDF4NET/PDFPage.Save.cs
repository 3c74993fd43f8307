using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Annotations;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.TemplatesInternal;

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
        /// Draws the appearances of the page's annotations before the page contents are closed
        /// and compressed: an annotation without one gets its standard appearance
        /// (SelectAppearanceObject), the TrueType fonts drawn in each are embedded as the page's
        /// are, and each appearance's drawing is closed and compressed.
        /// </summary>
        internal void DrawAnnotationAppearances()
        {
            foreach (PDFAnnotation annotation in this.Annotations)
            {
                annotation.SelectAppearanceObject();
                if (annotation.Appearance == null)
                    continue;
                PDFDictionary resources = annotation.Appearance.GraphicsContainerObject.Dictionary.GetValue("/Resources", (PDFDictionary)null);
                if (resources != null)
                    PdfUtilities.PDFPageUtils.EmbedFontFiles(resources);
                annotation.Appearance.Close();
            }
        }

        private readonly FormResourceTracker formResourceTracker = new FormResourceTracker();

        /// <summary>The keeper of the resources of the page's annotation appearances.</summary>
        internal FormResourceTracker FormResourceTracker
        {
            get { return formResourceTracker; }
        }

        /// <summary>All layers (optional content groups) of the page canvas.</summary>
        internal PDFArray GetAllLayers()
        {
            return layerObjects(null);
        }

        /// <summary>The layers in display order.</summary>
        internal PDFArray GetLayersInDisplayOrder()
        {
            return layerObjects(null);
        }

        /// <summary>The layers shown when the document opens (/Visible not false).</summary>
        internal PDFArray GetVisibleLayers()
        {
            return layerObjects(true);
        }

        /// <summary>The layers hidden when the document opens (/Visible false).</summary>
        internal PDFArray GetHiddenLayers()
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
