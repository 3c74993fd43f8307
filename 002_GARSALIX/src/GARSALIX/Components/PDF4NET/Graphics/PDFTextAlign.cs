namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// Where text lands relative to the point (or in the box) it is drawn at: one horizontal flag
    /// (Left, Center, Right) combined with one vertical flag. Top puts the top of the capitals at
    /// the point, VCenter their middle, Bottom the baseline, DescTop the bottom of the descenders
    /// and DescCenter the middle between ascender and descender.
    /// </summary>
    [System.Flags]
    public enum PDFTextAlign
    {
        Left = 1,
        Center = 2,
        Right = 4,
        Top = 16,
        VCenter = 32,
        Bottom = 64,
        DescTop = 128,
        DescCenter = 256,
        TopLeft = Top | Left,
        TopCenter = Top | Center,
        TopRight = Top | Right,
        MiddleLeft = VCenter | Left,
        MiddleCenter = VCenter | Center,
        MiddleRight = VCenter | Right,
        BottomLeft = Bottom | Left,
        BottomCenter = Bottom | Center,
        BottomRight = Bottom | Right
    }
}
