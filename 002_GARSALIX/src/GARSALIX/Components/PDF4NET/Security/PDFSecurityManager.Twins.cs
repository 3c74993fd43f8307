using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Security
{
    /// <summary>
    /// The security manager's members under the names the save path calls them by.
    /// </summary>
    public partial class PDFSecurityManager
    {
        internal PDFCosObject BuildEncryptDictionary()
        {
            return CreateEncryptDictionary();
        }

        internal void ResetEncryptor(byte[] storedOwnerKey)
        {
            ComputeEncryptionKeys(storedOwnerKey);
        }
    }
}
