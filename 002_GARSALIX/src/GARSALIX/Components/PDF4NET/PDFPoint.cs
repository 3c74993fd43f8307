/*
 * Immutable pair of user-space coordinates, set once by the constructor and read through X and Y.
 */
namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// A point in PDF user space.
    /// </summary>
    public class PDFPoint
    {
        private double x;
        private double y;

        public PDFPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }
    }
}
