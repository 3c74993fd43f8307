namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// The setters under the names the font dictionaries are built with.
    /// </summary>
    public partial class PDFDictionary
    {
        internal void AddNumber(string key, double value) { SetNumber(key, value); }
        internal void AddArray(string key, string array) { SetRawValue(key, array); }

        // Get(key, default) and Set(key, name), as TrueTypeFont reads and writes its dictionaries
        internal string Get(string key, string defaultValue) { return GetValue(key, defaultValue); }
        internal int Get(string key, int defaultValue) { return GetValue(key, defaultValue); }
        internal double Get(string key, double defaultValue) { return GetValue(key, defaultValue); }
        internal PDFArray Get(string key, PDFArray defaultValue) { return GetValue(key, defaultValue); }
        internal PDFCosObject Get(string key, PDFCosObject defaultValue) { return GetValue(key, defaultValue); }
        internal PDFDictionary Get(string key, PDFDictionary defaultValue) { return GetValue(key, defaultValue); }
        internal void Set(string key, string name) { SetName(key, name); }
    }
}
