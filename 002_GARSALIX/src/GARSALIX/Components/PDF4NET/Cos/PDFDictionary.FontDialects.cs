namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// The setters under the names the font dictionaries are built with.
    /// </summary>
    public partial class PDFDictionary
    {
        internal void AddNumber(string key, double value) { SetNumber(key, value); }
        internal void AddArray(string key, string array) { SetRawValue(key, array); }
    }
}
