using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;

namespace GARSALIX.Components.PDF4NET.Annotations
{
    /// <summary>
    /// The normal appearance of an annotation: a form XObject (/AP /N) of the annotation's size,
    /// drawn on with Canvas in the same top-left coordinates as a page, turned by Rotation. When
    /// the document is saved the page closes and compresses its stream (PDFPage.bre).
    /// </summary>
    public class PDFAnnotationAppearance : PDFGraphicsContainer
    {
        private PDFAppearanceCanvas canvas;
        private PDFRotationMode rotation = PDFRotationMode.Rotate0Degrees;

        /// <summary>
        /// An empty appearance; set Width and Height before drawing.
        /// </summary>
        public PDFAnnotationAppearance()
            : this(NewForm(0, 0))
        {
        }

        internal PDFAnnotationAppearance(PDFCosObject form)
            : base(form)
        {
            this.canvas = new PDFAppearanceCanvas(this, form);
            this.canvas.BoundingRectangle = BoundingBox.ToArray();
        }

        public PDFBasicCanvas Canvas
        {
            get { return canvas; }
        }

        public double Width
        {
            get { return BoundingBox.Width; }
            set { Resize(value, Height); }
        }

        public double Height
        {
            get { return BoundingBox.Height; }
            set { Resize(Width, value); }
        }

        /// <summary>
        /// The rotation the drawing coordinates are turned by, that of the annotation.
        /// </summary>
        public PDFRotationMode Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        private PDFRectangle BoundingBox
        {
            get { return new PDFRectangle(GraphicsContainerObject.Dictionary.GetValue("/BBox", (PDFArray)null)); }
        }

        private void Resize(double width, double height)
        {
            PDFArray box = new PDFArray(new double[] { 0, 0, width, height });
            GraphicsContainerObject.Dictionary.SetArray("/BBox", box);
            canvas.BoundingRectangle = box.ToArray();
        }

        /// <summary>
        /// A form XObject of the given size whose stream a canvas writes to.
        /// </summary>
        private static PDFCosObject NewForm(double width, double height)
        {
            PDFCosObject form = new PDFCosObject();
            form.Dictionary.SetName("/Type", "/XObject");
            form.Dictionary.SetName("/Subtype", "/Form");
            form.Dictionary.SetArray("/BBox", new PDFArray(new double[] { 0, 0, width, height }));
            return form;
        }

        /// <summary>
        /// The standard appearance built from the annotation dictionary: a form of the size of
        /// /Rect, with the given resources, outlined in the annotation colour (/C) with the
        /// border width (/Border, default 1) when there is one. Null for an annotation without
        /// a size.
        /// </summary>
        internal static PDFCosObject GetSimpleAppearanceObject(PDFDictionary annotation, PDFDictionary resources)
        {
            PDFArray rect = annotation.GetValue("/Rect", (PDFArray)null);
            if (rect == null || new PDFRectangle(rect).IsEmpty)
                return null;
            PDFRectangle r = new PDFRectangle(rect.ToArray());
            PDFCosObject form = NewForm(r.Width, r.Height);
            if (resources != null)
                form.Dictionary.SetDictionary("/Resources", resources);
            PDFDeviceColor color = PDFDeviceColor.FromRawArray(annotation.GetValue("/C", (PDFArray)null));
            PDFArray border = annotation.GetValue("/Border", (PDFArray)null);
            double width = border != null && border.Length > 2 ? border.GetItemAsDouble(2) : 1;
            if (color != null && width > 0)
            {
                PDFAnnotationAppearance appearance = new PDFAnnotationAppearance(form);
                appearance.Canvas.DrawRectangle(new PDFPen(color, width), null,
                    width / 2, width / 2, r.Width - width, r.Height - width, 0);
            }
            return form;
        }

        /// <summary>
        /// Closes the drawing (the canvas opened it with "q") and compresses the stream, once;
        /// called by the page when the document is saved.
        /// </summary>
        internal void Close()
        {
            PDFCosObject form = GraphicsContainerObject;
            if (form.Dictionary.GetValue(PDFName.PDF4NET_Type, "") != "/Canvas")
                return;
            form.Dictionary.Remove(PDFName.PDF4NET_Type);
            PDFUtilities.WriteString(form.InternalStream, "Q\n");
            form.Dictionary.SetName("/Filter", "/FlateDecode");
            form.Stream = PDFUtilities.EncodeFlate(form.Stream);
        }

        /// <summary>
        /// The canvas of an appearance: its stream is the form itself, its fonts go into the
        /// form's resources.
        /// </summary>
        private class PDFAppearanceCanvas : PDFBasicCanvas
        {
            private PDFAnnotationAppearance appearance;

            internal PDFAppearanceCanvas(PDFAnnotationAppearance appearance, PDFCosObject form)
                : base(form)
            {
                this.appearance = appearance;
            }

            internal override PDFGraphicsContainer Container
            {
                get { return appearance; }
            }

            internal override int Rotation
            {
                get { return (int)appearance.rotation; }
            }
        }
    }
}
