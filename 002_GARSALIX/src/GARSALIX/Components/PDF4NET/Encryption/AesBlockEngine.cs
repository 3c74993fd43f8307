using System;
using System.Security.Cryptography;

namespace GARSALIX.Components.PDF4NET.Encryption
{
    /// <summary>
    /// AES block engine: one 16-byte block at a time with the key given to Init,
    /// on System.Security.Cryptography (ECB, no padding; CbcBlockCipher does the chaining).
    /// </summary>
    internal class AesBlockEngine
    {
        private ICryptoTransform transform;

        /// <summary>Block size in bytes.</summary>
        internal int GetBlockSize()
        {
            return 16;
        }

        internal void Init(bool forEncryption, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                transform = forEncryption ? aes.CreateEncryptor() : aes.CreateDecryptor();
            }
        }

        /// <summary>Resets the engine between messages; a block engine keeps no state.</summary>
        internal void Reset()
        {
        }

        internal int ProcessBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            return transform.TransformBlock(input, inOffset, 16, output, outOffset);
        }
    }
}
