/*
 * Converts an uncompressed BMP image held in a byte array into a packed RGB buffer, three bytes
 * per pixel with rows ordered top to bottom, and returns that buffer after passing it through
 * EncodeFlate. The file and info headers are read in sequence with a BinaryReader, and so is the
 * colour table for indexed images. Pixel data is then read by indexing bmpData directly from the
 * header's data offset. Null is returned when the signature or the header dimensions are rejected.
 */
using System;
using System.IO;
namespace PdfUtilities
{
	internal class BmpDecoder
	{
		internal BmpDecoder()
		{
		}

		internal static byte[] DecodeToRgb(byte[] bmpData)
		{
			MemoryStream memoryStream = new MemoryStream(bmpData);
			BinaryReader binaryReader = new BinaryReader(memoryStream);
			int signature = (int)binaryReader.ReadInt16();
			if (signature != 19778)
			{
				return null;
			}
			byte[] palette = null;
			// Skips the two header fields between the signature and the pixel-data offset.
			binaryReader.ReadBytes(8);
			int dataOffset = binaryReader.ReadInt32();
			int headerSize = binaryReader.ReadInt32();
			int width = binaryReader.ReadInt32();
			int height = binaryReader.ReadInt32();
			bool topDown = false;
			// A negative height marks rows stored top-down; srcRow below uses this flag to keep
			// output top-first either way.
			if (height < 0)
			{
				height = -height;
				topDown = true;
			}
			// Skips the colour-plane count.
			binaryReader.ReadInt16();
			int bitsPerPixel = (int)binaryReader.ReadInt16();
			if (width < 0 || height < 0 || dataOffset < 0 || dataOffset > bmpData.Length)
			{
				return null;
			}
			// Row size in bytes, padded to a 4-byte boundary, e.g. width 10 at 24 bits gives
			// (240+31)/32*4 = 32.
			long rowBytes = ((long)width * Math.Max(bitsPerPixel, 1) + 31) / 32 * 4;
			// Rejects images whose rows cannot all fit between dataOffset and the end of the
			// array.
			if (height > 0 && rowBytes > (bmpData.Length - dataOffset) / height)
			{
				return null;
			}
			// Keeps 3 * width * height within int range so the pixel buffer size cannot overflow.
			if ((long)width * height > int.MaxValue / 3)
			{
				return null;
			}
			// Skips the rest of the info header; 16 covers its size, width, height, planes and
			// bit-count fields.
			binaryReader.ReadBytes(Math.Max(headerSize - 16, 0));
			switch (bitsPerPixel)
			{
				case 1:
				case 4:
				case 8:
				{
					int paletteSize = (int)Math.Pow(2, (double)bitsPerPixel);
					palette = new byte[3 * paletteSize];
					// Colour-table entries are stored blue, green, red, then an unused byte; they
					// are reordered into RGB triples here.
					for (int i = 0; i < paletteSize; i++)
					{
						palette[3 * i + 2] = binaryReader.ReadByte();
						palette[3 * i + 1] = binaryReader.ReadByte();
						palette[3 * i] = binaryReader.ReadByte();
						binaryReader.ReadByte();
					}
					break;
				}
			}
			int stride;
			byte[] pixels = new byte[3 * width * height];
			if (bitsPerPixel != 24)
			{
				stride = 0;
				if (bitsPerPixel == 16)
				{
					stride = 2 * width;
					if (stride % 4 != 0)
					{
						stride = stride + (4 - stride % 4);
					}
					int pos = 0;
					// Output fills from the first buffer slot while row counts down, so in
					// bottom-up files the last stored row, the top of the image, comes first.
					for (int row = height - 1; row >= 0; row--)
					{
						for (int col = 0; col < width; col++)
						{
							int srcRow = (topDown ? height - row - 1 : row);
							int value = bmpData[dataOffset + srcRow * stride + 2 * col] + bmpData[dataOffset + srcRow * stride + 2 * col + 1] * 256;
							// Five-bit channels scale to 0..255, e.g. a field of 16 gives
							// 16/31*255 ≈ 131.6, truncated to 131.
							pixels[pos] = (byte)(((float)((value & 31744) >> 10) / 31f) * 255f);
							pixels[pos + 1] = (byte)(((float)((value & 992) >> 5) / 31f) * 255f);
							pixels[pos + 2] = (byte)(((float)(value & 31) / 31f) * 255f);
							pos = pos + 3;
						}
					}
				}
				else if (bitsPerPixel == 8)
				{
					stride = width;
					if (stride % 4 != 0)
					{
						stride = stride + (4 - stride % 4);
					}
					int pos = 0;
					for (int row = height - 1; row >= 0; row--)
					{
						for (int col = 0; col < width; col++)
						{
							int srcRow = (topDown ? height - row - 1 : row);
							int index = bmpData[dataOffset + srcRow * stride + col];
							pixels[pos] = palette[3 * index];
							pixels[pos + 1] = palette[3 * index + 1];
							pixels[pos + 2] = palette[3 * index + 2];
							pos = pos + 3;
						}
					}
				}
				else if (bitsPerPixel == 4)
				{
					stride = width / 2 + width % 2;
					if (stride % 4 != 0)
					{
						stride = stride + (4 - stride % 4);
					}
					int pos = 0;
					for (int row = height - 1; row >= 0; row--)
					{
						for (int col = 0; col < width; col++)
						{
							int srcRow = (topDown ? height - row - 1 : row);
							int index = bmpData[dataOffset + srcRow * stride + col / 2];
							if (col % 2 == 0)
							{
								// The high nibble holds the even (left) pixel of each byte.
								index = index >> 4 & 15;
								pixels[pos] = palette[3 * index];
								pixels[pos + 1] = palette[3 * index + 1];
								pixels[pos + 2] = palette[3 * index + 2];
							}
							else
							{
								index = index & 15;
								pixels[pos] = palette[3 * index];
								pixels[pos + 1] = palette[3 * index + 1];
								pixels[pos + 2] = palette[3 * index + 2];
							}
							pos = pos + 3;
						}
					}
				}
				else if (bitsPerPixel == 1)
				{
					int pos = 0;
					int fullBytes = width / 8;
					int extraByte;
					if (width % 8 == 0)
					{
						extraByte = 0;
					}
					else
					{
						extraByte = 1;
					}
					stride = fullBytes + extraByte;
					if (stride % 4 != 0)
					{
						stride = stride + (4 - stride % 4);
					}
					for (int row = height - 1; row >= 0; row--)
					{
						for (int col = 0; col < width; col = col + 8)
						{
							int srcRow = (topDown ? height - row - 1 : row);
							int bits = bmpData[dataOffset + srcRow * stride + col / 8];
							int bitCount = 8;
							// A final partial byte supplies only the leftover pixels, e.g. width
							// 10 at col 8 gives bitCount 2, so only bits 7 and 6 are read.
							if (col + 8 > width)
							{
								bitCount = width - col;
							}
							for (int bit = 7; bit >= 8 - bitCount; bit--)
							{
								int index = (bits >> bit) & 1;
								pixels[pos] = palette[3 * index];
								pixels[pos + 1] = palette[3 * index + 1];
								pixels[pos + 2] = palette[3 * index + 2];
								pos = pos + 3;
							}
						}
					}
				}
			}
			else
			{
				int pos = 0;
				stride = 3 * width;
				if (stride % 4 != 0)
				{
					stride = stride + (4 - stride % 4);
				}
				for (int row = height - 1; row >= 0; row--)
				{
					for (int col = 0; col < width; col++)
					{
						int srcRow = (topDown ? height - row - 1 : row);
						// Stored order is blue, green, red, so the bytes are swapped into RGB.
						pixels[pos] = bmpData[dataOffset + srcRow * stride + 3 * col + 2];
						pixels[pos + 1] = bmpData[dataOffset + srcRow * stride + 3 * col + 1];
						pixels[pos + 2] = bmpData[dataOffset + srcRow * stride + 3 * col];
						pos = pos + 3;
					}
				}
			}
			// The result is whatever EncodeFlate returns for the raw RGB buffer.
			pixels = GARSALIX.Components.PDF4NET.PDFUtilities.EncodeFlate(pixels);
			return pixels;
		}
	}
}
