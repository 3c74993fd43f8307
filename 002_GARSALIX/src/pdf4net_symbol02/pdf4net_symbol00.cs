namespace pdf4net_symbol02
{
    /// <summary>
    /// Base of the DataMatrix data encoders (ASCII, numeric and base 256), each of which encodes
    /// with its own pdf4net_symbol00(byte[]). Nothing among the files builds a barcode, so they
    /// are compiled but not reached.
    /// </summary>
    internal abstract class pdf4net_symbol00
    {
    }
}
