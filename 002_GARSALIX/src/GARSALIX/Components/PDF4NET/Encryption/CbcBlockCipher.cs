/*
 * Runs AES in cipher block chaining mode, one block per call. Init records the direction and
 * copies the IV, Reset loads that IV into the chain block, and then Init keys the engine, so Init
 * must come before ProcessBlock. Each call updates the chain state, so blocks must be fed in
 * order, and Reset restarts the chain from the stored IV.
 */
namespace GARSALIX.Components.PDF4NET.Encryption {
    using System;

    internal class CbcBlockCipher
    {
        private byte[] initialVector;
        private byte[] chainBlock;
        private byte[] nextChainBlock;
        private int blockSize;
        private AesBlockEngine cipher;
        private bool encrypting;

        public CbcBlockCipher()
        {
            this.cipher = new AesBlockEngine();
            this.blockSize = this.cipher.GetBlockSize();
            this.initialVector = new byte[this.blockSize];
            this.chainBlock = new byte[this.blockSize];
            this.nextChainBlock = new byte[this.blockSize];
        }

        public AesBlockEngine GetUnderlyingCipher()
        {
            return this.cipher;
        }

        /// <summary>
        /// The iv may be at most one block long, or Array.Copy throws.
        /// </summary>
        public void Init(bool forEncryption, byte[] iv, byte[] key)
        {
            this.encrypting = forEncryption;
            Array.Copy(iv, 0, this.initialVector, 0, iv.Length);
            this.Reset();
            this.cipher.Init(this.encrypting, key);
        }

        public bool IsPartialBlockOkay
        {
            get
            {
                // Input must always arrive in whole blocks.
                return false;
            }
        }

        public int GetBlockSize()
        {
            return this.cipher.GetBlockSize();
        }

        public int ProcessBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            if (this.encrypting)
            {
                return this.EncryptBlock(input, inOffset, output, outOffset);
            }
            return this.DecryptBlock(input, inOffset, output, outOffset);
        }

        public void Reset()
        {
            Array.Copy(this.initialVector, 0, this.chainBlock, 0, this.initialVector.Length);
            this.cipher.Reset();
        }

        private int EncryptBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            if ((inOffset + this.blockSize) > input.Length)
            {
                throw new ArgumentException("input buffer too short");
            }
            for (int i = 0; i < this.blockSize; i++)
            {
                // Plaintext is XORed into the chain block, which holds the IV or the previous
                // ciphertext block.
                this.chainBlock[i] = (byte)(this.chainBlock[i] ^ input[inOffset + i]);
            }
            int length = this.cipher.ProcessBlock(this.chainBlock, 0, output, outOffset);
            // The ciphertext just written becomes the chain value for the next block.
            Array.Copy(output, outOffset, this.chainBlock, 0, this.chainBlock.Length);
            return length;
        }

        private int DecryptBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            if ((inOffset + this.blockSize) > input.Length)
            {
                throw new ArgumentException("input buffer too short");
            }
            // The ciphertext is saved before decrypting, so it survives when input and output are
            // the same array and can serve as the next chain value.
            Array.Copy(input, inOffset, this.nextChainBlock, 0, this.blockSize);
            int length = this.cipher.ProcessBlock(input, inOffset, output, outOffset);
            for (int i = 0; i < this.blockSize; i++)
            {
                output[outOffset + i] = (byte)(output[outOffset + i] ^ this.chainBlock[i]);
            }
            // Swapping the two buffers makes the saved ciphertext the new chain block without
            // allocating.
            byte[] buffer = this.chainBlock;
            this.chainBlock = this.nextChainBlock;
            this.nextChainBlock = buffer;
            return length;
        }
    }
}
