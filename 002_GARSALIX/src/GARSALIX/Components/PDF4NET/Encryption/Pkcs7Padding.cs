/*
 * Applies and checks PKCS#7-style padding, where every pad byte holds the pad length.
 */
namespace GARSALIX.Components.PDF4NET.Encryption {
    using System;

    internal class Pkcs7Padding
    {
        public int AddPadding(byte[] input, int offset)
        {
            // With a 16-byte array and offset 13, three bytes of value 3 are written and 3 is
            // returned. An offset equal to the length writes nothing and returns 0.
            byte padValue = (byte) (input.Length - offset);
            while (offset < input.Length)
            {
                input[offset] = padValue;
                offset++;
            }
            return padValue;
        }

        public int PadCount(byte[] input)
        {
            // A last byte of 0 passes and returns 0, since the loop runs no times.
            int count = input[input.Length - 1] & 0xff;
            if (count > input.Length)
            {
                throw new ArgumentException("pad block corrupted");
            }
            for (int i = 1; i <= count; i++)
            {
                if (input[input.Length - i] != count)
                {
                    throw new ArgumentException("pad block corrupted");
                }
            }
            return count;
        }
    }
}
