using System.Collections.Generic;
using System.IO;
using ContentStream;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// Drawing on a canvas. Coordinates are points from the top-left corner of the page as it is
    /// shown (its crop box, else its media box, turned by the page rotation), y running down;
    /// angles turn counterclockwise in degrees. Each drawing is written as one q ... Q block that
    /// first sets up these coordinates with ContentWriter.WriteRotation.
    /// </summary>
    public partial class PDFBasicCanvas
    {
        /// <summary>
        /// The page or form whose resources the fonts and images are registered in (for a layer's
        /// canvas, that of the canvas the layer was added to).
        /// </summary>
        internal virtual PDFGraphicsContainer Container
        {
            get { return null; }
        }

        /// <summary>
        /// Rotation of the page in degrees (0, 90, 180, 270).
        /// </summary>
        internal virtual int Rotation
        {
            get { return 0; }
        }

        public void DrawLine(PDFPen pen, double x1, double y1, double x2, double y2)
        {
            if (!HasColor(pen))
                return;
            MemoryStream stream = Begin();
            ApplyPen(stream, pen);
            ContentWriter.Line(stream, x1, y1, x2, y2);
            ContentWriter.Stroke(stream);
            ContentWriter.RestoreState(stream);
        }

        /// <summary>
        /// Draws a rectangle with its top-left corner at (x, y), turned by angle around that
        /// corner: outlined with the pen, filled with the brush, or both.
        /// </summary>
        public void DrawRectangle(PDFPen pen, PDFBrush brush, double x, double y, double width, double height, double angle)
        {
            bool stroke = HasColor(pen);
            bool fill = brush != null && brush.Color != null;
            if (!stroke && !fill)
                return;
            MemoryStream stream = Begin();
            if (stroke)
                ApplyPen(stream, pen);
            if (fill)
                ApplyBrush(stream, brush);
            ContentWriter.Rectangle(stream, x, y, width, height, angle);
            if (stroke && fill)
                ContentWriter.FillStroke(stream);
            else if (stroke)
                ContentWriter.Stroke(stream);
            else
                ContentWriter.Fill(stream);
            ContentWriter.RestoreState(stream);
        }

        /// <summary>
        /// Draws one line of text aligned to (x, y), turned by angle around that point; filled
        /// with the brush, outlined with the pen, or both.
        /// </summary>
        public void DrawText(string text, PDFFontBase font, PDFPen pen, PDFBrush brush, double x, double y, double angle, PDFTextAlign align)
        {
            TextLayoutHelper.AlignText(text, font, align, ref x, ref y, angle,
                Layout.HorizontalDirection.LeftToRight, Layout.VerticalDirection.TopToBottom);
            string fontName = RegisterFont(font);
            font.OnStringRegistered(text);
            MemoryStream stream = BeginText(pen, brush);
            ContentWriter.DrawText(stream, font.EncodeText(text), fontName, font.Size,
                TextLayoutHelper.GetTextRenderingMode(pen, brush), x, y, angle, 1, 1);
            ContentWriter.RestoreState(stream);
        }

        /// <summary>
        /// Draws text in the box with its top-left corner at (x, y): broken into lines at spaces
        /// and line breaks to fit the width, aligned in the box and clipped as the options say.
        /// </summary>
        public void DrawText(string text, PDFFontBase font, PDFPen pen, PDFBrush brush, double x, double y, double width, double height, PDFTextFormatOptions options)
        {
            List<string> lines = TextLayoutHelper.SplitLines(text, font, width, options);
            double baseline;
            lines = TextLayoutHelper.FitLines(lines, height, font, options, out baseline);
            if (lines.Count == 0 || double.IsNaN(baseline))
                return;
            string fontName = RegisterFont(font);
            int mode = TextLayoutHelper.GetTextRenderingMode(pen, brush);
            MemoryStream stream = BeginText(pen, brush);
            if (options.ClipText != PDFClipText.ClipNone)
            {
                ContentWriter.Rectangle(stream, x, y, width, height, 0);
                ContentWriter.Clip(stream);
            }
            double lineY = y + baseline;
            bool firstLine = true;
            foreach (string line in lines)
            {
                string shown = line.TrimEnd('\r', ' ');
                double indent = firstLine ? options.FirstLineIndent : 0;
                double lineX = x + indent;
                double free = width - indent - font.MeasureString(shown);
                if ((options.Align & PDFTextAlign.Center) == PDFTextAlign.Center)
                    lineX += free / 2;
                else if ((options.Align & PDFTextAlign.Right) == PDFTextAlign.Right)
                    lineX += free;
                font.OnStringRegistered(shown);
                ContentWriter.DrawText(stream, font.EncodeText(shown), fontName, font.Size, mode, lineX, lineY, 0, 1, 1);
                lineY += font.Height + options.LineSpacing;
                firstLine = line.EndsWith("\r");
            }
            ContentWriter.RestoreState(stream);
        }

        private static bool HasColor(PDFPen pen)
        {
            return pen != null && pen.Color != null;
        }

        /// <summary>
        /// Opens a drawing: saves the state and sets up the top-left coordinates of the page.
        /// </summary>
        private MemoryStream Begin()
        {
            MemoryStream stream = rawStream.InternalStream;
            stream.Seek(0, SeekOrigin.End);
            ContentWriter.SaveState(stream);
            double[] box = BoundingRectangle;
            ContentWriter.WriteRotation(stream, box[0], box[1], box[2], box[3], Rotation);
            return stream;
        }

        private MemoryStream BeginText(PDFPen pen, PDFBrush brush)
        {
            MemoryStream stream = Begin();
            if (HasColor(pen))
                ApplyPen(stream, pen);
            if (brush != null && brush.Color != null)
                ApplyBrush(stream, brush);
            return stream;
        }

        private static void ApplyPen(MemoryStream stream, PDFPen pen)
        {
            ContentWriter.SetStrokeColorSpace(stream, pen.Color);
            ContentWriter.SetStrokeColor(stream, pen.Color);
            ContentWriter.SetLineWidth(stream, pen.Width);
            if (pen.LineCap != PDFLineCap.FlatCap)
                ContentWriter.SetLineCap(stream, pen.LineCap);
            if (pen.LineJoin != PDFLineJoin.MiterJoin)
                ContentWriter.SetLineJoin(stream, pen.LineJoin);
            if (pen.DashPattern != null)
                ContentWriter.SetDashPattern(stream, pen.DashPattern, pen.DashPhase);
        }

        private static void ApplyBrush(MemoryStream stream, PDFBrush brush)
        {
            ContentWriter.SetFillColorSpace(stream, brush.Color);
            ContentWriter.SetFillColor(stream, brush.Color);
        }

        /// <summary>
        /// Puts the font into the /Font resources of the container, once: a font dictionary found
        /// there already (PDFGraphicsContainer.CheckFont) is used under its key; a new one is added
        /// under its /ResName, or /Fn where that key is taken. Returns the resource name the
        /// content stream selects it by.
        /// </summary>
        private string RegisterFont(PDFFontBase font)
        {
            PDFDictionary resources;
            PDFDictionary fonts = ResourceCategory("/Font", "font", out resources);
            PDFCosObject fontObject = font.FontDictionaryObject;
            fontObject.Dictionary.SetString("/Src", "pdf4net");
            PDFCosObject registered = Container.CheckFont(resources, fontObject);
            TrueTypeFont trueType = font as TrueTypeFont;
            if (trueType != null && registered != fontObject)
            {
                // Another font of the same file is registered here: this one draws with that
                // dictionary, and its glyphs go into that font program.
                trueType.FontDictionaryObject = registered;
                Cos.PDFDataHolder program = registered.Dictionary["/PDF4NET:TTP"] as Cos.PDFDataHolder;
                if (program != null)
                    trueType.Parser = ((TrueType.TrueTypeFontProgram)program.Data).Parser;
            }
            return ResourceKey(fonts, registered, "/F");
        }
    }
}
