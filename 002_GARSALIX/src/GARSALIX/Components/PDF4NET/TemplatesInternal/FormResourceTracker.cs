using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.TemplatesInternal
{
    /// <summary>
    /// The page's keeper of the resources of its forms (the appearances of its annotations):
    /// when the document is saved they are cleaned as the page's own resources are.
    /// </summary>
    internal class FormResourceTracker
    {
        /// <summary>
        /// Drops the library's bookkeeping keys (/Src, /ResName) from a form's resources.
        /// </summary>
        internal void UpdateResources(PDFDictionary resources)
        {
            PageResourcesUtility.RemovePdf4NetResources(resources);
        }
    }
}
