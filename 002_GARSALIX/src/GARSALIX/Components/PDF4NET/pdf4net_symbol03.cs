using System;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// The text, date and hex helpers of PdfTextHelper under the names some files call them by.
    /// </summary>
    internal class pdf4net_symbol03 : PdfTextHelper
    {
        /// <summary>Key or other Latin-1 text to bytes.</summary>
        internal static byte[] pdf4net_symbol01(string text)
        {
            return ToBytes(text);
        }

        /// <summary>Bytes to Latin-1 text (dictionary keys).</summary>
        internal static string zh(byte[] data)
        {
            return ToLatinString(data);
        }

        internal static string pdf4net_symbol01(DateTime date)
        {
            return FormatPdfDate(date);
        }

        /// <summary>Bytes as a hex string literal, &lt;0A1B...&gt;.</summary>
        internal static string pdf4net_symbol01(byte[] data)
        {
            return ToHexString(data);
        }

        /// <summary>Text string bytes: PDFDocEncoding, or UTF-16BE with a byte order mark.</summary>
        internal static byte[] brv(string text)
        {
            return EncodeText(text);
        }

        internal static string brw(byte[] data)
        {
            return ToHex(data);
        }
    }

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
