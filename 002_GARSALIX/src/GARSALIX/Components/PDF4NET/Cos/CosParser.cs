namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// The number list parser of PDFLexer (ParseFloatArray) under the name the fonts call it by.
    /// </summary>
    internal class CosParser : PDFLexer
    {
        internal static float[] ParseNumbers(byte[] data)
        {
            return ParseFloatArray(data);
        }
    }
}
