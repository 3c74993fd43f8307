/*
 * Builds the XMP packet stored in the document's metadata stream. SetDocumentInformation must be
 * called before WritePacket for title, author, subject, keywords, tools and dates to appear.
 * Without it the packet holds only dc:format. Each WritePacket call rebuilds the packet from the
 * current information values and replaces the stream bytes. Null text and absent dates produce no
 * element.
 */
using System.Security;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Document-level XMP metadata: the catalog /Metadata stream (/Type /Metadata /Subtype /XML).
    /// </summary>
    public class PDFXMPMetadata
    {
        private PDFCosObject metadataObject;
        /// <summary>
        /// Null until SetDocumentInformation is called; WritePacket reads its properties at write
        /// time, not when it is set.
        /// </summary>
        private PDFDocumentInformation information;

        public PDFXMPMetadata()
            : this(new PDFCosObject())
        {
        }

        internal PDFXMPMetadata(PDFCosObject metadataObject)
        {
            this.metadataObject = metadataObject;
        }

        internal PDFCosObject MetadataObject
        {
            get { return metadataObject; }
        }

        /// <summary>
        /// Takes the document information that the packet repeats.
        /// </summary>
        internal void SetDocumentInformation(PDFDocumentInformation information)
        {
            this.information = information;
        }

        /// <summary>
        /// Writes the XMP packet of the document into the metadata stream.
        /// </summary>
        internal void WritePacket(PDFDocument document)
        {
            StringBuilder xmp = new StringBuilder();
            // The begin attribute holds a byte order mark character, which the UTF-8 encoding at
            // the end writes as three bytes.
            xmp.Append("<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n");
            xmp.Append("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n");
            xmp.Append("<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\">\n");
            xmp.Append("<dc:format>application/pdf</dc:format>\n");
            if (information != null)
            {
                appendElement(xmp, "dc:title", information.Title, "rdf:Alt");
                appendElement(xmp, "dc:creator", information.Author, "rdf:Seq");
                appendElement(xmp, "dc:description", information.Subject, "rdf:Alt");
                appendElement(xmp, "pdf:Keywords", information.Keywords, null);
                appendElement(xmp, "pdf:Producer", information.Producer, null);
                appendElement(xmp, "xmp:CreatorTool", information.Creator, null);
                appendDate(xmp, "xmp:CreateDate", information.CreationDate);
                appendDate(xmp, "xmp:ModifyDate", information.ModifiedDate);
            }
            xmp.Append("</rdf:Description>\n</rdf:RDF></x:xmpmeta>\n<?xpacket end=\"w\"?>");
            // Type and subtype are set on every call, and the stream is replaced in full rather
            // than appended to.
            metadataObject.Dictionary.SetName("/Type", "/Metadata");
            metadataObject.Dictionary.SetName("/Subtype", "/XML");
            // The bytes are stored as-is; this method sets no /Filter.
            metadataObject.Stream = Encoding.UTF8.GetBytes(xmp.ToString());
        }

        /// <summary>
        /// A date of the information dictionary in XMP form, with the same time and offset.
        /// </summary>
        private static void appendDate(StringBuilder xmp, string name, System.DateTime date)
        {
            // getDate returns DateTime.MinValue for a missing entry, so an absent date writes no
            // element.
            if (date != System.DateTime.MinValue)
                appendElement(xmp, name, PdfTextHelper.FormatXmpDate(date), null);
        }

        private static void appendElement(StringBuilder xmp, string name, string value, string container)
        {
            if (value == null)
                return;
            // SecurityElement.Escape turns <, >, &, quote and apostrophe into XML entities, so
            // values cannot break the markup.
            string text = SecurityElement.Escape(value);
            // For example, a title of "Report" with rdf:Alt becomes <dc:title><rdf:Alt><rdf:li
            // xml:lang="x-default">Report</rdf:li></rdf:Alt></dc:title>, while a null container
            // writes the text directly inside the element.
            if (container == null)
                xmp.AppendFormat("<{0}>{1}</{0}>\n", name, text);
            else if (container == "rdf:Alt")
                xmp.AppendFormat("<{0}><rdf:Alt><rdf:li xml:lang=\"x-default\">{1}</rdf:li></rdf:Alt></{0}>\n", name, text);
            else
                xmp.AppendFormat("<{0}><{2}><rdf:li>{1}</rdf:li></{2}></{0}>\n", name, text, container);
        }
    }
}
