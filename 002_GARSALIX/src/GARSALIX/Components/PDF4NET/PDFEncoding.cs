using System;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Text string encoding as PDFDateTime calls it.
    /// </summary>
    internal class PDFEncoding : PdfTextHelper
    {
        internal static byte[] GetBytes(string text)
        {
            return EncodeText(text);
        }
    }
}
