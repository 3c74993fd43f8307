using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Annotations
{
    /// <summary>
    /// The annotations of a page, kept in step with the page's /Annots array; an annotation
    /// added takes the page as its Page.
    /// </summary>
    public class PDFAnnotationCollection : PDFCollection<PDFAnnotation, PDFPage>
    {
        internal PDFAnnotationCollection(PDFPage page)
            : base(page)
        {
        }

        private PDFArray Annots
        {
            get
            {
                PDFArray annots = parent.Dictionary.GetValue("/Annots", (PDFArray)null);
                if (annots == null)
                    parent.Dictionary.SetArray("/Annots", annots = new PDFArray());
                return annots;
            }
        }

        protected override void InsertItem(int index, PDFAnnotation item)
        {
            base.InsertItem(index, item);
            Annots.Insert(index, item.AnnotationObject);
            item.Page = parent;
        }

        protected override void SetItem(int index, PDFAnnotation item)
        {
            this[index].Page = null;
            base.SetItem(index, item);
            Annots.RemoveAt(index);
            Annots.Insert(index, item.AnnotationObject);
            item.Page = parent;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Page = null;
            base.RemoveItem(index);
            Annots.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            foreach (PDFAnnotation annotation in this)
                annotation.Page = null;
            base.ClearItems();
            parent.Dictionary.Remove("/Annots");
        }
    }
}
