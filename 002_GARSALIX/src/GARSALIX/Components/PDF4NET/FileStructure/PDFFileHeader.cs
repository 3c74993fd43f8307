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
