using System;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Is thrown by the PDF4NET parser when error occured during parsing.
    /// </summary>
    public class PDFParserException : ApplicationException
    {
        /// <summary>
        /// The <c>PDFParserException</c> class constructor.
        /// </summary>
        /// <param name="message">Message describing the exception.</param>
        public PDFParserException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The <c>PDFParserException</c> class constructor.
        /// </summary>
        /// <param name="message">Message describing the exception.</param>
        /// <param name="innerException">The exception that caused this exception.</param>
        public PDFParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
