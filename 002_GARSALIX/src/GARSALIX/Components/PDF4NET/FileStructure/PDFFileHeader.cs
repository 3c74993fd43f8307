namespace GARSALIX.Components.PDF4NET.FileStructure
{
    /// <summary>
    /// The file header (%PDF-x.y and a binary comment line), made by PDFUtilities.CreateFileHeader.
    /// </summary>
    internal class PDFFileHeader
    {
        internal static byte[] GetHeaderBytes(string version)
        {
            return PDFUtilities.CreateFileHeader(version);
        }
    }
}

namespace GARSALIX.Components.PDF4NET.FileStructure
{
    internal partial class PDFFileStructure
    {
        /// <summary>Writes the whole file (SaveTo).</summary>
        internal void pdf4net_symbol00(GARSALIX.Components.PDF4NET.Cos.PDFSaveSession destination, GARSALIX.Components.PDF4NET.Security.PDFSecurityManager securityManager, byte[] fileID)
        {
            SaveTo(destination, securityManager, fileID);
        }
    }
}
