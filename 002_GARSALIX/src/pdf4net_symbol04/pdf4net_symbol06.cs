namespace pdf4net_symbol04
{
    /// <summary>
    /// The file context (PDFFileContext) under the name PDFDocument uses.
    /// </summary>
    internal class pdf4net_symbol06 : GARSALIX.Components.PDF4NET.FileContext.PDFFileContext
    {
    }
}
