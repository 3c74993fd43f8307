using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// A file attached to the document: a file specification (/Type /Filespec) listed in the
    /// catalog's /EmbeddedFiles name tree under its file name.
    /// </summary>
    public class PDFDocumentAttachment
    {
        private PDFCosObject attachmentObject;

        public PDFDocumentAttachment()
        {
            this.attachmentObject = new PDFCosObject();
            this.attachmentObject.Dictionary.SetName("/Type", "/Filespec");
        }

        internal PDFCosObject AttachmentObject
        {
            get { return attachmentObject; }
        }

        public string FileName
        {
            get { return attachmentObject.Dictionary.GetValue("/UF", ""); }
            set
            {
                attachmentObject.Dictionary.SetString("/F", value);
                attachmentObject.Dictionary.SetString("/UF", value);
            }
        }
    }

    /// <summary>
    /// The document's attachments. DocumentAttachmentArray holds the name tree pairs
    /// (name, file specification) in collection order.
    /// </summary>
    public class PDFDocumentAttachmentCollection : PDFCollection<PDFDocumentAttachment, PDFDocument>
    {
        private PDFArray documentAttachmentArray = new PDFArray();

        internal PDFDocumentAttachmentCollection(PDFDocument document)
            : base(document)
        {
        }

        internal PDFArray DocumentAttachmentArray
        {
            get { return documentAttachmentArray; }
        }

        /// <summary>
        /// The /Names array of the embedded files name tree.
        /// </summary>
        internal PDFArray pdf4net_symbol01()
        {
            return documentAttachmentArray;
        }

        protected override void InsertItem(int index, PDFDocumentAttachment item)
        {
            base.InsertItem(index, item);
            documentAttachmentArray.Insert(2 * index, item.AttachmentObject);
            documentAttachmentArray.Insert(2 * index, new PDFString(item.FileName));
        }

        protected override void SetItem(int index, PDFDocumentAttachment item)
        {
            base.SetItem(index, item);
            documentAttachmentArray[2 * index] = new PDFString(item.FileName);
            documentAttachmentArray[2 * index + 1] = item.AttachmentObject;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            documentAttachmentArray.RemoveAt(2 * index);
            documentAttachmentArray.RemoveAt(2 * index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            documentAttachmentArray.Clear();
        }
    }

    /// <summary>
    /// A document-level script: a JavaScript action listed in the catalog's /JavaScript name
    /// tree under its name.
    /// </summary>
    public class PDFJavaScript
    {
        private PDFCosObject scriptObject = new PDFCosObject();
        private string name;

        public PDFJavaScript()
        {
            scriptObject.Dictionary.SetName("/S", "/JavaScript");
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        internal PDFCosObject ScriptObject
        {
            get { return scriptObject; }
        }
    }

    /// <summary>
    /// The document-level scripts. JavaScriptArray holds the name tree pairs (name, action).
    /// </summary>
    public class PDFJavaScriptCollection : PDFCollection<PDFJavaScript, PDFCosObject>
    {
        internal PDFJavaScriptCollection(PDFCosObject catalog)
            : base(catalog)
        {
        }

        internal PDFArray JavaScriptArray
        {
            get
            {
                PDFArray names = new PDFArray();
                foreach (PDFJavaScript script in this.Items)
                {
                    names.Add(new PDFString(script.Name));
                    names.Add(script.ScriptObject);
                }
                return names;
            }
        }
    }
}
