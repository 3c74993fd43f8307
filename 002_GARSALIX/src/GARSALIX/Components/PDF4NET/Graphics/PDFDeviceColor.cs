using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics
{
    /// <summary>
    /// A colour in a device colour space, which a dictionary such as an annotation's /C holds as
    /// a plain array of components, each 0 to 1.
    /// </summary>
    public abstract class PDFDeviceColor : PDFColor
    {
        /// <summary>The components as the array holds them.</summary>
        internal abstract double[] GetRawArray();

        /// <summary>
        /// The colour an array of three components (RGB) gives; null for no array or another
        /// number of components.
        /// </summary>
        internal static PDFDeviceColor FromRawArray(PDFArray array)
        {
            if (array == null || array.Length != 3)
                return null;
            double[] c = array.ToDoubleArray();
            return new PDFRgbColor(ToByte(c[0]), ToByte(c[1]), ToByte(c[2]));
        }

        private static byte ToByte(double component)
        {
            return (byte)System.Math.Round(System.Math.Min(System.Math.Max(component, 0), 1) * 255);
        }
    }
}
