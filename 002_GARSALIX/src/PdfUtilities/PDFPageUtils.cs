/*
 * Converts rectangles between PDF default user space and a rotated display space, and prepares
 * page resources. ToDisplayRectangle and ToPDFRectangle are inverse mappings. Both read the page's
 * /Rotate value, and both use the crop box, or the media box when there is no crop box.
 * RotateRectangle shifts a corner-array rectangle for an annotation rotation combined with a page
 * rotation. MergeResources combines two resource dictionaries through MergeResourceCategory.
 * EmbedFontFiles walks a resource tree and writes TrueType font programs into font descriptors,
 * recursing into form XObjects and using a marker key to stop re-entry.
 */
using System;
using System.Drawing;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;

namespace PdfUtilities
{
	/// <summary>
	/// Page geometry and resource helpers.
	/// </summary>
	internal class PDFPageUtils
	{
        #region Class Methods
        // rotates the annotation rectangle
        internal static double[] RotateRectangle(double[] rect, int rotateAngle, int pageRotate)
        {
            // rect must hold at least four values, x1, y1, x2, y2, and width and height are
            // derived from them. Only the angles 0, 90, 180 and 270 are handled for either
            // argument.
            double[] dispRect = new double[4];
            double x1 = rect[0];
            double y1 = rect[1];
            double x2 = rect[2];
            double y2 = rect[3];
            double width = x2 - x1;
            double height = y2 - y1;

            // A rotateAngle outside the four listed cases matches no case, so the method returns
            // the freshly allocated array of four zeros.
            switch (rotateAngle)
            {
                case 0:
                    switch (pageRotate)
                    {
                        case 0:
                            // A page rotation of 0, or an unlisted one, returns the caller's own
                            // array rather than a copy, so changing the result also changes rect.
                            dispRect = rect;
                            break;
                        case 90:
                            // Example: rect [10, 20, 110, 70] has width 100 and height 50. It
                            // becomes [10, 70, 60, 170]; the rectangle is anchored at (x1, y2),
                            // and width and height trade axes.
                            dispRect[0] = x1;
                            dispRect[1] = y2;
                            dispRect[2] = dispRect[0] + height;
                            dispRect[3] = dispRect[1] + width;
                            break;
                        case 180:
                            dispRect[0] = x1 - width;
                            dispRect[1] = y2;
                            dispRect[2] = x1;
                            dispRect[3] = dispRect[1] + height;
                            break;
                        case 270:
                            dispRect[0] = x1 - height;
                            dispRect[1] = y2 - width;
                            dispRect[2] = x1;
                            dispRect[3] = y2;
                            break;
                        default:
                            dispRect = rect;
                            break;
                    }
                    break;

                case 90:
                    switch (pageRotate)
                    {
                        case 0:
                            dispRect = rect;
                            break;
                        case 90:
                            dispRect[0] = x1 - height;
                            dispRect[1] = y1;
                            dispRect[2] = x1;
                            dispRect[3] = dispRect[1] + width;
                            break;
                        case 180:
                            dispRect[0] = x1 - width;
                            dispRect[1] = y1 - height;
                            dispRect[2] = x1;
                            dispRect[3] = y1;
                            break;
                        case 270:
                            dispRect[0] = x1;
                            dispRect[1] = y1 - width;
                            dispRect[2] = x1 + height;
                            dispRect[3] = y1;
                            break;
                        default:
                            dispRect = rect;
                            break;
                    }
                    break;

                case 180:
                    switch (pageRotate)
                    {
                        case 0:
                            dispRect = rect;
                            break;
                        case 90:
                            dispRect[0] = x2 - height;
                            dispRect[1] = y1 - width;
                            dispRect[2] = x2;
                            dispRect[3] = y1;
                            break;
                        case 180:
                            dispRect[0] = x2;
                            dispRect[1] = y1 - height;
                            dispRect[2] = x2 + width;
                            dispRect[3] = y1;
                            break;
                        case 270:
                            dispRect[0] = x2;
                            dispRect[1] = y1;
                            dispRect[2] = x2 + height;
                            dispRect[3] = y1 + width;
                            break;
                        default:
                            dispRect = rect;
                            break;
                    }
                    break;

                case 270:
                    switch (pageRotate)
                    {
                        case 0:
                            dispRect = rect;
                            break;
                        case 90:
                            dispRect[0] = x2;
                            dispRect[1] = y2 - width;
                            dispRect[2] = x2 + height;
                            dispRect[3] = y2;
                            break;
                        case 180:
                            dispRect[0] = x2;
                            dispRect[1] = y2;
                            dispRect[2] = x2 + width;
                            dispRect[3] = y2 + height;
                            break;
                        case 270:
                            dispRect[0] = x2 - height;
                            dispRect[1] = y2;
                            dispRect[2] = x2;
                            dispRect[3] = y2 + width;
                            break;
                        default:
                            dispRect = rect;
                            break;
                    }
                    break;
            }

            return dispRect;
        }

        // rotate from default user space to display system
        internal static DisplayRectangle ToDisplayRectangle(PDFRectangle rect, PDFPage page)
        {
            // Takes the minimum or maximum of each corner pair and the absolute size, so the order
            // of the rectangle's corners does not matter. Values are measured from the crop box,
            // or from the media box when there is no crop box.
            double llx0 = rect.LLX;
            double lly0 = rect.LLY;
            double urx0 = rect.URX;
            double ury0 = rect.URY;
            double r, x, width, height;
            r = x = width = height = 0;
            int pageRotation = page.Dictionary.GetValue("/Rotate", 0);

            // get the crop box, falling back to the media box
            PDFRectangle mediaBox = page.CropBox;
            if (mediaBox == null)
                mediaBox = page.MediaBox;
            double mLLX = mediaBox.LLX;
            double mLLY = mediaBox.LLY;
            double mURX = mediaBox.URX;
            double mURY = mediaBox.URY;
            // Both page sizes are taken from the box chosen above, so the flips below are relative
            // to the visible area.
            double pageHeight = mediaBox.Height;
            double pageWidth = mediaBox.Width;

            // With no rotation, r is the distance from the box's left edge and x is measured down
            // from the top. Example: box 0 0 612 792 and rect 100 200 300 250 give r = 100, x =
            // 792 - 250 = 542, width 200 and height 50.
            if (pageRotation == 0)
            {
                r = (llx0 < urx0 ? llx0 : urx0) - mLLX;
                x = (lly0 > ury0 ? lly0 : ury0) - mLLY;

                x = pageHeight - x;
                width = Math.Abs(urx0 - llx0);
                height = Math.Abs(lly0 - ury0);
            }

            // At 90 degrees both offsets are measured from the lower-left of the box, with r taken
            // along y and x along x, and no flip.
            if (pageRotation == 90)
            {
                // swap the width and height
                width = Math.Abs(lly0 - ury0);
                height = Math.Abs(urx0 - llx0);

                r = (lly0 < ury0 ? lly0 : ury0) - mLLY;
                x = (llx0 < urx0 ? llx0 : urx0) - mLLX;
            }

            // At 180 degrees r is mirrored against the page width, while x is the lowest y
            // measured from the box bottom.
            if (pageRotation == 180)
            {
                r = (llx0 > urx0 ? llx0 : urx0) - mLLX;
                r = pageWidth - r;

                x = (lly0 < ury0 ? lly0 : ury0) - mLLY;
                width = Math.Abs(urx0 - llx0);
                height = Math.Abs(lly0 - ury0);

            }
            // At 270 or -90 degrees both offsets are mirrored. r is counted down from the top of
            // the page height, and x is counted back from the right of the page width.
            if ((pageRotation == 270) || (pageRotation == -90))
            {
                // swap the width and height
                width = Math.Abs(lly0 - ury0);
                height = Math.Abs(urx0 - llx0);

                r = (lly0 > ury0 ? lly0 : ury0) - mLLY;
                r = pageHeight - r;

                x = (urx0 > llx0 ? urx0 : llx0) - mLLX;
                x = pageWidth - x;
            }

            // Any other /Rotate value, such as 360 or -180, matches no branch and yields a
            // rectangle with all four values zero.
            DisplayRectangle realAnnotextRect = new DisplayRectangle(r, x, width, height);
            return realAnnotextRect;
        }

        // rotate from display system to default user space
        internal static PDFRectangle ToPDFRectangle(DisplayRectangle rect, PDFPage page)
        {
            double llx0, llx, llx1, lly0, lly, lly1;
            llx0 = llx = llx1 = lly0 = lly = lly1 = 0;
            // The media box's lower-left corner is the origin for the working values. It is added
            // back at the end, so the arithmetic below runs relative to the media box.
            double llx_0 = page.MediaBox.LLX;
            double lly_0 = page.MediaBox.LLY;
            double urx_0 = page.MediaBox.URX;
            double ury_0 = page.MediaBox.URY;
            PDFRectangle mediaBox = page.CropBox;
            if (mediaBox == null)
                mediaBox = page.MediaBox;

            double mLLX = mediaBox.LLX;
            double mLLY = mediaBox.LLY;
            double mURX = mediaBox.URX;
            double mURY = mediaBox.URY;
            // These sizes come from the media box, not the crop box. The crop box enters only
            // through the offsets of its edges from the media box edges.
            double pageHeight = Math.Abs(ury_0 - lly_0);
            double pageWidth = Math.Abs(urx_0 - llx_0);

            int pageRotation = page.Dictionary.GetValue("/Rotate", 0);
            if (pageRotation == 0)
            {
                // Inverse of the rotation 0 case in ToDisplayRectangle. With crop box equal to
                // media box 0 0 612 792, Left 100, Top 542, width 200 and height 50 give lly = 792
                // - 542 - 50 = 200, so the result is 100 200 300 250.
                llx = mLLX - llx_0 + rect.Left;
                lly = pageHeight - rect.Top - rect.Height - (ury_0 - mURY);
                llx1 = llx + rect.Width;
                lly1 = lly + rect.Height;
            }
            if (pageRotation == 90)
            {
                // At 90 degrees Top supplies the x offset and Left the y offset. Height then
                // extends along x and Width along y.
                llx = mLLX - llx_0 + rect.Top;
                lly = mLLY - lly_0 + rect.Left;

                llx1 = llx + rect.Height;
                lly1 = lly + rect.Width;
            }
            if (pageRotation == 180)
            {
                // At 180 degrees x is mirrored from the right edge of the media box, shifted by
                // the gap between the media box and crop box right edges.
                llx = pageWidth - (rect.Left + rect.Width) - (urx_0 - mURX);
                lly = mLLY - lly_0 + rect.Top;

                llx1 = llx + rect.Width;
                lly1 = lly + rect.Height;
            }
            if ((pageRotation == 270) || (pageRotation == -90))
            {
                // At 270 or -90 degrees both axes are mirrored, and the display width and height
                // are swapped onto y and x.
                llx = pageWidth - (rect.Top + rect.Height) - (urx_0 - mURX);
                lly = pageHeight - (rect.Left + rect.Width) - (ury_0 - mURY);

                llx1 = llx + rect.Height;
                lly1 = lly + rect.Width;
            }

            // An unlisted rotation leaves every working value at zero, which produces a zero-size
            // rectangle at the media box's lower-left corner.
            PDFRectangle realAnnotextRect = new PDFRectangle(llx + llx_0, lly + lly_0, llx1 + llx_0, lly1 + lly_0);

            return realAnnotextRect;
        }

        internal static PDFDictionary MergeResources(PDFDictionary first, PDFDictionary second)
		{
            // Only the seven listed categories are carried over, and every other key in either
            // input is dropped. Either input may be null; a null input adds nothing.
            PDFDictionary merged = new PDFDictionary();
			MergeResourceCategory("/Font", merged, first);
			MergeResourceCategory("/XObject", merged, first);
			MergeResourceCategory("/ExtGState", merged, first);
			MergeResourceCategory("/Shading", merged, first);
			MergeResourceCategory("/Pattern", merged, first);
			MergeResourceCategory("/Properties", merged, first);
			MergeResourceCategory("/ColorSpace", merged, first);
			// The second dictionary is merged after the first, so an entry with the same name in
			// the same category replaces the one from first.
			MergeResourceCategory("/Font", merged, second);
			MergeResourceCategory("/XObject", merged, second);
			MergeResourceCategory("/ExtGState", merged, second);
			MergeResourceCategory("/Shading", merged, second);
			MergeResourceCategory("/Pattern", merged, second);
			MergeResourceCategory("/Properties", merged, second);
			MergeResourceCategory("/ColorSpace", merged, second);
            // /ProcSet is always set to the same fixed array of four names, whatever the inputs
            // contained.
            PDFArray procSet = new PDFArray();
            procSet.Add(new PDFName("/PDF"));
            procSet.Add(new PDFName("/Text"));
            procSet.Add(new PDFName("/ImageB"));
            procSet.Add(new PDFName("/ImageC"));
			merged["/ProcSet"] = procSet;
			return merged;
		}
		
		private static void MergeResourceCategory(string key, PDFDictionary target, PDFDictionary source)
		{
			// Nothing is created in target when the source is null or lacks the category key.
			if (source == null || source.GetValue(key) == null)
			{
				return;
			}
            // The category dictionary in target is created the first time any source supplies the
            // key. Later calls with the same key reuse it.
            PDFDictionary category = target.GetValue(key, (PDFDictionary)null);
			if (category == null)
			{
                category = new PDFDictionary();
				target.SetDictionary(key, category);
			}
            // If the category value cannot be read as a dictionary, no entries are copied, but the
            // empty category created above stays in target.
            source = source.GetValue(key, (PDFDictionary)null);
			if (source != null)
			{
				string[] names = source.Keys;
				foreach (string name in names)
				{
					category.SetValue(name, source.GetValue(name));
				}
			}
		}
		
		internal static void EmbedFontFiles(PDFDictionary resources)
		{
			// /SubsetInProgress marks a dictionary that is already being processed. A form XObject
			// that leads back to the same resources therefore returns here instead of recursing
			// without end.
			if (resources["/SubsetInProgress"] != null)
			{
				return;
			}
			resources["/SubsetInProgress"] = new PDFBoolean(true);
			PDFDictionary fonts = resources.GetValue("/Font", (PDFDictionary)null);
			if (fonts != null)
			{
				string[] fontNames = fonts.Keys;
				for (int i = 0; i < fontNames.Length; i++)
				{
					PDFDictionary fontDict = fonts.GetValue(fontNames[i], (PDFDictionary)null);
					if (fontDict != null)
					{
                        // Only fonts that carry a /PDF4NET:TTP data holder are processed. The
                        // holder's Data is read as the TrueType program whose file is embedded.
                        GARSALIX.Components.PDF4NET.Cos.PDFDataHolder fontHolder = ((object)fontDict["/PDF4NET:TTP"] as GARSALIX.Components.PDF4NET.Cos.PDFDataHolder);
						if (fontHolder != null)
						{
                            GARSALIX.Components.PDF4NET.TrueType.TrueTypeFontProgram trueTypeFont = fontHolder.Data as GARSALIX.Components.PDF4NET.TrueType.TrueTypeFontProgram;
                            string name = fontDict.GetValue("/Encoding", "");
                            // A ToUnicode CMap is built only for /Identity-H encoded fonts.
                            if (name == "/Identity-H") {
                                fontDict["/ToUnicode"] = trueTypeFont.BuildToUnicodeCMap();
                            }
                            
							byte[] data = trueTypeFont.BuildFontFile();
                            bool bIsFontSubset = trueTypeFont.IsFontSubset;
							byte[] cID = trueTypeFont.CIDSet;
                            string baseFont = fontDict.GetValue("/BaseFont", "");
							// For a font that is not subset, a subset-tagged name loses its first
							// eight characters, which are the slash, a six-character tag and the
							// plus sign. For example, /ABCDEF+Name becomes /Name.
							if (!bIsFontSubset && baseFont.IndexOf("+") != -1)
							{
								baseFont = "/" + baseFont.Substring(8);
                                fontDict.SetName("/BaseFont", baseFont);
							}
							PDFDictionary descriptor = fontDict.GetValue("/FontDescriptor", (PDFDictionary)null);
							// A composite font has no descriptor of its own. The first descendant
							// font gets the same /BaseFont and supplies the descriptor. fontDict
							// now refers to that descendant.
							if (descriptor == null)
							{
								PDFArray descendants = fontDict.GetValue("/DescendantFonts", (PDFArray)null);
								if (descendants != null)
								{
									fontDict = descendants.GetItemAsDictionary(0);
									if (fontDict != null)
									{
										fontDict.SetName("/BaseFont", baseFont);
										descriptor = fontDict.GetValue("/FontDescriptor", (PDFDictionary)null);
									}
								}
							}
							if (descriptor != null)
							{
                                descriptor.SetName("/FontName", baseFont);
								PDFCosObject fontFile = new PDFCosObject();
                                fontFile.Stream = PDFUtilities.EncodeFlate(data);
                                fontFile.Dictionary.SetName("/Filter", "/FlateDecode");
                                // /Length1 holds the size of the font file before Flate
                                // compression.
                                fontFile.Dictionary.SetNumber("/Length1", data.Length);
								descriptor.SetCosObject("/FontFile2", fontFile);
								// A CIDSet stream is written only when the descriptor already has
								// a /CIDSet entry, replacing it with the program's CIDSet bytes.
								if (descriptor["/CIDSet"] != null)
								{
									PDFCosObject cidSetObject = new PDFCosObject();
                                    cidSetObject.Stream = PDFUtilities.EncodeFlate(cID);
                                    cidSetObject.Dictionary.SetName("/Filter", "/FlateDecode");
                                    descriptor["/CIDSet"] = cidSetObject;
								}
							}
						}
					}
				}
			}
			// Fonts used inside form XObjects are handled by recursing into each form's own
			// /Resources, under the same guard key.
			PDFDictionary xobjects = resources.GetValue("/XObject", (PDFDictionary)null);
			if (xobjects != null)
			{
				string[] array = xobjects.Keys;
				for (int i = 0; i < array.Length; i++)
				{
					PDFDictionary xobject = xobjects.GetValue(array[i], (PDFDictionary)null);
					if (xobject != null)
					{
						string subtype = xobject.GetValue("/Subtype", "");
                        if (subtype == "/Form")
						{
							PDFDictionary formResources = xobject.GetValue("/Resources", (PDFDictionary)null);
							if (formResources != null)
							{
								EmbedFontFiles(formResources);
							}
						}
					}
				}
			}
			// The guard key is removed only after the fonts and any form resources have been
			// processed. Modified is then cleared on this resources dictionary only.
			resources.Remove("/SubsetInProgress");
			resources.Modified = false;
		}
        #endregion
	}
}
