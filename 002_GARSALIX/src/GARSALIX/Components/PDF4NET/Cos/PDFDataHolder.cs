using System.Collections;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// A dictionary value that carries an object of the library (the TrueType font program under
    /// /PDF4NET:TTP) until the document is saved; written as null.
    /// </summary>
    internal class PDFDataHolder : PDFNull
    {
        internal PDFDataHolder(object data)
        {
            Data = data;
        }

        internal object Data { get; private set; }

        protected internal override PDFObject CloneObject(Hashtable cloningCache)
        {
            return new PDFDataHolder(Data);
        }
    }
}
