using System;
using System.Drawing;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// This class is used to define a rectangle of visual elements using the user space coordinate system.
    /// </summary>
    public class DisplayRectangle
    {
        /// <summary>
        /// Coordinates are in user space. Width and height are kept non-negative only through the
        /// setters; the constructors do not check them.
        /// </summary>
        private double left;
        private double top;
        private double width;
        private double height;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DisplayRectangle()
        {}


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="left">Left position.</param>
        /// <param name="top">Top position.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public DisplayRectangle(double left, double top, double width, double height)
        {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rectangle">Location and size of the rectangle.</param>
        public DisplayRectangle(RectangleF rectangle)
        {
            left = rectangle.Left;
            this.top = rectangle.Top;
            this.width = rectangle.Width;
            this.height = rectangle.Height;
        }

        /// <summary>
        /// Gets or sets the X-coordinate of the left edge of the rectangle.
        /// </summary>
        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
            }
        }

        /// <summary>
        /// Gets or sets the Y-coordinate of the top edge of the rectangle.
        /// </summary>
        public double Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the rectangle.
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                
                this.width = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the rectangle.
        /// </summary>
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (value < 0.0)
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");

                this.height = value;
            }
        }

        /// <summary>
        /// Determines if this rectangle intersects another rectangle defined by the specified parameter.
        /// </summary>
        /// <param name="displayRect">The rectangle that we test for intersection with the current rectangle.</param>
        /// <returns>True if the specified rectangle intersects this one.</returns>
        public bool Intersects(DisplayRectangle displayRect)
        {
            // Edges are inclusive, so rectangles that only touch count as intersecting. For
            // example, a 10-wide rectangle at 0 meets one starting at 10. A null argument gives
            // false.
            bool intersects = false;

            if (displayRect != null)
            {
                intersects = displayRect.Left <= Left + Width &&
                    displayRect.Left + displayRect.Width >= Left &&
                    displayRect.Top <= Top + Height &&
                    displayRect.Top + displayRect.Height >= Top;
            }

            return intersects;
        }


        /// <summary>
        /// Returns this rectangle as string.
        /// </summary>
        /// <returns>The string that contains information about this rectangle.</returns>
        public override string ToString()
        {
            // Prints up to six decimals in the invariant culture. For example, 1.5 prints as
            // "L:1.5".
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", new object[] { left, top, this.width, this.height });
        }


        /// <summary>
        /// Converts this object to a GDI+ RectangleF structure.
        /// </summary>
        /// <returns>An equivalent GDI+ RectangleF structure.</returns>
        internal RectangleF ToRectangleF()
        {
            // The narrowing to float can lose precision for large or finely detailed coordinates.
            return new RectangleF((float) left, (float) top, (float) width, (float) height);
        }

        /// <summary>
        /// This rectangle, in the page's display coordinates, as a rectangle in PDF coordinates.
        /// </summary>
        internal PDFRectangle ToPDFRectangle(PDFPage page)
        {
            return TemplatesInternal.PageResourcesUtility.Align(this, page);
        }
    }
}
