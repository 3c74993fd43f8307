using System;
using System.Globalization;

using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Defines rectangle by its corners coordinates. Coordinates are observed in PDF coordinate system.
    /// </summary>
    public class PDFRectangle
    {
        #region Constructors

        /// <summary>
        /// The class constructor.
        /// </summary>
        public PDFRectangle()
        {
            // The default rectangle is all zeros, which IsEmpty reports as empty.
            rectangle = new PDFArray(new double[] { 0, 0, 0, 0 });
        }

        /// <summary>
        /// Initializes a new instance of the <c>PDFRectangle</c> class with the specified corner coordinates.
        /// </summary>
        /// <param name="llx">An horizontal coordinate (left).</param>
        /// <param name="lly">A vertical coordinate (bottom).</param>
        /// <param name="urx">An horizontal coordinate (right).</param>
        /// <param name="ury">A vertical coordinate (top).</param>
        public PDFRectangle(double llx, double lly, double urx, double ury)
            : this()
        {
            // Corners are stored as given, with no swapping. The double[] constructor is the one
            // that orders corners.
            this.LLX = llx;
            this.LLY = lly;
            this.URX = urx;
            this.URY = ury;
        }

        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="rawRectangle"></param>
        internal PDFRectangle(PDFArray rawRectangle)
        {
            // The array is shared, not copied. Coordinate setters write straight into the owning
            // dictionary.
            this.rectangle = rawRectangle;
        }

        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="rectArray"></param>
        internal PDFRectangle(double[] rectArray)
        {
            // Adjust the rectangle.
            // In some cases x1 regarding PDF4NET coordinate system appears to be greater than x2.
            //  Example: {784.96, 534.96, -4.02, 573.98}.
            // This rectangle coordinate x1 is greater than x2. It produces a negative width.

            if (rectArray[0] > rectArray[2])
            {
                double tmpVal = rectArray[0];
                rectArray[0] = rectArray[2];
                rectArray[2] = tmpVal;
            }
            if (rectArray[1] > rectArray[3])
            {
                double tmpVal = rectArray[1];
                rectArray[1] = rectArray[3];
                rectArray[3] = tmpVal;
            }

            rectangle = new PDFArray(rectArray);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets raw rectangle.
        /// </summary>
        internal PDFArray RawRectangle
        {
            get
            {
                return rectangle;
            }
            set
            {
                rectangle = value;
            }
        }

        /// <summary>
        /// Gets or sets horizontal coordinate representing left corner of the rectangle.
        /// </summary>
        public double LLX
        {
            get
            {
                return rectangle.GetItemAsDouble(0);
            }
            set
            {
                rectangle[0] = new PDFNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets vertical coordinate representing bottom corner of the rectangle.
        /// </summary>
        public double LLY
        {
            get
            {
                return rectangle.GetItemAsDouble(1);
            }
            set
            {
                rectangle[1] = new PDFNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets horizontal coordinate representing right corner of the rectangle.
        /// </summary>
        public double URX
        {
            get
            {
                return rectangle.GetItemAsDouble(2);
            }
            set
            {
                rectangle[2] = new PDFNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets vertical coordinate representing top corner of the rectangle.
        /// </summary>
        public double URY
        {
            get
            {
                return rectangle.GetItemAsDouble(3);
            }
            set
            {
                rectangle[3] = new PDFNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets an width of the rectangle.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Width is less than zero.</exception>
        public double Width
        {
            get
            {
                // This can be negative for an array with reversed corners, because only the
                // double[] constructor orders them.
                return URX - LLX;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                }
                // Width is applied by moving the right edge, so the left edge stays fixed. For
                // example, LLX 10 with width 100 gives URX 110.
                URX = LLX + value;
            }
        }

        /// <summary>
        /// Gets or sets an height of the rectangle.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Height is less than zero.</exception>
        public double Height
        {
            get
            {
                return URY - LLY;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
                }

                // Height is applied by moving the top edge, so the bottom edge stays fixed.
                URY = LLY + value;
            }
        }

        internal bool IsEmpty
        {
            get
            {
                // A rectangle is empty when it has no array or when all four corners are zero. A
                // zero-size box away from the origin is not empty.
                return rectangle == null || LLX == 0 && LLY == 0 && URX == 0 && URY == 0;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns a string representation of this rectangle.
        /// </summary>
        /// <returns>A string that represents the current rectangle, in the format "[LLX:LLY:URX:URY:W:H].</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", LLX, LLY, URX, URY, Width, Height);
        }

        /// <summary>
        /// Returns coordinates array of this rectangle.
        /// </summary>
        /// <returns>Array of double values containing coordinates of <c>PDFRectangle</c>.</returns>
        internal double[] ToArray()
        {
            return rectangle.ToArray();
        }

        /// <summary>
        /// This rectangle in the page's display coordinates (top-left origin, page rotation applied).
        /// </summary>
        internal DisplayRectangle ToDisplayRectangle(PDFPage page)
        {
            return TemplatesInternal.PageResourcesUtility.Unalign(this, page);
        }
        #endregion

        #region Fields

        /// <summary>
        /// Represents the <c>CosArray</c> defining the rectangle.
        /// </summary>
        private PDFArray rectangle;

        #endregion
    }
}
