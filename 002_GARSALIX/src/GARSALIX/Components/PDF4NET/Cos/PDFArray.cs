using System.Collections;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Array Cos object: [ item item ... ]. Indirect objects inside it are written as references.
    /// </summary>
    public class PDFArray : PDFObject
    {
        private List<PDFObject> items = new List<PDFObject>();
        private bool modified = true;

        public PDFArray()
        {
        }

        public PDFArray(double[] values)
        {
            foreach (double value in values)
                items.Add(new PDFNumber(value));
        }

        public PDFArray(int[] values)
        {
            foreach (int value in values)
                items.Add(new PDFNumber(value));
        }

        internal bool Modified
        {
            get
            {
                if (modified)
                    return true;
                foreach (PDFObject item in items)
                {
                    PDFDictionary dictionary = item as PDFDictionary;
                    if (dictionary != null && dictionary.Modified)
                        return true;
                    PDFArray array = item as PDFArray;
                    if (array != null && array.Modified)
                        return true;
                }
                return false;
            }
            set { modified = value; }
        }

        public int Length
        {
            get { return items.Count; }
        }

        public PDFObject this[int index]
        {
            get { return GetItem(index); }
            set { items[index] = value; modified = true; }
        }

        internal PDFObject GetItem(int index)
        {
            return items[index];
        }

        public void Add(PDFObject item)
        {
            items.Add(item);
            modified = true;
        }

        public void Insert(int index, PDFObject item)
        {
            items.Insert(index, item);
            modified = true;
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            modified = true;
        }

        public void Clear()
        {
            items.Clear();
            modified = true;
        }

        public int IndexOf(PDFObject item)
        {
            return items.IndexOf(item);
        }

        // The files read the array under these names too.
        internal List<PDFObject> Items
        {
            get { return items; }
        }

        internal PDFObject Get(int index) { return GetItem(index); }
        internal PDFCosObject GetValueAsPDFCosObject(int index) { return GetItem(index) as PDFCosObject; }
        internal PDFCosObject GetObject(int index) { return GetItem(index) as PDFCosObject; }
        internal PDFDictionary GetDictionary(int index) { return GetItemAsDictionary(index); }
        internal PDFArray GetArray(int index) { return GetItem(index) as PDFArray; }
        internal double GetNumber(int index) { return GetItemAsDouble(index); }

        /// <summary>The item as a dictionary, also when it is an indirect object.</summary>
        internal PDFDictionary GetItemAsDictionary(int index)
        {
            PDFCosObject cos = GetItem(index) as PDFCosObject;
            return cos != null ? cos.Dictionary : GetItem(index) as PDFDictionary;
        }

        internal double GetItemAsDouble(int index)
        {
            PDFNumber number = GetItem(index) as PDFNumber;
            return number != null ? number.Value : 0;
        }

        internal string GetString(int index)
        {
            PDFObject item = GetItem(index);
            return item != null ? item.ToString() : null;
        }

        /// <summary>The numbers of the array (non-numbers read as 0).</summary>
        internal double[] ToArray()
        {
            double[] values = new double[items.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = GetItemAsDouble(i);
            return values;
        }

        internal double[] ToDoubleArray() { return ToArray(); }

        /// <summary>The numbers of the array as integers (truncated).</summary>
        internal int[] ToIntArray()
        {
            return System.Array.ConvertAll(ToArray(), value => (int)value);
        }

        /// <summary>
        /// Sets the flag on this array and every nested dictionary and array.
        /// </summary>
        internal void SetModified(bool value)
        {
            modified = value;
            foreach (PDFObject item in items)
            {
                PDFDictionary dictionary = item as PDFDictionary;
                if (dictionary != null)
                    dictionary.SetModified(value);
                PDFArray array = item as PDFArray;
                if (array != null)
                    array.SetModified(value);
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder("[");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    text.Append(' ');
                PDFCosObject cos = items[i] as PDFCosObject;
                text.Append(cos != null ? cos.ObjectID + " 0 R" : items[i].ToString());
            }
            return text.Append("]").ToString();
        }

        internal override long EstimateSize(Dictionary<PDFObject, bool> processedObjects)
        {
            long size = 2;
            if (processedObjects.ContainsKey(this))
                return 0;
            processedObjects[this] = true;
            foreach (PDFObject item in items)
                size += item.EstimateSize(processedObjects) + 1;
            return size;
        }

        internal override void Save(PDFSaveSession session, PDFSecurityManager securityManager, long parentObjectId)
        {
            WriteValueToStream(session.DestinationStream, "[");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    WriteValueToStream(session.DestinationStream, " ");
                PDFCosObject cos = items[i] as PDFCosObject;
                if (cos != null)
                    WriteValueToStream(session.DestinationStream, cos.ObjectID + " 0 R");
                else
                    items[i].Save(session, securityManager, parentObjectId);
            }
            WriteValueToStream(session.DestinationStream, "]");
        }

        internal override void Close()
        {
            foreach (PDFObject item in items)
                item.Close();
            items.Clear();
        }

        internal override PDFObject Copy()
        {
            PDFArray copy = new PDFArray();
            foreach (PDFObject item in items)
                copy.Add(item.Copy());
            return copy;
        }

        protected internal override PDFObject CloneObject(Hashtable cloningCache)
        {
            PDFArray clone = new PDFArray();
            foreach (PDFObject item in items)
                clone.Add(item.CloneObject(cloningCache));
            return clone;
        }

        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFArray other = objectToMatch as PDFArray;
            if (other == null || other.Length != this.Length)
                return false;
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].IsLogicalMatch(other.items[i]))
                    return false;
            }
            return true;
        }
    }
}
