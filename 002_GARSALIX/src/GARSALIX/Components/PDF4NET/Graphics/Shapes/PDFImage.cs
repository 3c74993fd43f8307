using System.Drawing;
using System.Drawing.Imaging;
using GARSALIX.Components.PDF4NET.Cos;
using PdfUtilities;

namespace GARSALIX.Components.PDF4NET.Graphics.Shapes
{
    /// <summary>
    /// How the pixels of an image are compressed in the file.
    /// </summary>
    public enum PDFImageCompression
    {
        /// <summary>Lossless: the RGB pixels (taken from the bitmap's BMP encoding), zlib compressed (/FlateDecode).</summary>
        Default,
        /// <summary>Lossy: the bitmap's JPEG encoding (/DCTDecode).</summary>
        JPEG
    }

    /// <summary>
    /// An image XObject (/Type /XObject /Subtype /Image), drawn with PDFBasicCanvas.DrawImage
    /// (the same image drawn again is stored once) or shown as a portfolio folder's thumbnail.
    /// Its object is built from the bitmap when it is first needed, with the compression set then.
    /// </summary>
    public class PDFImage
    {
        private PDFCosObject imageObject;
        private Bitmap bitmap;
        private PDFImageCompression compression = PDFImageCompression.Default;

        /// <summary>
        /// An image from a bitmap. Transparency is not kept.
        /// </summary>
        public PDFImage(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// An image from a file that System.Drawing reads (BMP, PNG, JPEG, GIF...).
        /// </summary>
        public PDFImage(string fileName)
            : this(new Bitmap(fileName))
        {
        }

        public PDFImageCompression Compression
        {
            get { return compression; }
            set
            {
                compression = value;
                imageObject = null;
            }
        }

        internal PDFCosObject ImageObject
        {
            get
            {
                if (imageObject == null)
                    imageObject = PDFImageHelper.CreateImageObject(ToDecodable(bitmap), 0, compression);
                return imageObject;
            }
        }

        /// <summary>
        /// The bitmap as the BMP decoder reads it: bitmaps of more than 24 bits per pixel (such as
        /// 32-bit ARGB, which System.Drawing saves as a 32-bit BMP) are first drawn onto a 24-bit one.
        /// </summary>
        private static Bitmap ToDecodable(Bitmap bitmap)
        {
            if (Image.GetPixelFormatSize(bitmap.PixelFormat) <= 24)
                return bitmap;
            Bitmap rgb = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(rgb))
            {
                graphics.Clear(Color.White);
                graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            }
            return rgb;
        }
    }
}
