/*
 * Holds the fixed layout of one Data Matrix symbol size: the overall rows and columns, how many
 * data regions split them, and the codeword counts for data, error correction and interleaving.
 * Every value is set once by the constructor and never changes. The region and mapping-matrix
 * getters derive their sizes from the stored counts with integer division. A region count of zero
 * makes those getters throw DivideByZeroException.
 */
using System.Drawing.Imaging;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.Barcodes;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    internal class DataMatrixSymbolInfo
    {
        private int rowCount;
		private int columnCount;
		private int horizontalRegionCount;
		private int verticalRegionCount;
		private int dataCodewordCount;
		private int errorCorrectionCodewordCount;
		/// <summary>
		/// Interleaving values are stored exactly as given and are only returned by the getters
		/// below.
		/// </summary>
		private int interleavedBlockCount;
		private int interleavedDataBlockSize;

		/// <summary>
		/// Horizontal regions divide the columns and vertical regions divide the rows.
		/// </summary>
		public DataMatrixSymbolInfo(int symbolRows, int symbolColumns, int horizontalDataRegions, int verticalDataRegions, int dataCodewords, int errorCorrectionCodewords, int interleavedBlocks, int interleavedDataBlock)
        {
            rowCount = symbolRows;
            columnCount = symbolColumns;
            horizontalRegionCount = horizontalDataRegions;
            verticalRegionCount = verticalDataRegions;
            dataCodewordCount = dataCodewords;
            errorCorrectionCodewordCount = errorCorrectionCodewords;
            interleavedBlockCount = interleavedBlocks;
            interleavedDataBlockSize = interleavedDataBlock;
        }

		public int SymbolRows 
		{
			get
			{
				return rowCount;
			}
		}

		public int SymbolColumns
		{
			get
			{
				return columnCount;
			}
		}

		public int DataRegionRows
		{
			get
			{
				// Each region loses two rows to its border. For 32 rows in 2 regions: (32-4)/2 =
				// 14.
				return (rowCount - 2*verticalRegionCount)/verticalRegionCount;
			}
		}

		/// <summary>
		/// Horizontal regions divide the columns, so the column count is divided by
		/// horizontalRegionCount.
		/// </summary>
		public int DataRegionColumns
		{
			get
			{
				// For 26 columns in 1 region: (26-2)/1 = 24. A column count that does not split
				// evenly is truncated by the integer division.
				return (columnCount - 2*horizontalRegionCount)/horizontalRegionCount;
			}
		}

		public int HorizontalDataRegions
		{
			get
			{
				return horizontalRegionCount;
			}
		}

		public int VerticalDataRegions
		{
			get
			{
				return verticalRegionCount;
			}
		}

		public int MappingMatrixRows
		{
			get
			{
				// The data area with borders removed. For the example above: 14*2 = 28 rows.
				return DataRegionRows * verticalRegionCount;
			}
		}

		/// <summary>
		/// The region width times the region count gives the column span with every border removed.
		/// For the example above: 24*1 = 24 columns.
		/// </summary>
		public int MappingMatrixColumns
		{
			get
			{
				return DataRegionColumns * horizontalRegionCount;
			}
		}

		public int DataCodewords
		{
			get
			{
				return dataCodewordCount;
			}
		}

		public int ErrorCorrectionCodewords
		{
			get
			{
				return errorCorrectionCodewordCount;
			}
		}

		public int InterleavedBlocks
		{
			get
			{
				return interleavedBlockCount;
			}
		}

		public int InterleavedDataBlock
		{
			get
			{
				return interleavedDataBlockSize;
			}
		}
    }
}
