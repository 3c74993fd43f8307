/*
 * Adds alias methods to PDFUtilities that pass their arguments unchanged, in the same order, to
 * ApplyFilters, CryptData and ArraysEqual. Each alias returns whatever that method returns.
 */
using System.IO;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// PDFUtilities helpers under the other names the files call them by.
    /// </summary>
    internal partial class PDFUtilities
    {
        internal static byte[] DecodeStream(byte[] data, string filter)
        {
            return ApplyFilters(data, filter);
        }

        internal static byte[] EncryptData(PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data)
        {
            return CryptData(manager, objectNumber, generationNumber, data);
        }

        internal static bool AreArraysEqual(System.Array first, System.Array second)
        {
            return ArraysEqual(first, second);
        }
    }
}
