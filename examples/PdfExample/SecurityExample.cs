using System;
using System.IO;
using System.Text;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Security;

namespace PdfExample
{
    /// <summary>
    /// Saves the document three more times, encrypted with RC4 40-bit, RC4 128-bit and AES 128-bit
    /// (user password "user", owner password "owner"; printing allowed, changes and copying not),
    /// beside the plain file: name.rc4-40.pdf, name.rc4-128.pdf, name.aes-128.pdf (PDF 1.6).
    /// </summary>
    internal static class SecurityExample
    {
        internal static void SaveEncrypted(PDFDocument document, string fileName)
        {
            Save(document, fileName, "rc4-40", EncryptionAlgorithm.RC4, EncryptionKeySize.Use40BitKey);
            Save(document, fileName, "rc4-128", EncryptionAlgorithm.RC4, EncryptionKeySize.Use128BitKey);
            Save(document, fileName, "aes-128", EncryptionAlgorithm.AES, EncryptionKeySize.Use128BitKey);
        }

        private static void Save(PDFDocument document, string fileName, string suffix,
            EncryptionAlgorithm algorithm, EncryptionKeySize keySize)
        {
            PDFSecurityManager security = new PDFSecurityManager();
            security.UserPassword = Encoding.ASCII.GetBytes("user");
            security.OwnerPassword = Encoding.ASCII.GetBytes("owner");
            security.AllowPrint = true;
            security.FullQualityPrint = false;
            security.AllowModifyDocument = false;
            security.AllowExtractContent = false;
            security.AllowInteractiveEdit = false;
            security.EncryptionAlgorithm = algorithm;
            security.KeySize = keySize;
            document.SecurityManager = security;
            if (algorithm == EncryptionAlgorithm.AES && document.PDFVersion < PDFVersion.Version16)
                document.PDFVersion = PDFVersion.Version16; // AESV2 came with PDF 1.6

            string encrypted = Path.ChangeExtension(fileName, suffix + ".pdf");
            document.Save(encrypted);
            Console.WriteLine("Saved " + encrypted);
        }
    }
}
