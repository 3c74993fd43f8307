using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.TemplatesInternal;

namespace GARSALIX.Components.PDF4NET
{
    public abstract partial class PDFGraphicsContainer
    {
        /// <summary>
        /// Returns the resource in the given resources dictionary that holds the same content as
        /// currentObject (so it is shared, not added twice), or currentObject when none does.
        /// </summary>
        internal virtual PDFCosObject GetInheritableResourceDictionary(PDFDictionary resources, PDFCosObject currentObject)
        {
            PDFCosObject match = findResource(resources, currentObject, true);
            return match ?? currentObject;
        }

        /// <summary>
        /// Returns the resource in the given resources dictionary registered under the same
        /// /Name as currentObject, or currentObject when none is.
        /// </summary>
        internal virtual PDFCosObject GetInheritableResource(PDFDictionary resources, PDFCosObject currentObject)
        {
            PDFCosObject match = findResource(resources, currentObject, false);
            return match ?? currentObject;
        }

        /// <summary>
        /// Maps a rectangle (llx, lly, urx, ury) into this container's coordinates; a container
        /// without its own orientation keeps it as it is.
        /// </summary>
        internal virtual double[] Transform(double llx, double lly, double urx, double ury)
        {
            return new double[] { llx, lly, urx, ury };
        }

        private static PDFCosObject findResource(PDFDictionary resources, PDFCosObject currentObject, bool byContent)
        {
            if (resources == null || currentObject == null)
                return null;
            string name = currentObject.Dictionary.GetValue("/Name", "");
            foreach (PDFCosObject resource in PageResourcesUtility.IndirectResources(resources))
            {
                if (byContent ? resource.IsLogicalMatch(currentObject)
                    : (name != "" && resource.Dictionary.GetValue("/Name", "") == name))
                    return resource;
            }
            return null;
        }
    }
}
