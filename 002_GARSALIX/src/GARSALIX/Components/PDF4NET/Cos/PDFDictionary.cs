/*
 * Holds a PDF dictionary: string keys are stored as byte arrays in PDFDictionaryItems, and each
 * value is a PDF object. Typed GetValue overloads return the supplied default when a key is
 * missing or holds another type, and Set methods check the key and mark the dictionary as
 * modified. Modified and SetModified read and set that flag through nested dictionaries and
 * arrays. Save writes the entries between << and >>, writing indirect objects as "id 0 R"
 * references. PDFSignatureDictionary changes Save to record the stream positions of its /ByteRange
 * and /Contents values.
 */
using System;
using System.Collections;
using System.Text;
using GARSALIX.Components.PDF4NET.Security;
using System.Collections.Generic;


namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Represents dictionary PDF object, which is a Hashtable.
    /// </summary>    
    public partial class PDFDictionary : PDFObject
    {
        /// <summary>
        /// Starts as true, so a new dictionary counts as modified until SetModified(false) is
        /// called.
        /// </summary>
        private bool _modified = true;
        internal bool Modified
        {
            // Returns true when this dictionary's own flag is set or when any nested dictionary or
            // array reports Modified. The search stops at the first modified child.
            get
            {
                if(_modified == true)
                    return _modified;

                foreach(KeyValuePair<byte[], PDFObject> item in _items)
                {
                    PDFDictionary pdfDictionary = item.Value as PDFDictionary;

                    if(pdfDictionary != null)
                    {
                        if(pdfDictionary.Modified)
                            return pdfDictionary.Modified;
                        else
                            continue;
                    }
                    PDFArray pdfArray = item.Value as PDFArray;
                    if(pdfArray != null)
                    {
                        if(pdfArray.Modified)
                            return pdfArray.Modified;
                        else
                            continue;
                    }
                }

                return false;
            }
            set
            {
                _modified = value;
            }
        }

        /// <summary>
        /// Keys are stored as byte arrays, so lookups depend on the DictionaryKeyComparer passed in
        /// the constructor to compare them by content.
        /// </summary>
        private PDFDictionaryItems _items;

        /// <summary>
        /// Creates instance of the <see cref="PDFDictionary"/> object.
        /// </summary>
        public PDFDictionary()
        {
            _items = new PDFDictionaryItems(new DictionaryKeyComparer());
            _modified = true;
        }

        /// <summary>
        /// Number of items stored in the Dictionary.
        /// </summary>
        public int Count
        {
            get
            {
                return _items.Count;
            }
        }

        /// <summary>
        /// Array containing keys for values in the dictionary.
        /// </summary>
        public string[] Keys
        {
            get
            {
                // Each key is converted from its stored bytes to a Latin string. The order follows
                // the enumeration of the underlying dictionary.
                string[] rv = new string[this.Count];
                int i = 0;
                foreach(byte[] key in _items.Keys)
                {
                    rv[i] = PdfTextHelper.ToLatinString(key);
                    i += 1;
                }

                return rv;
            }
        }

        /// <summary>
        /// Value corresponding to the <see cref="PDFDictionary"/> key.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>Retrieves value for the key.</returns>
		/// <exception cref="InvalidPDFValueException">Thrown when the key being set is null, empty or does not start with /.</exception> 
        public PDFObject this[string key]
        {
            get
            {
                return GetValue(key);
            }
            set
            {
                // Setting null removes the key, so a null value is never stored through the
                // indexer. Removing a missing key does nothing, but an invalid key still throws.
                if (value != null)
                    SetValue(key, value);
                else
                    Remove(key);
            }
        }

        /// <summary>
        /// Build a string representation of the dictionary.
        /// </summary>        
        public override string ToString()
        {
            StringBuilder rv = new StringBuilder();
            rv.Append("<<\n");


            foreach(KeyValuePair<byte[], PDFObject> pair in _items)
            {
                PDFCosObject pdfCosObject = pair.Value as PDFCosObject;

                // Indirect objects appear as "id 0 R" references, and every other value is written
                // inline with its own ToString.
                if(pdfCosObject != null)
                    rv.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} 0 R\n", PdfTextHelper.ToLatinString(pair.Key), pdfCosObject.ObjectID);
                else
                    rv.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}\n", PdfTextHelper.ToLatinString(pair.Key), pair.Value.ToString());
            }

            rv.Append(">>");
            return rv.ToString();
        }

        /// <summary>
        /// Sets the flag on this dictionary and on every nested dictionary and array, recursively.
        /// </summary>
        internal void SetModified(bool modified)
        {
            _modified = modified;

            foreach(System.Collections.Generic.KeyValuePair<byte[], PDFObject> item in _items)
            {
                PDFDictionary pdfDictionary = item.Value as PDFDictionary;

                if(pdfDictionary != null)
                {
                    pdfDictionary.SetModified(modified);
                    continue;
                }
                PDFArray pdfArray = item.Value as PDFArray;
                if(pdfArray != null)
                {
                    pdfArray.SetModified(modified);
                    continue;
                }
            }
        }


        /// <summary>
        /// Builds a copy through Copy on each value. Unlike CloneObject, it takes no
        /// cloning cache.
        /// </summary>
        internal override PDFObject Copy()
        {
            PDFDictionary rv = new PDFDictionary();

            // Each value is copied through its own Copy, so the depth of the copy depends on each
            // value type.
            foreach(string key in Keys)
                rv.SetValue(key, this[key].Copy());

            return rv;
        }


        /// <summary>
        /// Retrieves deep-copy (cloned) implementation of the item.
        /// </summary>
        protected internal override PDFObject CloneObject(Hashtable cloningCache)
        {
            PDFDictionary rvDictionary = new PDFDictionary();

            foreach(string key in Keys)
            {
                PDFObject value = GetValue(key);
                rvDictionary.SetValue(key, value.CloneObject(cloningCache));
            }

            return rvDictionary;
        }

        /// <summary>
        /// Retrieves deep-copy (cloned) implementation of the dictionary, skipping cloning for the specified keys.
        /// </summary>
        /// <param name="cloningCache">Cross-reference cloning cache. Implementation automatically supports cross-refrences cloning.</param>
        /// <param name="noCloneKeys">Keys which should not be cloned. If other dictionaries which are not specified to be cloned are referenced from the no-clone dictionaries, cloning automatically continues via this method.</param>
        protected internal PDFDictionary CloneDictionary(Hashtable cloningCache, string[] noCloneKeys)
        {
            // noCloneKeys must not be null, because Array.IndexOf throws on a null array. The same
            // list is checked at every nesting level.
            PDFDictionary rvDictionary = new PDFDictionary();

            foreach(string key in Keys)
            {
                PDFObject value = GetValue(key);
                // Nested dictionaries recurse through this method and indirect objects through
                // CloneCosObject, so the skip list keeps applying further down. Other values use
                // plain CloneObject.
                if(Array.IndexOf(noCloneKeys, key) == -1)
                {
                    PDFDictionary pdfDictionaryValue = value as PDFDictionary;
                    if(pdfDictionaryValue != null)
                    {
                        rvDictionary.SetValue(key, pdfDictionaryValue.CloneDictionary(cloningCache, noCloneKeys));
                    }
                    else
                    {
                        PDFCosObject pdfCosValue = value as PDFCosObject;
                        if(pdfCosValue != null)
                        {
                            rvDictionary.SetValue(key, pdfCosValue.CloneCosObject(cloningCache, noCloneKeys));
                        }
                        else
                        {
                            rvDictionary.SetValue(key, value.CloneObject(cloningCache));
                        }
                    }
                }
                else
                {
                    // Skipped keys keep the same value instance, so the clone and the source share
                    // it.
                    rvDictionary[key] = value;
                }
            }

            return rvDictionary;
        }

        /// <summary>
        /// Determines if both objects are identical.
        /// </summary>
        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFDictionary d = objectToMatch as PDFDictionary;
            if(d == null)
                return false;

            // Equal counts, together with every key of this dictionary being found in the other,
            // mean both hold the same key set. Each pair of values is then compared recursively.
            if(d.Count != this.Count)
                return false;

            foreach(string key in Keys)
            {
                PDFObject objectFromTargteDictionary = d.GetValue(key);
                if(objectFromTargteDictionary == null)
                    return false;

                PDFObject objectFromCurrentDictionary = this.GetValue(key);
                if(!objectFromCurrentDictionary.IsLogicalMatch(objectFromTargteDictionary))
                    return false;
            }

            return true;
        }

        internal override long EstimateSize(Dictionary<PDFObject, bool> parents)
        {
            long rv = 0;
            // Each dictionary is recorded in parents when first visited, so a repeat visit adds 0.
            // This stops loops in cyclic structures, and a dictionary reached twice is counted
            // only once.
            if(!parents.ContainsKey(this))
            {
                parents[this] = true;

                // Each entry costs its key length, 1 separator, the size of its value, and 1
                // newline. For example, /Type with the name /Catalog gives 5 + 1 + 8 + 1 = 15.
                foreach(string key in Keys)
                    rv += key.Length + 1 + this[key].EstimateSize(parents) + 1;
            }

            return rv;
        }

        internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
        {
            WriteValueToStream(encryptor.DestinationStream, "<<\n");

            foreach(KeyValuePair<byte[], PDFObject> pair in _items)
            {
                // Keys are written from their stored bytes, not converted back to strings.
                PDFCosObject item = pair.Value as PDFCosObject;
                if(item != null)
                {
                    encryptor.DestinationStream.Write(pair.Key, 0, pair.Key.Length);
                    WriteValueToStream(encryptor.DestinationStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0} 0 R\n", item.ObjectID));
                }
                else
                {
                    encryptor.DestinationStream.Write(pair.Key, 0, pair.Key.Length);

                    encryptor.DestinationStream.WriteByte((byte) ' ');

                    pair.Value.Save(encryptor, securityManager, parentObjectId);

                    //newline too, so that the end operator is in a newline, and not
                    //after the last char on the same line. Necessary for cases = <obj>endobj
                    WriteValueToStream(encryptor.DestinationStream, "\n");
                }
            }

            WriteValueToStream(encryptor.DestinationStream, ">>");
        }

        private void ValidateKey(string key)
        {
            if(key == null || key.Length == 0)
                throw new InvalidPDFValueException("Dictionary key cannot be null or empty.");

            // Rejects a key that does not start with / as well as the key "/" on its own; for
            // example, "Type" and "/" both throw.
            if(!key.StartsWith("/") || key.Length == 1)
                throw new InvalidPDFValueException("Dictionary key must start with /.");
        }

        /// <summary>
        /// Calls Close on every child and then empties this dictionary. Afterwards the
        /// instance holds no entries.
        /// </summary>
        internal override void Close()
        {
            // Children are closed before the entries are cleared, so each child is closed while it
            // is still reachable.
            foreach(var item in _items)
                item.Value.Close();

            _items.Clear();
        }

        /// <summary>
        /// Returns the default only when the value is not a PDFString. A string set through
        /// SetString has BinaryValue cleared to null, so this overload returns null for it.
        /// </summary>
        internal byte[] GetValue(string key, byte[] defaultValue)
        {
            PDFString str = GetValue(key) as PDFString;
            if(str != null)
                return str.BinaryValue;
            else
                return defaultValue;
        }

        internal PDFObject GetValue(string key)
        {
            // Returns null for a missing key, and every typed overload relies on this to fall back
            // to its default.
            return _items[key];
        }

        internal PDFArray GetValue(string key, PDFArray defaultValue)
        {
            PDFArray rv = GetValue(key) as PDFArray;
            if(rv != null)
                return rv;
            else
                return defaultValue;
        }

        internal PDFCosObject GetValue(string key, PDFCosObject defaultValue)
        {
            PDFCosObject rv = GetValue(key) as PDFCosObject;
            if(rv != null)
                return rv;
            else
                return defaultValue;
        }

        internal double GetValue(string key, double defaultValue)
        {
            PDFNumber rv = GetValue(key) as PDFNumber;
            if(rv != null)
                return rv.Value;
            else
                return defaultValue;
        }

        internal int GetValue(string key, int defaultValue)
        {
            PDFNumber rv = GetValue(key) as PDFNumber;
            // The double is cast to int, which truncates toward zero, so 2.9 is read as 2 and -2.9
            // as -2.
            if(rv != null)
                return (int) rv.Value;
            else
                return defaultValue;
        }


        internal string GetValue(string key, string defaultValue)
        {
            // Works for any value type through ToString, so a name comes back with its leading /
            // and a number in its formatted form. Only a missing key returns the default.
            PDFObject rv = GetValue(key);
            if(rv != null)
                return rv.ToString();
            else
                return defaultValue;
        }

        internal bool GetValue(string key, bool defaultValue)
        {
            PDFBoolean rv = GetValue(key) as PDFBoolean;
            if(rv != null)
                return rv.Value;
            else
                return defaultValue;
        }

        internal PDFDictionary GetValue(string key, PDFDictionary defaultValue)
        {
            PDFDictionary rv = GetValue(key) as PDFDictionary;
            if(rv != null)
                return rv;

            //check if it's cos object that points to dictionary
            PDFCosObject rvCos = GetValue(key) as PDFCosObject;
            // A key that holds an indirect object returns that object's dictionary instead of the
            // default.
            if(rvCos != null)
                return rvCos.Dictionary;

            return defaultValue;
        }

        internal void SetValue(string key, PDFObject value)
        {
            ValidateKey(key);
            _items[key] = value;
            _modified = true;
        }

        internal void SetNumber(string key, double value)
        {
            ValidateKey(key);

            // An existing PDFNumber is changed in place, so anyone holding that same instance sees
            // the new value. Any other type under the key is replaced by a new number.
            PDFNumber item = GetValue(key) as PDFNumber;
            if(item == null)
            {
                item = new PDFNumber();
                _items[key] = item;
            }
            item.Value = value;
            _modified = true;
        }

        internal void SetNumber(string key, int value)
        {
            ValidateKey(key);

            PDFNumber item = GetValue(key) as PDFNumber;
            if(item == null)
            {
                item = new PDFNumber();
                _items[key] = item;
            }
            item.Value = value;
            _modified = true;
        }

        internal void SetName(string key, string value)
        {
            ValidateKey(key);

            PDFName item = GetValue(key) as PDFName;
            if(item == null)
            {
                item = new PDFName();
                _items[key] = item;
            }
            item.Value = value;
            _modified = true;
        }

        internal void SetDate(string key, DateTime value)
        {
            // The date is stored as a formatted PDF string; SetString already marks the dictionary
            // as modified.
            SetString(key, PdfTextHelper.FormatPdfDate(value));
            _modified = true;
        }

        internal void SetString(string key, string value)
        {
            ValidateKey(key);
            if(value == null)
                throw new InvalidPDFValueException("value cannot be null.");

            PDFString item = GetValue(key) as PDFString;
            if(item == null)
            {
                item = new PDFString();
                _items[key] = item;
            }
            item.Value = value;
            // Clearing BinaryValue makes the new text the content, since readers such as the
            // byte[] GetValue overload use BinaryValue when it is set.
            item.BinaryValue = null;
            _modified = true;
        }

        internal void SetBinaryString(string key, byte[] value)
        {
            ValidateKey(key);
            if(value == null)
                throw new InvalidPDFValueException("value cannot be null.");

            PDFString item = GetValue(key) as PDFString;
            if(item == null)
            {
                item = new PDFString();
                _items[key] = item;
            }
            // Only BinaryValue is set, so an existing text Value on the reused string stays as it
            // was.
            item.BinaryValue = value;
            _modified = true;
        }

        internal void SetRawValue(string key, string value)
        {
            ValidateKey(key);

            PDFRawValue item = GetValue(key) as PDFRawValue;
            if(item == null)
            {
                item = new PDFRawValue();
                _items[key] = item;
            }
            item.Value = value;
            _modified = true;
        }

        internal void SetBoolean(string key, bool value)
        {
            ValidateKey(key);
            PDFBoolean item = GetValue(key) as PDFBoolean;
            if(item == null)
            {
                item = new PDFBoolean();
                _items[key] = item;
            }
            item.Value = value;
            _modified = true;
        }

        internal void SetArray(string key, PDFArray value)
        {
            ValidateKey(key);
            if(value == null)
                throw new InvalidPDFValueException("value cannot be null.");

            _items[key] = value;
            _modified = true;
        }

        internal void SetDictionary(string key, PDFDictionary value)
        {
            ValidateKey(key);
            if(value == null)
                throw new InvalidPDFValueException("value cannot be null.");

            _items[key] = value;
            _modified = true;
        }

        internal void SetCosObject(string key, PDFCosObject value)
        {
            ValidateKey(key);
            if(value == null)
                throw new InvalidPDFValueException("value cannot be null.");

            _items[key] = value;
            _modified = true;
        }

        internal void Remove(string key)
        {
            ValidateKey(key);

            byte[] keyBytes = PdfTextHelper.ToBytes(key);

            // The modified flag is set only when a key was actually removed.
            if(_items.ContainsKey(keyBytes))
            {
                _items.Remove(keyBytes);
                _modified = true;
            }
        }

        internal void Clear()
        {
            // Unlike Remove, this leaves the modified flag as it is.
            _items.Clear();
        }
    }

    /// <summary>
    /// Adds an indexer that takes a string key, which it converts with PdfTextHelper.ToBytes. A
    /// missing key reads as null instead of throwing.
    /// </summary>
    internal class PDFDictionaryItems : System.Collections.Generic.Dictionary<byte[], PDFObject>
    {
        internal PDFDictionaryItems()
        {

        }

        internal PDFDictionaryItems(System.Collections.Generic.IEqualityComparer<byte[]> comparer)
            : base(comparer)
        {

        }
        /// <summary>
        /// Provides indexer based on the string key.
        /// </summary>
        public PDFObject this[string key]
        {
            get
            {
                byte[] keyBytes = PdfTextHelper.ToBytes(key);
                if(this.ContainsKey(keyBytes))
                    return base[keyBytes];
                else
                    return null;
            }
            set
            {
                byte[] keyBytes = PdfTextHelper.ToBytes(key);
                base[keyBytes] = value;
            }
        }
    }

    /// <summary>
    /// Dictionary that records where its /ByteRange and /Contents values land in the output stream
    /// while it is saved.
    /// </summary>
    internal class PDFSignatureDictionary : PDFDictionary
    {
        internal PDFSignatureDictionary()
        {

        }

        /// <summary>
        /// Copies every entry through Copy, rewrites /Contents as a raw hex value of its binary
        /// data, and replaces /ByteRange with a fixed-width bracketed placeholder of spaces.
        /// </summary>
        internal PDFSignatureDictionary(PDFDictionary sourceDictionary)
        {
            //Clone dictionary with internal copy.
            string[] keys = sourceDictionary.Keys;
            foreach(string key in keys)
                this.SetValue(key, sourceDictionary[key].Copy());

            PDFString str = sourceDictionary["/Contents"] as PDFString;

            if(str != null)
            {
                string str2 = PdfTextHelper.ToHexString(str.BinaryValue);
                this.SetRawValue("/Contents", str2);
            }
            this.SetRawValue("/ByteRange", "[                                ]");
        }

        /// <summary>
        /// Offset in the output stream where the /Contents value starts.
        /// </summary>
        internal long ContentsStartOffset
        {
            get { return _contentsStartOffset; }
            set { _contentsStartOffset = value; }
        }
        /// <summary>
        /// The three offsets stay 0 until Save runs, and Save only sets each one when its key is
        /// present.
        /// </summary>
        private long _contentsStartOffset = 0;

        /// <summary>
        /// Offset in the output stream where the /Contents value ends.
        /// </summary>
        internal long ContentsEndOffset
        {
            get { return _contentsEndtOffset; }
            set { _contentsEndtOffset = value; }
        }
        private long _contentsEndtOffset = 0;
        /// <summary>
        /// Offset in the output stream where the /ByteRange value is written.
        /// </summary>
        internal long ByteRangeOffset
        {
            get { return _byteRangeOffset; }
            set { _byteRangeOffset = value; }
        }
        private long _byteRangeOffset = 0;

        internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
        {
            string[] keys = Keys;

            WriteValueToStream(encryptor.DestinationStream, "<<\r\n");

            foreach(string key in keys)
            {
                PDFObject value = GetValue(key);
                PDFCosObject cValue = value as PDFCosObject;
                if(cValue != null)
                {
                    WriteValueToStream(encryptor.DestinationStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} 0 R\n", key, cValue.ObjectID));
                }
                else
                {
                    WriteValueToStream(encryptor.DestinationStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ", key));
                    if(key == "/ByteRange")
                    {
                        // The recorded position comes after "/ByteRange ", so it points at the
                        // start of the value itself.
                        this._byteRangeOffset = encryptor.DestinationStream.Position;
                    }
                    if(key == "/Contents")
                    {
                        // The start position is taken just before the value is written and the end
                        // position just after it, before the trailing newline, so the two bracket
                        // exactly the /Contents bytes.
                        this._contentsStartOffset = encryptor.DestinationStream.Position;
                    }
                    value.Save(encryptor, securityManager, parentObjectId);
                    if(key == "/Contents")
                    {
                        this._contentsEndtOffset = encryptor.DestinationStream.Position;
                    }
                    WriteValueToStream(encryptor.DestinationStream, "\n");
                }
            }

            WriteValueToStream(encryptor.DestinationStream, ">>");
        }

    }
}
