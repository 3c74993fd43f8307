namespace GARSALIX.Components.PDF4NET.Utils
{
    /// <summary>
    /// The date helper of PdfTextHelper under the name the portfolio folders call it by.
    /// </summary>
    internal class Local : PdfTextHelper
    {
        internal static System.DateTime DatetimeFromPDFString(string text)
        {
            return ParsePdfDate(text);
        }
    }
}
