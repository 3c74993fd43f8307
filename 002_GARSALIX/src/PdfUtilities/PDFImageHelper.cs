/*
 * Builds PDF image objects and soft masks from GDI+ bitmaps and stores the result in PDFCosObject
 * dictionaries and streams. ApplyOpacity either creates a uniform grey soft mask or rewrites an
 * existing one so that every visible pixel gets the same alpha. The CreateImageObject overloads
 * fill in default arguments and delegate to CreateRgbImageObject. That method writes the image
 * either as JPEG bytes or as the output of BmpDecoder.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace PdfUtilities
{

	/// <summary>
	/// Builds PDF image objects and soft masks from bitmaps.
	/// </summary>
	internal class PDFImageHelper
	{
        #region Class Methods
		/// <summary>
		/// Width and height come from the image dictionary, with 0 as the default. A missing /SMask
		/// is built from scratch. An existing mask is decoded, changed and written back.
		/// </summary>
		internal static void ApplyOpacity(PDFCosObject image, double opacity)
		{
			int width = image.Dictionary.GetValue("/Width", 0);
			int height = image.Dictionary.GetValue("/Height", 0);
            PDFCosObject mask = image.Dictionary.GetValue("/SMask", (PDFCosObject)null);
			if (mask == null)
			{
                // The mask has one 8-bit grey sample per pixel. Each sample is 255 * opacity
                // rounded to nearest; for example, opacity 0.5 gives 128. A width or height of 0
                // gives an empty mask.
                byte[] maskData = new byte[(int)width * height];
				for (int i = 0; i < maskData.Length; i++)
				{
					maskData[i] = (byte)(255.0D * opacity + 0.5D);
				}
                mask = new PDFCosObject();
                mask.Dictionary.SetNumber("/Width", width);
                mask.Dictionary.SetNumber("/Height", height);
                mask.Dictionary.SetNumber("/BitsPerComponent", 8);
                mask.Dictionary.SetName("/Filter", "/FlateDecode");
                mask.Dictionary.SetName("/Subtype", "/Image");
                mask.Dictionary.SetName("/ColorSpace", "/DeviceGray");
                mask.Stream = PDFUtilities.EncodeFlate(maskData);
                mask.Dictionary.SetNumber("/Length", mask.Stream.Length);
                image.Dictionary.SetCosObject("/SMask", mask);
				return;
			}
            string filter = mask.Dictionary.GetValue("/Filter", "");
			// The existing mask is decoded with whatever filter it declares, so any filter that
			// PDFUtilities.DecodeStream understands can be read here.
			byte[] data = PDFUtilities.DecodeStream(mask.Stream, filter);
			byte alpha = (byte)(255.0D * opacity + 0.5D);
			for (int i = 0; i < data.Length; i++)
			{
				// Zero samples stay zero, so fully transparent pixels stay transparent. Every
				// other sample is replaced by the same alpha, which discards any earlier partial
				// transparency.
				if (data[i] != 0)
				{
					data[i] = alpha;
				}
			}
            // The mask is always re-encoded with Flate, so /Filter and /Length are rewritten to
            // match the new stream.
            mask.Stream = PDFUtilities.EncodeFlate(data);
            mask.Dictionary.SetName("/Filter", "/FlateDecode");
            mask.Dictionary.SetNumber("/Length", mask.Stream.Length);
		}
		
		internal static PDFCosObject CreateImageObject(Bitmap bitmap)
		{
			return CreateImageObject(bitmap, 0);
		}
		
		internal static PDFCosObject CreateImageObject(Bitmap bitmap, int reserved)
		{
			return CreateImageObject(bitmap, reserved, PDFImageCompression.Default);
		}
		
		/// <summary>
		/// The image is always built as RGB, and the compression choice is passed through.
		/// </summary>
		internal static PDFCosObject CreateImageObject(Bitmap bitmap, int reserved, PDFImageCompression compression)
		{
			PDFCosObject image = null;
			image = CreateRgbImageObject(bitmap, compression);
			return image;
		}
		
		private static PDFCosObject CreateCmykImageObject(Bitmap bitmap, PDFImageCompression compression)
		{
			int width = bitmap.Width;
			int height = bitmap.Height;
            PDFCosObject image = new PDFCosObject();
            image.Dictionary.SetNumber("/Width", width);
            image.Dictionary.SetNumber("/Height", height);
            image.Dictionary.SetNumber("/BitsPerComponent", 8);
            image.Dictionary.SetName("/Subtype", "/Image");
            image.Dictionary.SetName("/ColorSpace", "/DeviceCMYK");
            // A /Decode range of 1 0 for each of the four components inverts every CMYK sample
            // when the image is read.
            image.Dictionary.SetRawValue("/Decode", "[1 0 1 0 1 0 1 0]");
			
			// jpg filter!
            image.Dictionary.SetName("/Filter", "/DCTDecode");
            MemoryStream stream = new MemoryStream();
			bitmap.Save(stream, ImageFormat.Jpeg);
            image.Stream = stream.ToArray();
			stream.Close();
            image.Dictionary.SetNumber("/Length", image.Stream.Length);
			return image;
		}
		
		private static PDFCosObject CreateRgbImageObject(Bitmap bitmap, PDFImageCompression compression)
		{
			int width = bitmap.Width;
			int height = bitmap.Height;
            PDFCosObject image = new PDFCosObject();
            image.Dictionary.SetNumber("/Width", width);
            image.Dictionary.SetNumber("/Height", height);
            image.Dictionary.SetNumber("/BitsPerComponent", 8);
            image.Dictionary.SetName("/Subtype", "/Image");
            image.Dictionary.SetName("/ColorSpace", "/DeviceRGB");
            // JPEG compression stores the GDI+ JPEG encoding unchanged under /DCTDecode.
            if (compression == PDFImageCompression.JPEG)
			{
                image.Dictionary.SetName("/Filter", "/DCTDecode");
                MemoryStream stream = new MemoryStream();
				bitmap.Save(stream, ImageFormat.Jpeg);
                image.Stream = stream.ToArray();
				stream.Close();
			}
			else
			{
                image.Dictionary.SetName("/Filter", "/FlateDecode");
                MemoryStream stream = new MemoryStream();
				// Any other compression saves the bitmap as BMP, and the stream is whatever
				// BmpDecoder.DecodeToRgb returns for those bytes.
				bitmap.Save(stream, ImageFormat.Bmp);
				byte[] bmpData = stream.ToArray();
				stream.Close();
                image.Stream = BmpDecoder.DecodeToRgb(bmpData);
			}
            // /Length is set only after a branch has assigned the stream, because it is read from
            // the stream's byte count.
            image.Dictionary.SetNumber("/Length", image.Stream.Length);
			return image;
		}
        #endregion
	}
}
