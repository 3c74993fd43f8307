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
            return PdfUtilities.PDFPageUtils.ToPDFRectangle(rectangle, page);
        }

        /// <summary>
        /// The reverse of Align: a rectangle in default user space turned into display coordinates.
        /// </summary>
        internal static DisplayRectangle Unalign(PDFRectangle rectangle, PDFPage page)
        {
            return PdfUtilities.PDFPageUtils.ToDisplayRectangle(rectangle, page);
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
