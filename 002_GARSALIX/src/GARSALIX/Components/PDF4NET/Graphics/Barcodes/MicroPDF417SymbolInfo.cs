/*
 * Holds the parameters of one MicroPDF417 symbol size. These are the rows, the columns, the error
 * correction codeword count, the start indices of the left, center and right row address patterns,
 * a start cluster index and an ECC index. All values are bytes, set once by the constructor.
 * DataCodewords is the only derived value.
 */
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Barcodes;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    internal class MicroPDF417SymbolInfo
    {
        private byte rowCount;
        private byte columnCount;
        private byte errorCorrectionCodewordCount;
        /// <summary>
        /// The three RAP start indices, the start cluster and the ECC index are stored and returned
        /// unchanged.
        /// </summary>
        private byte leftRAPStart;
        private byte centerRAPStart;
        private byte rightRAPStart;
        private byte startCluster;
        private byte eccLevelIndex;

        /// <summary>
        /// The columns argument comes before the rows argument, unlike the property order.
        /// </summary>
        public MicroPDF417SymbolInfo(byte symbolColumns, byte symbolRows, byte errorCorrectionCodewords, byte leftRAPStartIndex, byte centerRAPStartIndex, byte rightRAPStartIndex, byte startClusterIndex, byte eccIndex)
        {
            rowCount = symbolRows;
            columnCount = symbolColumns;
            errorCorrectionCodewordCount = errorCorrectionCodewords;
            leftRAPStart = leftRAPStartIndex;
            centerRAPStart = centerRAPStartIndex;
            rightRAPStart = rightRAPStartIndex;
            startCluster = startClusterIndex;
            eccLevelIndex = eccIndex;
        }

		public byte SymbolRows 
		{
			get
			{
				return rowCount;
			}
		}

		public byte SymbolColumns
		{
			get
			{
				return columnCount;
			}
		}

		/// <summary>
		/// The product is computed as an int and then cast to byte, so any result above 255 keeps
		/// only its low eight bits.
		/// </summary>
		public byte DataCodewords
		{
			get
			{
				// Total codewords minus error correction codewords. With 10 rows, 5 columns and 8
				// error correction codewords: 50-8 = 42.
				return (byte)(rowCount*columnCount - errorCorrectionCodewordCount);
			}
		}

		public byte ErrorCorrectionCodewords
		{
			get
			{
				return errorCorrectionCodewordCount;
			}
		}

		public byte LeftRAPStartIndex
		{
			get
			{
				return leftRAPStart;
			}
		}

		public byte CenterRAPStartIndex
		{
			get
			{
				return centerRAPStart;
			}
		}

		public byte RightRAPStartIndex
		{
			get
			{
				return rightRAPStart;
			}
		}

		public byte StartClusterIndex
		{
			get
			{
				return startCluster;
			}
		}

		public byte EccIndex
		{
			get
			{
				return eccLevelIndex;
			}
		}
    }
}
