using System.Collections;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Boolean Cos object: true or false.
    /// </summary>
    public class PDFBoolean : PDFObject
    {
        private bool value;

        public PDFBoolean()
        {
        }

        public PDFBoolean(bool value)
        {
            this.value = value;
        }

        public bool Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override string ToString()
        {
            return value ? "true" : "false";
        }

        internal override void Save(PDFSaveSession session, PDFSecurityManager securityManager, long parentObjectId)
        {
            WriteValueToStream(session.DestinationStream, this.ToString());
        }

        protected internal override PDFObject CloneObject(Hashtable cloningCache)
        {
            return new PDFBoolean(value);
        }

        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFBoolean other = objectToMatch as PDFBoolean;
            return other != null && other.Value == value;
        }
    }
}
