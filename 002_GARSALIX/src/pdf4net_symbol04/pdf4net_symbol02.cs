using System;
using System.Security.Cryptography;

namespace pdf4net_symbol04
{
    /// <summary>
    /// AES block engine: one 16-byte block at a time with the key given to pdf4net_symbol00,
    /// on System.Security.Cryptography (ECB, no padding; CbcBlockCipher does the chaining).
    /// </summary>
    internal class pdf4net_symbol02
    {
        private ICryptoTransform transform;

        /// <summary>Block size in bytes.</summary>
        internal int brh()
        {
            return 16;
        }

        internal void pdf4net_symbol00(bool forEncryption, byte[] key)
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
        internal void bri()
        {
        }

        internal int pdf4net_symbol00(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            return transform.TransformBlock(input, inOffset, 16, output, outOffset);
        }
    }
}
