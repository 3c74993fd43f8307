using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Special PDF object used to place raw strings into the stream.
    /// The data would be written into the output stream without any modifications via "as is" approach.
    /// </summary>
    internal class PDFRawValue : PDFObject
    {
        /// <summary>
        /// Raw string.
        /// </summary>
        private string _value;

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal PDFRawValue()
        {
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Raw string.</param>
        internal PDFRawValue(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets or sets the raw string.
        /// </summary>
        internal string Value
        {
            get
            {
                return _value;
            }
            // Empty values are rejected, so ToString and the length are never computed on a null
            // string after construction with a value.
            set
            {
                if (value == null || value.Length == 0)
                    throw new InvalidPDFValueException("Value property cannot be null or empty.");
                _value = value;
            }
        }

        /// <summary>
        /// Returns the raw string this object holds.
        /// </summary>
        /// <returns>The raw string.</returns>
        public override string ToString()
        {
            return _value;
        }

        /// <summary>
        /// The length counts UTF-16 characters, which equals the written byte count only for
        /// single-byte output.
        /// </summary>
        internal override long EstimateSize(System.Collections.Generic.Dictionary<PDFObject, bool> visitedObjects)
        {
            return _value.Length;
        }

        internal override void Save(PDFSaveSession session, PDFSecurityManager securityManager, long objectNumber)
        {
            WriteValueToStream(session.DestinationStream, ToString());
        }


        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The clone.</returns>
        protected internal override PDFObject CloneObject(System.Collections.Hashtable cloningCache)
        {
            // The default constructor leaves the value null, so the clone must set Value or it
            // will fail on write.
            PDFRawValue readStream = new PDFRawValue();
            readStream.Value = Value;
            return readStream;
        }

        /// <summary>
        /// Checks if the specified object has the same value as this object.
        /// </summary>
        /// <param name="objectToMatch">The object we would like to check if it has the same value as this one.</param>
        /// <returns>True if the values are the same, else false.</returns>
        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFRawValue other = objectToMatch as PDFRawValue;
            if (other == null)
                return false;

            return (other.Value == Value);
        }
    }
}
