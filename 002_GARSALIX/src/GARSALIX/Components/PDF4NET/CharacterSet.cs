namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// The character set a text needs, as PDFUtilities.DetectCharacterSet finds it.
    /// </summary>
    internal enum CharacterSet
    {
        WesternAnsi,
        WesternUnicode,
        Korean,
        Chinese,
        Japanese
    }
}
