using System.IO;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// The PDFUtilities helpers under the names some files call them by.
    /// </summary>
    internal class pdf4net_symbol04 : PDFUtilities
    {
        internal static int pdf4net_symbol00()
        {
            return NextRandom();
        }

        internal static void pdf4net_symbol00(Stream stream, string text)
        {
            WriteString(stream, text);
        }

        internal static byte[] pdf4net_symbol00(byte[] data, string filter)
        {
            return DecodeStream(data, filter);
        }

        internal static byte[] pdf4net_symbol05(byte[] data)
        {
            return EncodeFlate(data);
        }

        internal static byte[] pdf4net_symbol01(PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data)
        {
            return CryptData(manager, objectNumber, generationNumber, data);
        }
    }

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
