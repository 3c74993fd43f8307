using System.Collections.Generic;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// The files call the dictionary's getters and setters under several names; each name here
    /// hands on to the GetValue/Set* member that does the work.
    /// </summary>
    public partial class PDFDictionary
    {
        // dict[key, default]
        internal string this[string key, string defaultValue] { get { return GetValue(key, defaultValue); } }
        internal PDFCosObject this[string key, PDFCosObject defaultValue] { get { return GetValue(key, defaultValue); } }
        internal PDFDictionary this[string key, PDFDictionary defaultValue] { get { return GetValue(key, defaultValue); } }
        internal PDFArray this[string key, PDFArray defaultValue] { get { return GetValue(key, defaultValue); } }

        // Add*/Get*/GetValueAs*/SetValueAs*/SetItem
        internal void AddName(string key, string value) { SetName(key, value); }
        internal void AddInt(string key, int value) { SetNumber(key, value); }
        internal void AddItem(string key, PDFObject value) { SetValue(key, value); }
        internal void AddCosObject(string key, PDFCosObject value) { SetCosObject(key, value); }
        internal void AddElement(string key, PDFCosObject value) { SetCosObject(key, value); }
        internal void AddObject(string key, PDFCosObject value) { SetCosObject(key, value); }
        internal PDFCosObject GetObject(string key, PDFCosObject defaultValue) { return GetValue(key, defaultValue); }
        internal void SetString(string key, System.DateTime value) { SetDate(key, value); }
        internal void SetInteger(string key, int value) { SetNumber(key, value); }
        internal string GetName(string key, string defaultValue) { return GetValue(key, defaultValue); }
        internal string GetString(string key, string defaultValue) { return GetValue(key, defaultValue); }
        internal int GetInt(string key, int defaultValue) { return GetValue(key, defaultValue); }
        internal bool GetBoolean(string key, bool defaultValue) { return GetValue(key, defaultValue); }
        internal PDFArray GetArray(string key, PDFArray defaultValue) { return GetValue(key, defaultValue); }
        internal PDFDictionary GetDictionary(string key, PDFDictionary defaultValue) { return GetValue(key, defaultValue); }
        internal PDFArray GetValueAsArray(string key, PDFArray defaultValue) { return GetValue(key, defaultValue); }
        internal PDFDictionary GetValueAsDictionary(string key, PDFDictionary defaultValue) { return GetValue(key, defaultValue); }
        internal int GetValueAsInteger(string key, int defaultValue) { return GetValue(key, defaultValue); }
        internal PDFCosObject GetValueAsPDFCosObject(string key, PDFCosObject defaultValue) { return GetValue(key, defaultValue); }
        internal void SetValueAsBoolean(string key, bool value) { SetBoolean(key, value); }
        internal void SetValueAsInteger(string key, int value) { SetNumber(key, value); }
        internal void SetItem(string key, PDFObject value) { SetValue(key, value); }
        internal void SetItem(string key, string name) { SetName(key, name); }
        internal bool Contains(string key) { return GetValue(key) != null; }
        internal void RemoveElement(string key) { Remove(key); }
        internal long GetByteCount(Dictionary<PDFObject, bool> processedObjects) { return EstimateSize(processedObjects); }

        // Name/indirectObject; Dictionary and Array are extensions below (a member cannot share
        // its class's name, and Array would hide System.Array inside the class)
        internal string Name(string key, string defaultValue) { return GetValue(key, defaultValue); }
        internal PDFCosObject indirectObject(string key, PDFCosObject defaultValue) { return GetValue(key, defaultValue); }
    }

    internal static class PDFDictionaryDialect
    {
        internal static PDFDictionary Dictionary(this PDFDictionary dictionary, string key, PDFDictionary defaultValue)
        {
            return dictionary.GetValue(key, defaultValue);
        }

        internal static PDFArray Array(this PDFDictionary dictionary, string key)
        {
            return dictionary.GetValue(key, (PDFArray)null);
        }

        internal static PDFArray Array(this PDFDictionary dictionary, string key, PDFArray defaultValue)
        {
            return dictionary.GetValue(key, defaultValue);
        }
    }
}
