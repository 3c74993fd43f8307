namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// The getters and setters under the names the annotations and functions call them by.
    /// </summary>
    public partial class PDFDictionary
    {
        internal int Integer(string key, int defaultValue) { return GetValue(key, defaultValue); }
        internal string TextString(string key, string defaultValue) { return GetValue(key, defaultValue); }
        internal string Date(string key, string defaultValue) { return GetValue(key, defaultValue); }
    }
}
