/*
 * Exposes three PDF dictionaries as typed properties: the document information, the viewer
 * preferences and a version extension. Text entries go through getText and setText, so a missing
 * or non-string entry reads as null and a null value removes the key. Dates are written by the
 * dictionary's SetDate. They are parsed back from the stored string, and DateTime.MinValue stands
 * for an absent date. Each class keeps its underlying dictionary or COS object so the caller can
 * place it in the file.
 */
using System;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// The document information dictionary (trailer /Info): title, author, subject, keywords,
    /// creator, producer and dates.
    /// </summary>
    public class PDFDocumentInformation
    {
        /// <summary>
        /// The COS object whose dictionary holds every entry; the public constructor starts from an
        /// empty one.
        /// </summary>
        private PDFCosObject docInfoObject;

        public PDFDocumentInformation()
            : this(new PDFCosObject())
        {
        }

        internal PDFDocumentInformation(PDFCosObject docInfoObject)
        {
            this.docInfoObject = docInfoObject;
        }

        internal PDFCosObject DocInfoObject
        {
            get { return docInfoObject; }
        }

        public PDFDictionary Dictionary
        {
            get { return docInfoObject.Dictionary; }
        }

        public string Title
        {
            get { return getText("/Title"); }
            set { setText("/Title", value); }
        }

        public string Author
        {
            get { return getText("/Author"); }
            set { setText("/Author", value); }
        }

        public string Subject
        {
            get { return getText("/Subject"); }
            set { setText("/Subject", value); }
        }

        public string Keywords
        {
            get { return getText("/Keywords"); }
            set { setText("/Keywords", value); }
        }

        public string Creator
        {
            get { return getText("/Creator"); }
            set { setText("/Creator", value); }
        }

        public string Producer
        {
            get { return getText("/Producer"); }
            set { setText("/Producer", value); }
        }

        public DateTime CreationDate
        {
            get { return getDate("/CreationDate"); }
            // Stored by SetDate as a PDF date string, which getDate later reads back through
            // ParsePdfDate.
            set { this.Dictionary.SetDate("/CreationDate", value); }
        }

        public DateTime ModifiedDate
        {
            get { return getDate("/ModDate"); }
            set { this.Dictionary.SetDate("/ModDate", value); }
        }

        private string getText(string key)
        {
            // The "as" cast makes an entry of any other type read as null, just like a missing
            // entry.
            PDFString text = this.Dictionary[key] as PDFString;
            return text != null ? text.Value : null;
        }

        private void setText(string key, string value)
        {
            // Null deletes the key rather than writing an empty string, so the entry vanishes from
            // the dictionary.
            if (value == null)
                this.Dictionary.Remove(key);
            else
                this.Dictionary.SetString(key, value);
        }

        private DateTime getDate(string key)
        {
            PDFString date = this.Dictionary[key] as PDFString;
            // DateTime.MinValue marks a missing date; PDFXMPMetadata.appendDate tests for exactly
            // this value to skip the element.
            return date != null ? PdfTextHelper.ParsePdfDate(date.Value) : DateTime.MinValue;
        }
    }

    /// <summary>
    /// The catalog /ViewerPreferences dictionary: how a viewer shows the document's window.
    /// </summary>
    public class PDFViewerPreferences
    {
        private PDFDictionary dictionary;

        public PDFViewerPreferences()
            : this(new PDFDictionary())
        {
        }

        internal PDFViewerPreferences(PDFDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        public PDFDictionary Dictionary
        {
            get { return dictionary; }
        }

        public bool DisplayDocTitle
        {
            // The false passed to GetValue is the default used when the key is missing.
            get { return dictionary.GetValue("/DisplayDocTitle", false); }
            set { dictionary.SetBoolean("/DisplayDocTitle", value); }
        }
    }

    /// <summary>
    /// A developer extension to the PDF version (catalog /Extensions /ADBE).
    /// </summary>
    public class PDFVersionExtension
    {
        private PDFDictionary dictionary = new PDFDictionary();

        public PDFVersionExtension(PDFVersion baseVersion, int extensionLevel)
        {
            // Indexed by the integer value of baseVersion: indices 0 and 1 both give /1.0, and a
            // value above 8 throws IndexOutOfRangeException.
            string[] names = { "/1.0", "/1.0", "/1.1", "/1.2", "/1.3", "/1.4", "/1.5", "/1.6", "/1.7" };
            dictionary.SetName("/BaseVersion", names[(int)baseVersion]);
            dictionary.SetNumber("/ExtensionLevel", extensionLevel);
        }

        public PDFDictionary Dictionary
        {
            get { return dictionary; }
        }
    }
}
