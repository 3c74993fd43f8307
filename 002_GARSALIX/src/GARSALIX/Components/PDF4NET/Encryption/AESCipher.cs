using System;

namespace GARSALIX.Components.PDF4NET.Encryption
{
    /// <summary>
    /// AES in CBC mode with PKCS#7 padding over CbcBlockCipher, buffering a partial block
    /// between calls. When decrypting, the last full block is held back until DoFinal so its
    /// padding can be removed.
    /// </summary>
    internal class AESCipher
    {
        private CbcBlockCipher cipher = new CbcBlockCipher();
        private Pkcs7Padding padding = new Pkcs7Padding();
        private byte[] buffer = new byte[16];
        private int bufferLength;
        private bool forEncryption;

        internal void Init(bool forEncryption, byte[] iv, byte[] key)
        {
            this.forEncryption = forEncryption;
            this.bufferLength = 0;
            cipher.Init(forEncryption, iv, key);
        }

        internal int GetUpdateOutputSize(int length)
        {
            int total = bufferLength + length;
            int leftOver = total % 16;
            if (leftOver == 0 && !forEncryption)
                return Math.Max(0, total - 16);
            return total - leftOver;
        }

        internal int GetOutputSize(int length)
        {
            int total = bufferLength + length;
            return forEncryption ? total - total % 16 + 16 : total;
        }

        internal int ProcessBytes(byte[] input, int inOffset, int length, byte[] output, int outOffset)
        {
            int written = 0;
            for (int i = 0; i < length; i++)
            {
                if (bufferLength == 16)
                {
                    written += cipher.ProcessBlock(buffer, 0, output, outOffset + written);
                    bufferLength = 0;
                }
                buffer[bufferLength++] = input[inOffset + i];
            }
            if (bufferLength == 16 && forEncryption)
            {
                written += cipher.ProcessBlock(buffer, 0, output, outOffset + written);
                bufferLength = 0;
            }
            return written;
        }

        internal int DoFinal(byte[] output, int outOffset)
        {
            int written;
            if (forEncryption)
            {
                padding.AddPadding(buffer, bufferLength);
                written = cipher.ProcessBlock(buffer, 0, output, outOffset);
            }
            else
            {
                if (bufferLength != 16)
                    throw new ArgumentException("last block incomplete in decryption");
                byte[] block = new byte[16];
                cipher.ProcessBlock(buffer, 0, block, 0);
                written = 16 - padding.PadCount(block);
                Array.Copy(block, 0, output, outOffset, written);
            }
            bufferLength = 0;
            cipher.Reset();
            return written;
        }
    }
}
