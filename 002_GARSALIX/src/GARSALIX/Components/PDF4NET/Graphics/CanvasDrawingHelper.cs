/*
 * Draws primitives for barcodes on whatever PDFBasicCanvas is assigned to Canvas. That property
 * must be set before any draw call, since every method uses the field directly.
 */
using System.Drawing;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    internal class CanvasDrawingHelper
    {
        private PDFBasicCanvas canvas;

		public CanvasDrawingHelper()
		{
		}

        public PDFBasicCanvas Canvas
        {
            get { return canvas; }
            set { canvas = value; }
        }

		/// <summary>
		/// Draws a line segment between the points (x1, y1) and (x2, y2).
		/// </summary>
		/// <param name="x1">x-coordinate of start point.</param>
		/// <param name="y1">y-coordinate of start point.</param>
		/// <param name="x2">x-coordinate of end point.</param>
		/// <param name="y2">y-coordinate of end point.</param>
		/// <param name="color">Color of line.</param>
		public void DrawLine(double x1, double y1, double x2, double y2, PDFColor color)
		{
            // Every line uses a fixed pen width of 0.3.
            PDFPen pen = new PDFPen(color, 0.3f);
			canvas.DrawLine(pen, x1, y1, x2, y2);
		}

		/// <summary>
		/// Draws a rectangle.
		/// </summary>
		/// <param name="x">x-coordinate of the leftmost point of the rectangle.</param>
		/// <param name="y">y-coordinate of the uppermost point of the rectangle.</param>
		/// <param name="width">Width of the rectangle.</param>
		/// <param name="height">Height of the rectangle.</param>
		/// <param name="color">Color of rectangle.</param>
		public void DrawRectangle(double x, double y, double width, double height, PDFColor color)
		{
            // A zero-width rectangle draws nothing. Other rectangles are filled with the brush and
            // get no outline pen.
            if (width == 0)
            {
                return;
            }

            PDFBrush brush = new PDFBrush( color );
            canvas.DrawRectangle(null, brush, x, y, width, height, 0);
        }

        /// <summary>
        /// Draws a background box `size` wide and as tall as the font, then the text. Both are
        /// placed by textAlign inside the x, y, width, height box. A null backColor leaves the
        /// background brush null. Only one of the nine alignment blocks below matches.
        /// </summary>
        public void DrawText(string text, PDFFontBase font, double x, double y, double width, double height, double size, PDFTextAlign textAlign, PDFColor textColor, PDFColor backColor)
        {
            PDFBrush textBrush = new PDFBrush(textColor);
            PDFBrush backgBrush = null;

            if (backColor != null)
            {
                backgBrush = new PDFBrush(backColor);
            }

            double oldFontSize = font.Size;
            // Horizontally, the text anchors at x, at x + width/2 or at x + width, and the box is
            // placed so it covers `size` around that anchor. For example, x 10, width 100 and size
            // 40 with TopCenter put the box at 40 and the text at 60.
            if (textAlign == PDFTextAlign.TopLeft)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x, y, size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x, y, 0, textAlign);
            }
            if (textAlign == PDFTextAlign.TopCenter)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x + width / 2 - size / 2, y, size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x + width / 2, y, 0, textAlign);
            }
            if (textAlign == PDFTextAlign.TopRight)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x + width - size, y, size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x + width, y, 0, textAlign);
            }

            if (textAlign == PDFTextAlign.MiddleLeft)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x, (y + height / 2) - (oldFontSize / 2), size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x, y + height / 2, 0, textAlign);
            }
            if (textAlign == PDFTextAlign.MiddleCenter)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x + width / 2 - size / 2, (y + height / 2) - (oldFontSize / 2), size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x + width / 2, y + height / 2, 0, textAlign);
            }
            if (textAlign == PDFTextAlign.MiddleRight)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x + width - size, (y + height / 2) - (oldFontSize / 2), size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x + width, y + height / 2, 0, textAlign);
            }

            // For bottom alignments the box sits one font height above y + height. The text is
            // placed at 0.1 font size above that edge: with y 0, height 50 and font size 10, the
            // box starts at 40 and the text at 49.
            if (textAlign == PDFTextAlign.BottomLeft)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x, y + height - oldFontSize, size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x, y + height - oldFontSize * (float)0.1, 0, textAlign);
            }
            if (textAlign == PDFTextAlign.BottomCenter)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x + width / 2 - size / 2, y + height - oldFontSize, size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x + width / 2, y + height - oldFontSize * (float)0.1, 0, textAlign);
            }
            if (textAlign == PDFTextAlign.BottomRight)
            {
                //rect
                canvas.DrawRectangle(null, backgBrush, x + width - size, y + height - oldFontSize, size, oldFontSize, 0);
                //text
                canvas.DrawText(text, font, null, textBrush, x + width, y + height - oldFontSize * (float)0.1, 0, textAlign);
            }
        }
    }
}
