/*
 * Packs a string of ASCII digits two at a time into one codeword each, worth the pair's value plus
 * 130; input of odd length first gets a leading '0'.
 */
using System;
using GARSALIX.Components.PDF4NET.Graphics.Barcodes;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    internal class DataMatrixNumericEncoder : DataMatrixEncoder
    {
        internal DataMatrixNumericEncoder() : base()
        {
        }

        public byte[] Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            // For example, "123" becomes "0123", which encodes as 1+130 = 131 and 23+130 = 153.
            // Null input returns null.
            byte[] ascii = data;
            // if odd number, need to add a char in front
            if (ascii.Length % 2 == 1)
            {
                ascii = new byte[data.Length + 1];
                ascii[0] = (byte) '0';
                Array.Copy(data, 0, ascii, 1, data.Length);
            }

            byte[] encodedData = new byte[ascii.Length / 2];

            for (int i = 0; i < encodedData.Length; ++i)
            {
                // Any byte outside '0'..'9' (48..57) throws. The reported position counts in the
                // padded array, so for input of odd length it is one past the index in the
                // caller's data.
                if( ascii[2*i] < 48 || ascii[2*i] > 57 )
                    {
                    throw new BarcodeEncodingException( "Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2*i));
                }
                if ( ascii[2*i + 1] < 48 || ascii[2*i + 1] > 57 )
                {
                    throw new BarcodeEncodingException( "Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2*i + 1));
                }
                encodedData[i] = (byte)((ascii[2*i] - 48)*10 + (ascii[2*i + 1] - 48) + 130);
            }
            return encodedData;
        }
    }
}
