using System.IO.Compression;

namespace pdf4net_symbol05
{
    /// <summary>
    /// Deflater settings for the zlib stream: the compression level and the matching zlib
    /// header flag byte.
    /// </summary>
    internal class pdf4net_symbol03
    {
        internal CompressionLevel Level
        {
            get { return CompressionLevel.Optimal; }
        }

        /// <summary>
        /// FLG byte after CMF 0x78 for the default level: 0x9C (0x789C is a multiple of 31).
        /// </summary>
        internal byte HeaderFlags
        {
            get { return 0x9C; }
        }
    }

    /// <summary>
    /// The character set a text needs, as PDFUtilities.DetectCharacterSet finds it.
    /// </summary>
    internal enum pdf4net_symbol04
    {
        WesternAnsi,
        WesternUnicode,
        Korean,
        Chinese,
        Japanese
    }
}
