/*
 * Reads bit fields from a byte stream most-significant bit first, and writes integers as
 * big-endian bytes. ReadBits keeps no state of its own. The caller owns the current byte and the
 * count of its unread low bits, and passes both by reference on each call, so each call continues
 * where the previous one stopped.
 */
using System.IO;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics.Fonts;

namespace GARSALIX.Components.PDF4NET
{
    internal class BitStreamHelper
    {
        /// <summary>
        /// Returns the next bitCount bits as an unsigned value. bitsLeft counts the unread
        /// low-order bits of currentByte. The result is false only when the single-byte path
        /// empties the byte and the stream has no further byte.
        /// </summary>
        public static bool ReadBits(int bitCount, BinaryReader reader, ref byte currentByte, ref int bitsLeft, out int value)
        {
            bool success = true;
            value = 0;
            int shift = 0;
            int maskIndex = 0;
            if (bitCount <= bitsLeft)
            {
                shift = bitsLeft - bitCount;
                maskIndex = bitCount;
                // Example: bitsLeft 6, bitCount 2 and currentByte 0b00110100 give shift 4, so
                // value is 0b0011 & 3 = 3 and 4 bits remain.
                value = currentByte >> shift & BitMasks[maskIndex];
                bitsLeft = bitsLeft - bitCount;
                if (bitsLeft == 0)
                {
                    // Refills at once, so bitsLeft is not left at zero between calls.
                    int next = reader.BaseStream.ReadByte();
                    if (next >= 0)
                    {
                        currentByte = (byte) next;
                        bitsLeft = 8;
                    }
                    else
                    {
                        success = false;
                    }
                }
            }
            else
            {
                // The field spans bytes. The first chunk is all remaining bits of the current
                // byte, shifted left above the bits still to come.
                maskIndex = bitsLeft;
                shift = 0;
                int chunkBits = bitsLeft;
                int leftShift = bitCount - chunkBits;
                while (-1 == -1)
                {
                    int part = currentByte >> shift & BitMasks[maskIndex];
                    
                    part <<= leftShift;
                    value = value + part;
                    bitCount = bitCount - chunkBits;
                    if (bitCount == 0)
                    {
                        if (bitsLeft != 8)
                        {
                            break;
                        }
                        // A final chunk that used a whole byte leaves nothing in it, so the next
                        // byte is loaded and bitsLeft is already 8. BinaryReader.ReadByte throws
                        // at end of stream; it does not report failure through the return value.
                        currentByte = reader.ReadByte();
                        break;
                    }
                    currentByte = reader.ReadByte();
                    bitsLeft = 8;
                    if (bitCount >= 8)
                    {
                        chunkBits = 8;
                        maskIndex = 8;
                        leftShift = bitCount - chunkBits;
                    }
                    else
                    {
                        // Example: bitsLeft 3 holding 101 and bitCount 5. The first chunk gives 5
                        // << 2 = 20. The next byte 0b11000000 yields its top 2 bits, 3, so value
                        // is 23 and bitsLeft ends at 6.
                        chunkBits = bitCount;
                        maskIndex = chunkBits;
                        shift = 8 - chunkBits;
                        leftShift = 0;
                        bitsLeft = bitsLeft - chunkBits;
                    }
                }
            }
            return success;
        }

        internal static void WriteBigEndian(Stream stream, int value)
        {
            // Most significant byte first: 0x01020304 is written as 01 02 03 04.
            stream.WriteByte((byte) (value >> 24 & 255));
            stream.WriteByte((byte) (value >> 16 & 255));
            stream.WriteByte((byte) (value >> 8 & 255));
            stream.WriteByte((byte) (value & 255));
        }

        internal static void WriteBigEndian(Stream stream, short value)
        {
            stream.WriteByte((byte) (value >> 8 & 255));
            stream.WriteByte((byte) (value & 255));
        }

        /// <summary>
        /// Entry n has the low n bits set; valid indexes run from 0 to 8.
        /// </summary>
        private static byte[] BitMasks=new byte[]{0,1,3,7,15,31,63,127,255};
        public BitStreamHelper()
        {}
    }
}
