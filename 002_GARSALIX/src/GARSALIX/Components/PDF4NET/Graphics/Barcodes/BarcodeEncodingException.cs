using System;

namespace GARSALIX.Components.PDF4NET.Graphics.Barcodes
{
    /// <summary>
    /// The exception that is thrown when an exception occured while encoding a barcode.
    /// </summary>
    public class BarcodeEncodingException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeEncodingException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">Message that describes the error.</param>
        public BarcodeEncodingException(string message)
            : base(message)
        {
        }
    }
}
