using System.IO;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    internal class DataMatrixAsciiEncoder : DataMatrixEncoder
    {
        internal DataMatrixAsciiEncoder() : base()
        {
        }

        /// <summary>
        /// Bytes below 128 are written as value+1. Others become two bytes: 235, then value-128+1.
        /// For example, 65 gives 66, and 200 gives 235, 73. Null input returns null.
        /// </summary>
        public byte[] Encode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i] < 128)
                {
                    ms.WriteByte((byte)(data[i] + 1));
                }
                else
                {
                    ms.WriteByte((byte)(235));
                    ms.WriteByte((byte)(data[i] - 128 + 1));
                }
            }
            return ms.ToArray();
        }
    }
}
