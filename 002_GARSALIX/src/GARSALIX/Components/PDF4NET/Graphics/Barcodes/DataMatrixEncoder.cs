namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    /// <summary>
    /// Base of the DataMatrix data encoders (ASCII, numeric and base 256), each of which encodes
    /// with its own Encode(byte[]). Nothing among the files builds a barcode, so they
    /// are compiled but not reached.
    /// </summary>
    internal abstract class DataMatrixEncoder
    {
    }
}
