using System.Text;

namespace TextEncoding
{
    /// <summary>
    /// Conversions between the single-byte code pages of simple fonts.
    /// </summary>
    internal static class EncodingConverter
    {
        /// <summary>
        /// Windows-1252 bytes as the Mac Roman codes of the same characters; a character that Mac
        /// Roman lacks keeps its byte.
        /// </summary>
        internal static byte[] Win1252ToMacRoman(byte[] data)
        {
            Encoding winAnsi = Encoding.GetEncoding(1252);
            Encoding macRoman = Encoding.GetEncoding(10000, EncoderFallback.ExceptionFallback, DecoderFallback.ReplacementFallback);
            byte[] converted = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                converted[i] = data[i];
                if (data[i] < 0x80)
                    continue;
                try
                {
                    byte[] mac = macRoman.GetBytes(winAnsi.GetChars(data, i, 1));
                    if (mac.Length == 1)
                        converted[i] = mac[0];
                }
                catch (EncoderFallbackException)
                {
                }
            }
            return converted;
        }
    }

    /// <summary>
    /// Helpers for names read from PDF dictionaries.
    /// </summary>
    internal static class StringUtils
    {
        /// <summary>
        /// A PDF name without its #xx escapes: "Nanum#20Gothic" is "Nanum Gothic".
        /// </summary>
        internal static string NormalizeName(string name)
        {
            return GARSALIX.Components.PDF4NET.PDFUtilities.UnescapeName(name);
        }
    }
}
