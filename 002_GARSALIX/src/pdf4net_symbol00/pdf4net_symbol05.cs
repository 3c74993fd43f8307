namespace pdf4net_symbol00
{
    /// <summary>
    /// The AES stream cipher (PDFAesStreamCipher) under the name PDFSecurityManager uses.
    /// </summary>
    internal class pdf4net_symbol05 : GARSALIX.Components.PDF4NET.Encryption.PDFAesStreamCipher
    {
        internal pdf4net_symbol05(bool forEncryption, byte[] key, byte[] iv)
            : base(forEncryption, key, iv)
        {
        }

        internal byte[] pdf4net_symbol00(byte[] data)
        {
            return EncryptStream(data);
        }
    }
}
