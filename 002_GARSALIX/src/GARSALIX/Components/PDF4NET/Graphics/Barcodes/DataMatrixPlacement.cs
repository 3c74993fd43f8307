/*
 * Builds the module layout for a rows×columns Data Matrix grid. Each cell holds 10*codeword + bit
 * number, so codeword 3, bit 5 is stored as 35, and 0 marks a free cell. PlaceCodewords sets the
 * shared fields rows, columns and matrix, then walks diagonal sweeps. For each codeword it calls
 * PlaceUtah or a corner pattern, and these write through PlaceModule, so those helpers only work
 * after PlaceCodewords has set the fields.
 */
using System.Drawing.Imaging;
using GARSALIX.Components.PDF4NET.Graphics;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    internal class DataMatrixPlacement
    {
        private int rows;
		private int columns;
		private int[] matrix;

        public DataMatrixPlacement()
		{
		}

		/// <summary>
		/// A negative row wraps to the bottom and shifts the column by 4 - (rows+4) % 8. A negative
		/// column wraps to the right and shifts the row by 4 - (columns+4) % 8, so shapes near the
		/// top or left edge continue on the far side.
		/// </summary>
		private void PlaceModule(int i, int j, int codeword, int module)
        {
            if (i < 0)
            {
                i += rows;
                j = j + 4 - (rows + 4) % 8;
            }
                
            if (j < 0)
            {
                j += columns;
                i = i + 4 - (columns + 4) % 8;
            }
                
			matrix[ i * columns + j ] = 10 * codeword + module;
		}

		/// <summary>
		/// Places the eight bits of one codeword in a block whose bottom-right cell is (i, j). Bits
		/// 1–2 go two rows up, bits 3–5 one row up and bit 8 at (i, j).
		/// </summary>
		private void PlaceUtah(int i, int j, int codeword)
		{
			PlaceModule(i-2, j-2, codeword, 1);
			PlaceModule(i-2, j-1, codeword, 2);
			PlaceModule(i-1, j-2, codeword, 3);
			PlaceModule(i-1, j-1, codeword, 4);
			PlaceModule(i-1, j, codeword, 5);
			PlaceModule(i, j-2, codeword, 6);
			PlaceModule(i, j-1, codeword, 7);
			PlaceModule(i, j, codeword, 8);
		}

		private void PlaceCorner1(int codeword)
		{
			PlaceModule(rows-1, 0, codeword, 1);
			PlaceModule(rows-1, 1, codeword, 2);
			PlaceModule(rows-1, 2, codeword, 3);
			PlaceModule(0, columns-2, codeword, 4);
			PlaceModule(0, columns-1, codeword, 5);
			PlaceModule(1, columns-1, codeword, 6);
			PlaceModule(2, columns-1, codeword, 7);
			PlaceModule(3, columns-1, codeword, 8);
		}

		private void PlaceCorner2(int codeword)
		{
			PlaceModule(rows-3, 0, codeword, 1);
			PlaceModule(rows-2, 0, codeword, 2);
			PlaceModule(rows-1, 0, codeword, 3);
			PlaceModule(0, columns-4, codeword, 4);
			PlaceModule(0, columns-3, codeword, 5);
			PlaceModule(0, columns-2, codeword, 6);
			PlaceModule(0, columns-1, codeword, 7);
			PlaceModule(1, columns-1, codeword, 8);
		}

		private void PlaceCorner3(int codeword)
		{
			PlaceModule(rows-3, 0, codeword, 1);
			PlaceModule(rows-2, 0, codeword, 2);
			PlaceModule(rows-1, 0, codeword, 3);
			PlaceModule(0, columns-2, codeword, 4);
			PlaceModule(0, columns-1, codeword, 5);
			PlaceModule(1, columns-1, codeword, 6);
			PlaceModule(2, columns-1, codeword, 7);
			PlaceModule(3, columns-1, codeword, 8);
		}

		private void PlaceCorner4(int codeword)
		{
			PlaceModule(rows-1, 0, codeword, 1);
			PlaceModule(rows-1, columns-1, codeword, 2);
			PlaceModule(0, columns-3, codeword, 3);
			PlaceModule(0, columns-2, codeword, 4);
			PlaceModule(0, columns-1, codeword, 5);
			PlaceModule(1, columns-3, codeword, 6);
			PlaceModule(1, columns-2, codeword, 7);
			PlaceModule(1, columns-1, codeword, 8);
		}

		public int[] PlaceCodewords(int u, int v)
        {
            rows = u;
            columns = v;
            matrix = new int[ u * v ];

            // initialize array
            for (int i = 0; i < u; ++i)
            {
                for (int j = 0; j < v; ++j)
                {
                    matrix[ i * v + j ] = 0;
                }
            }

		    // Codewords are numbered from 1, so no placed cell can stay 0. The sweep starts at row
		    // 4, column 0.
		    int codeword = 1;
			int r = 4; // row
			int c = 0; // column
            do
            {
                // The four corner patterns fire only at fixed sweep positions, chosen by whether
                // the column count is a multiple of 4 or 8 and where the sweep stands.
                if ( r == u && c == 0)
                {
                    PlaceCorner1(codeword++);
				}
                if ( r == u - 2 && c == 0 && v % 4 != 0)
                {
					PlaceCorner2(codeword++);
                }
                if ( r == u - 2 && c == 0 && v % 8 == 4)
                {
                    PlaceCorner3(codeword++);
                }
                if ( r == u + 4 && c == 2 && v % 8 == 0)
                {
                    PlaceCorner4(codeword++);
                }
                do
				{
                    // The zero check skips cells already filled by a corner pattern or a wrapped
                    // block. The r < u and c >= 0 tests keep the index inside the grid.
                    if (r < u && c >= 0 && matrix[ r * v + c ] == 0)
                    {
                        PlaceUtah(r, c, codeword++);
                    }
					r -= 2;
					c += 2;
				}while(r >= 0 && c < v);

				// After the upward-right sweep, the position moves one row down and three columns
				// right to start the downward-left sweep back.
				r++;
				c += 3;
				do
				{
                    if (r >= 0 && c < v && matrix[ r * v + c ] == 0)
                    {
                        PlaceUtah(r, c, codeword++);
                    }
					r += 2;
					c -= 2;
                } while (r < u && c >= 0);

                r += 3;
                c ++;
			}while( r < u || c < v );

            // If the bottom-right cell is still free, it and the cell at row u-2, column v-2 are
            // both set to 1.
            if (matrix[ u * v - 1 ] == 0)
			{
				matrix[ u * v - 1 ] = 1;
				matrix[ u * v - v - 2 ] = 1;
			}
			return matrix;
		}
    }
}
