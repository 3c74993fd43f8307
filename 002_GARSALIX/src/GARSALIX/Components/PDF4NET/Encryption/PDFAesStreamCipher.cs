/*
 * Encrypts or decrypts a whole byte array in one pass with an AESCipher that is set up once in the
 * constructor. EncryptStream sends all the input through Process, then through Finish, and
 * collects the output in one buffer. Process sizes its output from what the cipher can return for
 * this input. Finish writes the final block and trims the result to the bytes actually produced.
 * The IV is written first only when the instance was built for encryption.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Encryption
{
    internal class PDFAesStreamCipher
    {
        private AESCipher cipher;
        byte[] buf = new byte[16];
        /// <summary>
        /// Set only for encryption; when it is null, EncryptStream returns just the cipher output
        /// with no IV in front.
        /// </summary>
        private byte[] iv;
        
        /// <summary>
        /// When encrypting, the IV is kept to be written ahead of the encrypted data, where the
        /// reader takes it from.
        /// </summary>
        public PDFAesStreamCipher(bool forEncryption, byte[] key, byte[] iv)
        {
            this.cipher = new AESCipher();
            // Init takes the IV before the key, the reverse of this constructor's parameter order.
            this.cipher.Init(forEncryption, iv, key);
            if (forEncryption)
            {
                this.iv = iv;
            }
        }

        // CRYPTO

        private byte[] Process(byte[] input, int inOff, int length)
        {
            // Sized by the cipher's own estimate for this input; when the estimate is zero, output
            // stays null and null is what ProcessBytes receives and what Process returns.
            int bufLength = cipher.GetUpdateOutputSize(length);
            byte[] output = null;
            if (bufLength > 0)
            {
                output = new byte[bufLength];
            }
            else
            {
                bufLength = 0;
            }
            cipher.ProcessBytes(input, inOff, length, output, 0);
            return output;
        }

        private byte[] Finish()
        {
            int length = cipher.GetOutputSize(0);
            byte[] output = new byte[length];
            int n = 0;
            // When DoFinal writes fewer bytes than GetOutputSize(0) allowed for, the copy below
            // cuts the result to those n bytes.
            n = cipher.DoFinal(output, 0);
            if (n != output.Length)
            {
                byte[] tmp = new byte[n];
                System.Array.Copy(output, 0, tmp, 0, n);
                return tmp;
            }
            return output;
        }

      // ENCRYPTION METHODS
		
		/// <summary> Encrypts or decrypts the given data.</summary>
		public byte[] EncryptStream(byte[] input)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// The order of writes sets the layout: IV, then the Process output, then the
				// Finish output.
				if (iv != null)
				stream.Write(iv, 0, iv.Length);
				byte[] outp = Process(input, 0, input.Length);
				if (outp != null && outp.Length > 0)
				stream.Write(outp, 0, outp.Length);
            
				try
				{
					byte[] tmp = Finish();
					stream.Write(tmp, 0, tmp.Length);
				}
				catch { }
            
				return stream.ToArray();
			}
		}
    }
}
