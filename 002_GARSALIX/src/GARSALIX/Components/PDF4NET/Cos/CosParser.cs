namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// The number list parser of pdf4net_symbol09 under the name the fonts call it by.
    /// </summary>
    internal class CosParser : pdf4net_symbol09
    {
        internal static float[] ParseNumbers(byte[] data)
        {
            return pdf4net_symbol00(data);
        }
    }
}
