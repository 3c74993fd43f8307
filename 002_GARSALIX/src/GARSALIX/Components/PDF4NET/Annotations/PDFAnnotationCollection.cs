namespace GARSALIX.Components.PDF4NET.Annotations
{
    /// <summary>
    /// The annotations of a page.
    /// </summary>
    public class PDFAnnotationCollection : PDFCollection<PDFAnnotation, PDFPage>
    {
        internal PDFAnnotationCollection(PDFPage page)
            : base(page)
        {
        }
    }
}
