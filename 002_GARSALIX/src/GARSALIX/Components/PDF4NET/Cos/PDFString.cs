using System;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Represents a PDF string object.
    /// </summary>
    public partial class PDFString : PDFObject
    {
        /// <summary>
        /// Value.
        /// </summary>
        private string value;

        /// <summary>
        /// Not null if the object value is binary.
        /// </summary>
        private byte[] binaryValue;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PDFString()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Value.</param>
        public PDFString(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Binary content takes priority over the text value when writing and measuring.
        /// </summary>
        internal PDFString(byte[] binaryValue)
        {
            this.binaryValue = binaryValue;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // Setting a text value discards any binary content so that the two never disagree.
                this.value = value;
                binaryValue = null;
            }
        }

        internal byte[] BinaryValue
        {
            get
            {
                return binaryValue;
            }
            set
            {
                binaryValue = value;
            }
        }

        /// <summary>
        /// Returns value as a string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return value;
        }

        /// <summary>
        /// The length is measured before encryption and escaping, so it can differ from the bytes
        /// actually written.
        /// </summary>
        internal override long EstimateSize(System.Collections.Generic.Dictionary<PDFObject, bool> visitedObjects)
        {
            byte[] resArray = PdfTextHelper.EncodeText(value);
            if (binaryValue != null)
                resArray = binaryValue;
            return resArray.Length;
        }

        internal override void Save(PDFSaveSession session, Security.PDFSecurityManager securityManager, long objectNumber)
        {
            byte[] resArray = PdfTextHelper.EncodeText(value);
            if (binaryValue != null)
                resArray = binaryValue;

            // Encryption runs before escaping, so delimiters produced in the ciphertext are
            // escaped too. Generation number 0 is always used.
            resArray = PDFUtilities.CryptData(securityManager, (int)objectNumber, 0, resArray);
            session.DestinationStream.WriteByte((byte)'(');
            // Parentheses and backslashes must be escaped, or the reader would end the literal
            // string early. Control characters are escaped so that line-ending conversion cannot
            // alter the content.
            for (int i = 0; i < resArray.Length; ++i)
            {
                if (resArray[i] == 0x0A) //LF
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'n');
                }
                else if (resArray[i] == 0x0D) //CR
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'r');
                }
                else if (resArray[i] == 0x09) // tab
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'t');
                }
                else if (resArray[i] == 0x08) // backspace
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'b');
                }
                else if (resArray[i] == 0x0C) //form feed
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'f');
                }
                else if (resArray[i] == 0x5C) //backslash
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'\\');
                }
                else if (resArray[i] == 0x28) //(
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'(');
                }
                else if (resArray[i] == 0x29) //)
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)')');
                }
                else
                {
                    session.DestinationStream.WriteByte(resArray[i]);
                }
            }
            session.DestinationStream.WriteByte((byte)')');
        }

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The clone.</returns>
        protected internal override PDFObject CloneObject(System.Collections.Hashtable cloningCache)
        {
            PDFString clone = new PDFString();

            // This must come before setting BinaryValue in the clone, because the Value setter clears
            // BinaryValue, so the order of these two steps matters.
            clone.Value = Value;

            // The binary array is deep-copied so the clone does not share a buffer with this
            // object.
            if (BinaryValue != null)
            {
                byte[] copy = new byte[BinaryValue.Length];
                Array.Copy(BinaryValue, copy, copy.Length);

                clone.BinaryValue = copy;
            }

            return clone;
        }

        /// <summary>
        /// Checks if the specified object has the same value as this object.
        /// </summary>
        /// <param name="objectToMatch">The object we would like to check if it has the same value as this one.</param>
        /// <returns>True if the values are the same, else false.</returns>
        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFString other = objectToMatch as PDFString;
            if (other == null)
                return false;

            // Binary content takes priority over the text value when comparing.
            if (BinaryValue != null || other.BinaryValue != null)
            {
                if (BinaryValue == null || other.BinaryValue == null || BinaryValue.Length != other.BinaryValue.Length)
                    return false;
                for (int i = 0; i < BinaryValue.Length; ++i)
                    if (BinaryValue[i] != other.BinaryValue[i])
                        return false;
                return true;
            }
            return (other.Value == Value);
        }

        internal override PDFObject Copy()
        {
            PDFString copy = new PDFString(this.value);
            copy.binaryValue = binaryValue == null ? null : (byte[])binaryValue.Clone();
            return copy;
        }
    }
}
