using System.IO.Compression;

namespace GARSALIX.Components.PDF4NET.Filters
{
    /// <summary>
    /// Deflater settings for the zlib stream: the compression level and the matching zlib
    /// header flag byte.
    /// </summary>
    internal class DeflaterSettings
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
}
