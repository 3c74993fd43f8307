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
            PDFGraphicsContainer container = Container;
            if (container == null)
                throw new System.InvalidOperationException("This canvas has no resources to register the image in.");
            PDFDictionary owner = container.GraphicsContainerObject.Dictionary;
            PDFDictionary resources = owner.GetValue("/Resources", (PDFDictionary)null);
            if (resources == null)
                owner.SetDictionary("/Resources", resources = new PDFDictionary());
            PDFDictionary xObjects = resources.GetValue("/XObject", (PDFDictionary)null);
            if (xObjects == null)
                resources.SetDictionary("/XObject", xObjects = new PDFDictionary());
            PDFCosObject registered = container.CheckXObject(resources, image.ImageObject);
            foreach (string key in xObjects.Keys)
            {
                if (xObjects[key] == registered)
                    return key;
            }
            string name = registered.Dictionary.GetValue("/ResName", "");
            for (int i = xObjects.Count + 1; name == "" || xObjects[name] != null; i++)
                name = "/I" + i;
            registered.Dictionary.SetName("/ResName", name);
            xObjects.SetCosObject(name, registered);
            return name;
        }
    }
}
