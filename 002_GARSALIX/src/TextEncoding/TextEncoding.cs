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
        internal static byte[] MacRomanToWin1252(byte[] data)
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
            if (name.IndexOf('#') < 0)
                return name;
            StringBuilder plain = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                int code;
                if (name[i] == '#' && i + 2 < name.Length && int.TryParse(name.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out code))
                {
                    plain.Append((char)code);
                    i += 2;
                }
                else
                {
                    plain.Append(name[i]);
                }
            }
            return plain.ToString();
        }
    }
}
