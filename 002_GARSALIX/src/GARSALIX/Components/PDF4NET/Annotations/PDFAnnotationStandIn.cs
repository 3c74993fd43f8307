// Stand-in for PDFAnnotation while Annotations/PDFAnnotation.cs stays out of the build (it
// comes in with the annotations issue, which deletes this file). Pages hold an empty
// PDFAnnotationCollection until then; this declares the one member PDFPage calls on its items.
namespace GARSALIX.Components.PDF4NET.Annotations
{
    public class PDFAnnotation
    {
        internal void RemovePdf4NetResources()
        {
        }
    }
}
