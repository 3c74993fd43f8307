/*
 * Checks that images drawn on a page canvas end up as image XObjects in the saved file, covering
 * where they render, what their stream dictionaries say, their decoded bytes, how indexed and ARGB
 * bitmaps are converted, and that repeated draws share one stream. Pixels builds small test
 * bitmaps. XObjects and SavedPixels save the document, reopen it through PdfFile with the
 * DrawingTests and PDFDocumentTests helpers, and reach the image entries of a page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;
using Xunit;

namespace GARSALIX.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// Fills pixels in row-major order: colour i goes to column i % width and row i / width, so
        /// with width 2 the colours 0..3 land at (0,0), (1,0), (0,1) and (1,1). Pixels with no
        /// matching colour keep the bitmap's initial value.
        /// </summary>
        private static Bitmap Pixels(int width, int height, PixelFormat format, params Color[] colors)
        {
            Bitmap bitmap = new Bitmap(width, height, format);
            for (int i = 0; i < colors.Length; i++)
                bitmap.SetPixel(i % width, i / width, colors[i]);
            return bitmap;
        }

        /// <summary>The image XObjects of a saved page by resource name.</summary>
        private static Dictionary<string, object> XObjects(PdfFile pdf, int page)
        {
            // The result is keyed by resource name, such as /I1, and each value may be an indirect
            // reference that callers resolve.
            return pdf.Dict(pdf.Dict(DrawingTests.Page(pdf, page)["/Resources"])["/XObject"]);
        }

        /// <summary>The decoded pixels of the only image on the first page of a document holding it.</summary>
        private static byte[] SavedPixels(PDFImage image)
        {
            PDFDocument document = new PDFDocument();
            DrawingTests.A4Page(document).Canvas.DrawImage(image, 0, 0, 10, 10, 0);
            PdfFile pdf = PDFDocumentTests.Reopen(document);
            // Single() fails unless the page holds exactly one XObject.
            PdfFile.Stream stream = (PdfFile.Stream)pdf.Resolve(XObjects(pdf, 0).Values.Single());
            // Inflate is always applied, so the helper relies on the image being saved with Flate
            // compression, as uncompressed images are in the test below.
            return PdfFile.Inflate(stream.Data);
        }

        [Fact]
        public void BmpImageShowsUprightInTheBoxItWasDrawnIn()
        {
            // Writing a real BMP file exercises the path constructor of PDFImage, and the finally
            // block removes the file even when an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                using (Bitmap bitmap = Pixels(2, 2, PixelFormat.Format24bppRgb, Color.Red, Color.Lime, Color.Blue, Color.Yellow))
                    bitmap.Save(file, ImageFormat.Bmp);
                PDFDocument document = new PDFDocument();
                // The box spans 100 to 300 on both axes in top-left page coordinates, so each of
                // the four source pixels covers a 100-point square.
                DrawingTests.A4Page(document).Canvas.DrawImage(new PDFImage(file), 100, 100, 200, 200, 0);

                Func<int, int, int[]> pixel = DrawingTests.Render(document);
                // The four samples are the centres of the quarters: red at top-left, lime at
                // top-right, blue at bottom-left and yellow at bottom-right, so the picture is
                // neither flipped nor mirrored even though BMP keeps its rows bottom-up.
                Assert.Equal(new[] { 255, 0, 0 }, pixel(150, 150));
                Assert.Equal(new[] { 0, 255, 0 }, pixel(250, 150));
                Assert.Equal(new[] { 0, 0, 255 }, pixel(150, 250));
                Assert.Equal(new[] { 255, 255, 0 }, pixel(250, 250));
                // Points just left of and just below the box stay white, so the image does not
                // spill past its box.
                Assert.Equal(new[] { 255, 255, 255 }, pixel(95, 150));
                Assert.Equal(new[] { 255, 255, 255 }, pixel(150, 305));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImageStreamHoldsTheRgbRowsTopFirstOrTheJpegFile()
        {
            // 3 pixels a row: the BMP rows are padded to 12 bytes, the image's rows are 9
            Bitmap bitmap = Pixels(3, 2, PixelFormat.Format24bppRgb,
                Color.FromArgb(1, 2, 3), Color.FromArgb(4, 5, 6), Color.FromArgb(7, 8, 9),
                Color.FromArgb(10, 11, 12), Color.FromArgb(13, 14, 15), Color.FromArgb(16, 17, 18));
            PDFDocument document = new PDFDocument();
            PDFPage page = DrawingTests.A4Page(document);
            // Two separate PDFImage instances of one bitmap become two XObjects, named /I1 and /I2
            // in draw order.
            page.Canvas.DrawImage(new PDFImage(bitmap), 0, 0, 30, 20, 0);
            page.Canvas.DrawImage(new PDFImage(bitmap) { Compression = PDFImageCompression.JPEG }, 0, 50, 30, 20, 0);
            PdfFile pdf = PDFDocumentTests.Reopen(document);

            PdfFile.Stream flate = (PdfFile.Stream)pdf.Resolve(XObjects(pdf, 0)["/I1"]);
            Assert.Equal("/Image", flate.Dictionary["/Subtype"].ToString());
            Assert.Equal(3.0, flate.Dictionary["/Width"]);
            Assert.Equal(2.0, flate.Dictionary["/Height"]);
            Assert.Equal(8.0, flate.Dictionary["/BitsPerComponent"]);
            Assert.Equal("/DeviceRGB", flate.Dictionary["/ColorSpace"].ToString());
            Assert.Equal("/FlateDecode", flate.Dictionary["/Filter"].ToString());
            // 3 pixels × 3 bytes × 2 rows gives 18 bytes, with the values 1..18 in order: top row
            // first, R before G before B, and no row padding.
            Assert.Equal(Enumerable.Range(1, 18).Select(i => (byte)i).ToArray(), PdfFile.Inflate(flate.Data));

            PdfFile.Stream jpeg = (PdfFile.Stream)pdf.Resolve(XObjects(pdf, 0)["/I2"]);
            Assert.Equal("/DCTDecode", jpeg.Dictionary["/Filter"].ToString());
            Assert.Equal(3.0, jpeg.Dictionary["/Width"]);
            // The stream starts with the JPEG start-of-image marker, so it holds the JPEG file
            // itself rather than raw pixels.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Data.Take(2).ToArray());
        }

        [Fact]
        public void IndexedAndArgbBitmapsKeepTheirColours()
        {
            // 1 bit a pixel with the black and white palette: 9 pixels span two bytes a row
            Bitmap mono = new Bitmap(9, 1, PixelFormat.Format1bppIndexed);
            // 0xA0 is 10100000, which sets pixels 0 and 2, and 0x80 sets pixel 8, the first bit of
            // the second byte; with the default palette index 1 is white.
            BitmapData bits = mono.LockBits(new Rectangle(0, 0, 9, 1), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            Marshal.Copy(new byte[] { 0xA0, 0x80 }, 0, bits.Scan0, 2);
            mono.UnlockBits(bits);
            // Each bit expands to three equal RGB bytes, 0 or 255, giving 27 bytes for the 9
            // pixels.
            byte[] expected = new[] { 1, 0, 1, 0, 0, 0, 0, 0, 1 }.SelectMany(white => Enumerable.Repeat((byte)(255 * white), 3)).ToArray();
            Assert.Equal(expected, SavedPixels(new PDFImage(mono)));

            // 8 bits a pixel through a palette
            Bitmap indexed = new Bitmap(2, 1, PixelFormat.Format8bppIndexed);
            // Palette returns a copy, so the edited palette must be assigned back before it takes
            // effect.
            ColorPalette palette = indexed.Palette;
            palette.Entries[0] = Color.FromArgb(200, 100, 50);
            palette.Entries[7] = Color.FromArgb(10, 20, 30);
            indexed.Palette = palette;
            bits = indexed.LockBits(new Rectangle(0, 0, 2, 1), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            Marshal.Copy(new byte[] { 7, 0 }, 0, bits.Scan0, 2);
            indexed.UnlockBits(bits);
            // Indices 7 and then 0 expand to the RGB triples of those palette entries.
            Assert.Equal(new byte[] { 10, 20, 30, 200, 100, 50 }, SavedPixels(new PDFImage(indexed)));

            // 32-bit ARGB (what System.Drawing makes by default): opaque pixels kept, transparent ones white
            Bitmap argb = Pixels(2, 1, PixelFormat.Format32bppArgb, Color.FromArgb(255, 40, 80, 120), Color.Transparent);
            // The opaque pixel keeps its RGB values, while Color.Transparent, which has alpha 0,
            // comes out as 255,255,255.
            Assert.Equal(new byte[] { 40, 80, 120, 255, 255, 255 }, SavedPixels(new PDFImage(argb)));
        }

        [Fact]
        public void AnImageDrawnAgainIsStoredOnce()
        {
            // One PDFImage instance is drawn three times, including a rotated draw and a draw on a
            // second page.
            PDFImage image = new PDFImage(Pixels(1, 1, PixelFormat.Format24bppRgb, Color.Red));
            PDFDocument document = new PDFDocument();
            PDFPage first = DrawingTests.A4Page(document), second = DrawingTests.A4Page(document);
            first.Canvas.DrawImage(image, 0, 0, 10, 10, 0);
            first.Canvas.DrawImage(image, 50, 50, 20, 20, 45);
            second.Canvas.DrawImage(image, 0, 0, 10, 10, 0);
            PdfFile pdf = PDFDocumentTests.Reopen(document);

            Dictionary<string, object> onFirst = XObjects(pdf, 0), onSecond = XObjects(pdf, 1);
            // The rotated second draw on the first page reuses /I1 instead of adding /I2.
            Assert.Equal(new[] { "/I1" }, onFirst.Keys.ToArray());
            // Equal object numbers show that both pages point at one shared image stream.
            Assert.Equal(((PdfFile.Ref)onFirst["/I1"]).Number, ((PdfFile.Ref)onSecond["/I1"]).Number);
            // the canvas's bookkeeping keys are not saved
            Dictionary<string, object> saved = pdf.Dict(onFirst["/I1"]);
            Assert.False(saved.ContainsKey("/ResName") || saved.ContainsKey("/Src"));
        }
    }
}
