namespace GARSALIX.Components.PDF4NET.Security
{
    /// <summary>
    /// Cipher of the standard security handler.
    /// </summary>
    public enum EncryptionAlgorithm
    {
        RC4,
        AES
    }

    /// <summary>
    /// Length of the encryption key.
    /// </summary>
    public enum EncryptionKeySize
    {
        Use40BitKey,
        Use128BitKey
    }
}
