using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.TemplatesInternal
{
    /// <summary>
    /// Page helpers that PDFPage calls: placing display rectangles and cleaning resources.
    /// </summary>
    internal class PageResourcesUtility
    {
        /// <summary>
        /// A rectangle in display coordinates (top-left origin, page rotation applied) turned into
        /// default user space.
        /// </summary>
        internal static PDFRectangle Align(DisplayRectangle rectangle, PDFPage page)
        {
            PDFRectangle media = page.MediaBox;
            PDFRectangle visible = page.CropBox ?? page.MediaBox;
            double pageWidth = System.Math.Abs(media.URX - media.LLX);
            double pageHeight = System.Math.Abs(media.URY - media.LLY);
            double width = rectangle.Width;
            double height = rectangle.Height;
            double llx, lly;
            switch (page.Dictionary.GetValue("/Rotate", 0))
            {
                case 90:
                    llx = visible.LLX + rectangle.Top;
                    lly = visible.LLY + rectangle.Left;
                    width = rectangle.Height;
                    height = rectangle.Width;
                    break;
                case 180:
                    llx = pageWidth - (rectangle.Left + rectangle.Width) - (media.URX - visible.URX);
                    lly = visible.LLY + rectangle.Top;
                    break;
                case 270:
                case -90:
                    llx = pageWidth - (rectangle.Top + rectangle.Height) - (media.URX - visible.URX);
                    lly = pageHeight - (rectangle.Left + rectangle.Width) - (media.URY - visible.URY);
                    width = rectangle.Height;
                    height = rectangle.Width;
                    break;
                default:
                    // Display y runs down from the top of the visible box.
                    llx = visible.LLX + rectangle.Left;
                    lly = pageHeight - rectangle.Top - rectangle.Height - (media.URY - visible.URY);
                    break;
            }
            return new PDFRectangle(llx + media.LLX, lly + media.LLY, llx + width + media.LLX, lly + height + media.LLY);
        }

        /// <summary>
        /// The reverse of Align: a rectangle in default user space turned into display coordinates.
        /// </summary>
        internal static DisplayRectangle Unalign(PDFRectangle rectangle, PDFPage page)
        {
            PDFRectangle media = page.MediaBox;
            PDFRectangle visible = page.CropBox ?? page.MediaBox;
            double pageWidth = System.Math.Abs(media.URX - media.LLX);
            double pageHeight = System.Math.Abs(media.URY - media.LLY);
            double llx = rectangle.LLX - media.LLX;
            double lly = rectangle.LLY - media.LLY;
            double width = rectangle.Width;
            double height = rectangle.Height;
            switch (page.Dictionary.GetValue("/Rotate", 0))
            {
                case 90:
                    return new DisplayRectangle(lly - visible.LLY, llx - visible.LLX, height, width);
                case 180:
                    return new DisplayRectangle(pageWidth - llx - width - (media.URX - visible.URX), lly - visible.LLY, width, height);
                case 270:
                case -90:
                    return new DisplayRectangle(pageHeight - lly - height - (media.URY - visible.URY),
                        pageWidth - llx - width - (media.URX - visible.URX), height, width);
                default:
                    return new DisplayRectangle(llx - visible.LLX, pageHeight - lly - height - (media.URY - visible.URY), width, height);
            }
        }

        /// <summary>
        /// Removes the library's private bookkeeping keys (/Src, /ResName, the TrueType font program
        /// /PDF4NET:TTP once embedded) from the resources the canvas registered (fonts, images,
        /// forms, graphics states).
        /// </summary>
        internal static void RemovePdf4NetResources(PDFDictionary resources)
        {
            foreach (PDFCosObject resource in IndirectResources(resources))
            {
                resource.Dictionary.Remove("/Src");
                resource.Dictionary.Remove("/ResName");
                resource.Dictionary.Remove("/PDF4NET:TTP");
            }
        }

        /// <summary>
        /// The indirect objects of every category (/Font, /XObject, ...) of a resources dictionary.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<PDFCosObject> IndirectResources(PDFDictionary resources)
        {
            foreach (string category in resources.Keys)
            {
                PDFDictionary entries = resources.GetValue(category, (PDFDictionary)null);
                if (entries == null)
                    continue;
                foreach (string key in entries.Keys)
                {
                    PDFCosObject resource = entries.GetValue(key, (PDFCosObject)null);
                    if (resource != null)
                        yield return resource;
                }
            }
        }
    }
}
