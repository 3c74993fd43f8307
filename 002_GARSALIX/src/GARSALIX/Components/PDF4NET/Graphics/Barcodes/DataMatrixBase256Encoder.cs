/*
 * Wraps raw bytes in a base-256 block: a 231 marker, a length header of one or two bytes, a copy
 * of the data, and then every byte after the marker scrambled by its position through
 * Randomize255.
 */
using System;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    internal class DataMatrixBase256Encoder : DataMatrixEncoder
    {
        internal DataMatrixBase256Encoder() : base()
        {
        }

        /// <summary>
        /// Adds a position-based value k2 = 149*(j+1) % 255 + 1 to k1 and wraps past 255 by
        /// subtracting 256. For example, k1 5 and j 1 give k2 = 298 % 255 + 1 = 44, so the result
        /// is 49.
        /// </summary>
        private byte Randomize255(int k1, int j)
        {
            int k2 = 149 * (j + 1) % 255 + 1;
            int sum = k1 + k2;
            if (sum <= 255)
            {
                return (byte)sum;
            }
            else
            {
                return (byte)(sum - 256);
            }
        }

        public byte[] Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            // header
            int n = 1;
            // Lengths up to 249 fit in one header byte. Longer data needs two: for 300 bytes the
            // header is 300/250 + 249 = 250, then 300 % 250 = 50.
            if (data.Length > 249)
            {
                n++;
            }
            byte[] encodedData = new byte[1 + n + data.Length];

            encodedData[0] = 231;
            if (data.Length <= 249)
            {
                encodedData[1] = (byte)(data.Length);
            }
            else
            {
                encodedData[1] = (byte)(data.Length / 250 + 249);
                encodedData[2] = (byte)(data.Length % 250);
            }
            Array.Copy(data, 0, encodedData, 1 + n, data.Length);

            // randomize the encoded data by position
            for (int i = 1; i < encodedData.Length; ++i)
            {
                // The loop starts at 1, so the 231 marker is left as is, while the header bytes
                // are scrambled along with the data.
                encodedData[i] = (byte)Randomize255(encodedData[i], i);
            }
            return encodedData;
        }
    }
}
