using System.Collections.Generic;
using System.IO;

namespace GARSALIX.Components.PDF4NET.Filters
{
    /// <summary>
    /// LZWDecode filter: 9 to 12 bit codes, most significant bit first, 256 clears the table,
    /// 257 ends the data, and the code width grows one code early (EarlyChange 1).
    /// </summary>
    internal class LzwDecoder
    {
        internal byte[] Decode(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            List<byte[]> table = new List<byte[]>();
            resetTable(table);
            int codeLength = 9;
            int bitBuffer = 0;
            int bitCount = 0;
            byte[] previous = null;

            for (int i = 0; i < data.Length; i++)
            {
                bitBuffer = (bitBuffer << 8) | data[i];
                bitCount += 8;
                while (bitCount >= codeLength)
                {
                    int code = (bitBuffer >> (bitCount - codeLength)) & ((1 << codeLength) - 1);
                    bitCount -= codeLength;
                    if (code == 256)
                    {
                        resetTable(table);
                        codeLength = 9;
                        previous = null;
                        continue;
                    }
                    if (code == 257)
                        return output.ToArray();

                    byte[] entry;
                    if (code < table.Count)
                        entry = table[code];
                    else if (previous != null)
                        entry = append(previous, previous[0]);
                    else
                        return output.ToArray();

                    output.Write(entry, 0, entry.Length);
                    if (previous != null)
                        table.Add(append(previous, entry[0]));
                    previous = entry;

                    if (table.Count + 1 >= (1 << codeLength) && codeLength < 12)
                        codeLength++;
                }
            }
            return output.ToArray();
        }

        private static void resetTable(List<byte[]> table)
        {
            table.Clear();
            for (int i = 0; i < 256; i++)
                table.Add(new byte[] { (byte)i });
            table.Add(null);
            table.Add(null);
        }

        private static byte[] append(byte[] entry, byte value)
        {
            byte[] result = new byte[entry.Length + 1];
            entry.CopyTo(result, 0);
            result[entry.Length] = value;
            return result;
        }
    }
}
