namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// How a viewer lists a portfolio's files (/View: /D details, /T tiles, /H hidden).
    /// </summary>
    public enum PDFPortfolioViewMode
    {
        Details,
        Tile,
        Hidden
    }

    /// <summary>
    /// Type of a portfolio schema field; each value is the index of its /Subtype name in
    /// PDFPortfolioSchemaField (/S, /D, /N, /F, /Desc, /ModDate, /CreationDate, /Size).
    /// The negative values are refused when set.
    /// </summary>
    public enum PDFPortfolioSchemaFieldType
    {
        NoType = -2,
        Unknown = -1,
        String = 0,
        Date = 1,
        Number = 2,
        FileName = 3,
        Description = 4,
        ModificationDate = 5,
        CreationDate = 6,
        Size = 7
    }
}
