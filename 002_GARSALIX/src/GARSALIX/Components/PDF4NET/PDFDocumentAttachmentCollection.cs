using System;
using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Portfolios;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// A file attached to the document: a file specification (/Type /Filespec) listed in the
    /// catalog's /EmbeddedFiles name tree under its file name. The file's bytes are an embedded
    /// file stream (/EF /F, /Type /EmbeddedFile) whose /Params hold its size and dates.
    /// </summary>
    public class PDFDocumentAttachment
    {
        private PDFCosObject attachmentObject;
        private PDFCosObject fileObject;
        private byte[] data;
        private PDFPortfolioAttributes attributes;
        private PDFPortfolioFolder folder;

        public PDFDocumentAttachment()
        {
            this.attachmentObject = new PDFCosObject();
            this.attachmentObject.Dictionary.SetName("/Type", "/Filespec");
            this.fileObject = new PDFCosObject();
            this.fileObject.Dictionary.SetName("/Type", "/EmbeddedFile");
            this.fileObject.Dictionary.SetDictionary("/Params", new PDFDictionary());
            PDFDictionary embeddedFiles = new PDFDictionary();
            embeddedFiles.SetCosObject("/F", this.fileObject);
            this.attachmentObject.Dictionary.SetDictionary("/EF", embeddedFiles);
            this.Data = new byte[0];
            // Both dates are stamped like a new portfolio folder's.
            CreationDate = DateTime.Now;
            ModifyDate = DateTime.Now;
        }

        /// <summary>
        /// Wraps a file specification read from a name tree.
        /// </summary>
        internal PDFDocumentAttachment(PDFCosObject attachmentObject)
        {
            this.attachmentObject = attachmentObject;
            this.fileObject = attachmentObject.Dictionary.GetValue("/EF", (PDFDictionary)null).GetValue("/F", (PDFCosObject)null);
            this.data = this.fileObject.DecodedStream;
        }

        internal PDFCosObject AttachmentObject
        {
            get { return attachmentObject; }
        }

        public string FileName
        {
            get { return attachmentObject.Dictionary.GetValue("/UF", attachmentObject.Dictionary.GetValue("/F", "")); }
            set
            {
                attachmentObject.Dictionary.SetString("/F", value);
                attachmentObject.Dictionary.SetString("/UF", value);
            }
        }

        /// <summary>
        /// The file's bytes, stored compressed (/FlateDecode); /Params /Size is their count.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Data", "Attachment data cannot be null.");
                data = value;
                fileObject.Stream = PDFUtilities.EncodeFlate(value);
                fileObject.Dictionary.SetName("/Filter", "/FlateDecode");
                Params.SetNumber("/Size", value.Length);
            }
        }

        /// <summary>
        /// The file's description (/Desc); null when there is none.
        /// </summary>
        public string Description
        {
            get { return attachmentObject.Dictionary.GetValue("/Desc", (string)null); }
            set
            {
                if (value != null)
                    attachmentObject.Dictionary.SetString("/Desc", value);
                else
                    attachmentObject.Dictionary.Remove("/Desc");
            }
        }

        public DateTime CreationDate
        {
            get { return PdfTextHelper.ParsePdfDate(Params.GetValue("/CreationDate", "")); }
            set { Params.SetDate("/CreationDate", value); }
        }

        public DateTime ModifyDate
        {
            get { return PdfTextHelper.ParsePdfDate(Params.GetValue("/ModDate", "")); }
            set { Params.SetDate("/ModDate", value); }
        }

        /// <summary>
        /// The file's values for the portfolio schema fields (/CI); null when not set.
        /// </summary>
        public PDFPortfolioAttributes PortfolioAttributes
        {
            get { return this.attributes; }
            set
            {
                this.attributes = value;
                if (value != null)
                    attachmentObject.Dictionary.SetDictionary("/CI", value.Dictionary);
                else
                    attachmentObject.Dictionary.Remove("/CI");
            }
        }

        /// <summary>
        /// The portfolio folder that holds the file; null puts it in the root folder. Its name
        /// in the name tree is then prefixed with the folder's ID, as in &lt;2&gt;name.
        /// </summary>
        public PDFPortfolioFolder Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        private PDFDictionary Params
        {
            get { return fileObject.Dictionary.GetValue("/Params", (PDFDictionary)null); }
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
        /// The /Names array of the embedded files name tree: the pairs sorted by name.
        /// </summary>
        internal PDFArray GetSortedNames()
        {
            List<int> pairs = new List<int>();
            for (int i = 0; i < documentAttachmentArray.Length; i += 2)
                pairs.Add(i);
            pairs.Sort(delegate(int a, int b)
            {
                int order = PDFNameTree.Compare(documentAttachmentArray[a].ToString(), documentAttachmentArray[b].ToString());
                return order != 0 ? order : a.CompareTo(b);
            });
            PDFArray names = new PDFArray();
            foreach (int i in pairs)
            {
                names.Add(documentAttachmentArray[i]);
                names.Add(documentAttachmentArray[i + 1]);
            }
            return names;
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
    /// Name tree keys are sorted by their text, character code by character code (the order of
    /// their UTF-8 bytes), whichever encoding each key is written in.
    /// </summary>
    internal static class PDFNameTree
    {
        internal static int Compare(string first, string second)
        {
            byte[] a = Encoding.UTF8.GetBytes(first), b = Encoding.UTF8.GetBytes(second);
            for (int i = 0; i < a.Length && i < b.Length; i++)
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            return a.Length.CompareTo(b.Length);
        }

        /// <summary>
        /// The key and value pairs of a name tree, from the node's kids and then its own /Names.
        /// </summary>
        internal static List<PDFObject> Pairs(PDFDictionary node)
        {
            List<PDFObject> pairs = new List<PDFObject>();
            PDFArray kids = node.GetValue("/Kids", (PDFArray)null);
            for (int i = 0; kids != null && i < kids.Length; i++)
                pairs.AddRange(Pairs(((PDFCosObject)kids[i]).Dictionary));
            PDFArray names = node.GetValue("/Names", (PDFArray)null);
            for (int i = 0; names != null && i < names.Length; i++)
                pairs.Add(names[i]);
            return pairs;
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

        /// <summary>
        /// Wraps a JavaScript action read from a name tree under its name.
        /// </summary>
        internal PDFJavaScript(string name, PDFCosObject scriptObject)
        {
            this.name = name;
            this.scriptObject = scriptObject;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The script's text (/JS).
        /// </summary>
        public string Script
        {
            get { return scriptObject.Dictionary.GetValue("/JS", (string)null); }
            set { scriptObject.Dictionary.SetString("/JS", value); }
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
