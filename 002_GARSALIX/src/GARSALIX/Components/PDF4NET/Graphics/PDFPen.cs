namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// Line cap style; the value is the operand of the J operator.
    /// </summary>
    public enum PDFLineCap
    {
        FlatCap = 0,
        RoundCap = 1,
        ProjectingSquareCap = 2
    }

    /// <summary>
    /// Line join style; the value is the operand of the j operator.
    /// </summary>
    public enum PDFLineJoin
    {
        MiterJoin = 0,
        RoundJoin = 1,
        BevelJoin = 2
    }

    /// <summary>
    /// What lines and outlines are stroked with: colour, width, cap, join and dash pattern.
    /// </summary>
    public class PDFPen
    {
        private PDFColor color;
        private double width;
        private PDFLineCap lineCap = PDFLineCap.FlatCap;
        private PDFLineJoin lineJoin = PDFLineJoin.MiterJoin;
        private double[] dashPattern;
        private double dashPhase;

        public PDFPen(PDFColor color, double width)
        {
            this.color = color;
            this.width = width;
        }

        public PDFColor Color
        {
            get { return color; }
            set { color = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public PDFLineCap LineCap
        {
            get { return lineCap; }
            set { lineCap = value; }
        }

        public PDFLineJoin LineJoin
        {
            get { return lineJoin; }
            set { lineJoin = value; }
        }

        /// <summary>
        /// Dash and gap lengths; null draws a solid line.
        /// </summary>
        public double[] DashPattern
        {
            get { return dashPattern; }
            set { dashPattern = value; }
        }

        public double DashPhase
        {
            get { return dashPhase; }
            set { dashPhase = value; }
        }
    }

    /// <summary>
    /// What shapes and text are filled with.
    /// </summary>
    public class PDFBrush
    {
        private PDFColor color;

        public PDFBrush(PDFColor color)
        {
            this.color = color;
        }

        public PDFColor Color
        {
            get { return color; }
            set { color = value; }
        }
    }
}
