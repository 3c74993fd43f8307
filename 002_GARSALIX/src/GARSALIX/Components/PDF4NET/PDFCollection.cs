using System.Collections.ObjectModel;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Collection of document entities that knows its owner (a document, a page or a bookmark).
    /// </summary>
    public class PDFCollection<T, TParent> : Collection<T>
    {
        protected TParent parent;

        internal PDFCollection(TParent parent)
        {
            this.parent = parent;
        }

        internal TParent Parent
        {
            get { return parent; }
        }
    }
}
