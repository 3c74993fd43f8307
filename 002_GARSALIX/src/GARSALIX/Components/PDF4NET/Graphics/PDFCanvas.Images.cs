using System.IO;
using ContentStream;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    public partial class PDFBasicCanvas
    {
        /// <summary>
        /// Draws the image stretched over the box with its top-left corner at (x, y), turned by
        /// angle around that corner.
        /// </summary>
        public void DrawImage(PDFImage image, double x, double y, double width, double height, double angle)
        {
            string imageName = RegisterImage(image);
            MemoryStream stream = Begin();
            ContentWriter.DrawImage(stream, imageName, x, y, width, height, angle, width, height, 1, 1);
            ContentWriter.RestoreState(stream);
        }

        /// <summary>
        /// Puts the image into the /XObject resources of the container, once (an image there
        /// already is found by PDFGraphicsContainer.CheckXObject, or as the same object), under
        /// its /ResName or /In. Returns the resource name the content stream paints it by.
        /// </summary>
        private string RegisterImage(PDFImage image)
        {
            PDFDictionary resources;
            PDFDictionary xObjects = ResourceCategory("/XObject", "image", out resources);
            return ResourceKey(xObjects, Container.CheckXObject(resources, image.ImageObject), "/I");
        }

        /// <summary>
        /// The category (/Font, /XObject) of the container's resources, made where missing.
        /// </summary>
        private PDFDictionary ResourceCategory(string category, string what, out PDFDictionary resources)
        {
            PDFGraphicsContainer container = Container;
            if (container == null)
                throw new System.InvalidOperationException("This canvas has no resources to register the " + what + " in.");
            PDFDictionary owner = container.GraphicsContainerObject.Dictionary;
            resources = owner.GetValue("/Resources", (PDFDictionary)null);
            if (resources == null)
                owner.SetDictionary("/Resources", resources = new PDFDictionary());
            PDFDictionary entries = resources.GetValue(category, (PDFDictionary)null);
            if (entries == null)
                resources.SetDictionary(category, entries = new PDFDictionary());
            return entries;
        }

        /// <summary>
        /// The key a registered resource stands under in its category: the one it has there
        /// already, else its /ResName, else the prefix and the first free number.
        /// </summary>
        private static string ResourceKey(PDFDictionary entries, PDFCosObject registered, string prefix)
        {
            foreach (string key in entries.Keys)
            {
                if (entries[key] == registered)
                    return key;
            }
            string name = registered.Dictionary.GetValue("/ResName", "");
            for (int i = entries.Count + 1; name == "" || entries[name] != null; i++)
                name = prefix + i;
            registered.Dictionary.SetName("/ResName", name);
            entries.SetCosObject(name, registered);
            return name;
        }
    }
}
