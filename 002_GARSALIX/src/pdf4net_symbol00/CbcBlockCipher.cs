namespace pdf4net_symbol00 {
    using System;

    internal class CbcBlockCipher
    {
        private byte[] initialVector;
        private byte[] chainBlock;
        private byte[] nextChainBlock;
        private int blockSize;
        private global::pdf4net_symbol04.pdf4net_symbol02 cipher;
        private bool encrypting;

        public CbcBlockCipher()
        {
            this.cipher = new global::pdf4net_symbol04.pdf4net_symbol02();
            this.blockSize = this.cipher.brh();
            this.initialVector = new byte[this.blockSize];
            this.chainBlock = new byte[this.blockSize];
            this.nextChainBlock = new byte[this.blockSize];
        }

        public global::pdf4net_symbol04.pdf4net_symbol02 GetUnderlyingCipher()
        {
            return this.cipher;
        }

        public void Init(bool forEncryption, byte[] iv, byte[] key)
        {
            this.encrypting = forEncryption;
            Array.Copy(iv, 0, this.initialVector, 0, iv.Length);
            this.Reset();
            this.cipher.pdf4net_symbol00(this.encrypting, key);
        }

        public bool IsPartialBlockOkay
        {
            get
            {
                return false;
            }
        }

        public int GetBlockSize()
        {
            return this.cipher.brh();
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
            this.cipher.bri();
        }

        private int EncryptBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            if ((inOffset + this.blockSize) > input.Length)
            {
                throw new ArgumentException("input buffer too short");
            }
            for (int i = 0; i < this.blockSize; i++)
            {
                this.chainBlock[i] = (byte)(this.chainBlock[i] ^ input[inOffset + i]);
            }
            int length = this.cipher.pdf4net_symbol00(this.chainBlock, 0, output, outOffset);
            Array.Copy(output, outOffset, this.chainBlock, 0, this.chainBlock.Length);
            return length;
        }

        private int DecryptBlock(byte[] input, int inOffset, byte[] output, int outOffset)
        {
            if ((inOffset + this.blockSize) > input.Length)
            {
                throw new ArgumentException("input buffer too short");
            }
            Array.Copy(input, inOffset, this.nextChainBlock, 0, this.blockSize);
            int length = this.cipher.pdf4net_symbol00(input, inOffset, output, outOffset);
            for (int i = 0; i < this.blockSize; i++)
            {
                output[outOffset + i] = (byte)(output[outOffset + i] ^ this.chainBlock[i]);
            }
            byte[] buffer = this.chainBlock;
            this.chainBlock = this.nextChainBlock;
            this.nextChainBlock = buffer;
            return length;
        }
    }
}
