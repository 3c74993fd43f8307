using System.Collections;
using System.Collections.Generic;
using System.IO;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Base of every Cos value (name, number, string, array, dictionary, indirect object).
    /// </summary>
    public abstract class PDFObject
    {
        /// <summary>
        /// Id of the save session that last wrote this object and its xref row.
        /// </summary>
        private int savedSessionID = -1;
        private int xrefSessionID = -1;

        internal bool IsObjectSaved(int sessionID)
        {
            return savedSessionID == sessionID;
        }

        internal bool IsXrefSaved(int sessionID)
        {
            return xrefSessionID == sessionID;
        }

        /// <summary>
        /// Writes the value; the base records that this session wrote it.
        /// </summary>
        internal virtual void Save(PDFSaveSession session, PDFSecurityManager securityManager, long originalObjectNumber)
        {
            savedSessionID = session.SessionID;
        }

        internal virtual void SaveXref(PDFSaveSession session)
        {
            xrefSessionID = session.SessionID;
        }

        internal virtual long EstimateSize(Dictionary<PDFObject, bool> processedObjects)
        {
            string text = this.ToString();
            return text == null ? 0 : text.Length;
        }

        internal virtual void Close()
        {
        }

        internal virtual PDFObject Copy()
        {
            return this.CloneObject(new Hashtable());
        }

        protected internal abstract PDFObject CloneObject(Hashtable cloningCache);

        protected internal virtual bool IsLogicalMatch(PDFObject objectToMatch)
        {
            return object.ReferenceEquals(this, objectToMatch);
        }

        internal void WriteValueToStream(Stream stream, string value)
        {
            byte[] buffer = PdfTextHelper.ToBytes(value);
            stream.Write(buffer, 0, buffer.Length);
        }
    }
}
