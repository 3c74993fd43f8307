namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Standard page sizes; the width and height each one sets are in PDFDocument.PageSize and PDFPage.Size.
    /// </summary>
    public enum PDFPageSize
    {
        Letter, Legal, Tabloid, Ledger, Statement, Executive, Folio, Quarto, Size10x14,
        A0, A1, A2, A3, A4, A5, B4, B5
    }

    public enum PDFPageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// Page rotation; the value is the /Rotate entry in degrees.
    /// </summary>
    public enum PDFRotationMode
    {
        Rotate0Degrees = 0,
        Rotate90Degrees = 90,
        Rotate180Degrees = 180,
        Rotate270Degrees = 270
    }

    public enum PDFVersion
    {
        Unknown, Version10, Version11, Version12, Version13, Version14, Version15, Version16, Version17
    }

    /// <summary>
    /// How the document is shown when opened; each name is written as the catalog /PageMode.
    /// </summary>
    public enum PDFDisplayMode
    {
        UseNone, UseOutlines, UseThumbs, FullScreen, UseOC, UseAttachments
    }

    /// <summary>
    /// Page layout when the document is opened; each name is written as the catalog /PageLayout.
    /// </summary>
    public enum PDFPageLayout
    {
        SinglePage, OneColumn, TwoColumnLeft, TwoColumnRight, TwoPageLeft, TwoPageRight
    }

    /// <summary>
    /// Bookmark title style, the outline item /F flags (1 italic, 2 bold).
    /// </summary>
    public enum PDFBookmarkDisplayStyle
    {
        Regular = 0,
        Italic = 1,
        Bold = 2,
        BoldItalic = 3
    }

    public enum PDFDocumentSaveFormat
    {
        Regular
    }
}
