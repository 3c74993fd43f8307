using System;
using GARSALIX.Components.PDF4NET.Security;
using System.Globalization;
using System.Collections;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Represents a PDF Object Reference.
	/// </summary>
	internal class PDFObjectReference : PDFObject
	{
		private long _refObjectId;
		private int _refSeqNo;

		/// <summary>
		/// Creates instance of the <see cref="PDFObjectReference"/> object.
		/// </summary>
		public PDFObjectReference()
		{
		}
		/// <summary>
		/// Creates instance of the <see cref="PDFObjectReference"/> object and initializes it with id of referenced object.
		/// </summary>
		public PDFObjectReference(int refObjectId, int refSeqNo)
		{
			_refObjectId = refObjectId;
			_refSeqNo = refSeqNo;
		}

		/// <summary>
		/// Reference for indirect object.
		/// </summary>
		public long RefObjectId
		{
			get
			{
				return _refObjectId;
			}
			set
			{
				_refObjectId = value;
			}
		}

		/// <summary>
		/// Generation number of the referenced object.
		/// </summary>
		public int RefSeqNo
		{
			get
			{
				return _refSeqNo;
			}
			set
			{
				_refSeqNo = value;
			}
		}

		/// <summary>
		/// Retrieves refence to the object string, for example "234 0 R" kind of string.
		/// </summary>
		/// <value>Object reference.</value>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", _refObjectId, _refSeqNo);
		}

		/// <summary>
		/// Reports the length of the text form. For example, "234 0 R" has length 7.
		/// </summary>
		internal override long EstimateSize(System.Collections.Generic.Dictionary<PDFObject, bool> parents)
		{
			return this.ToString().Length;
		}

		/// <summary>
		/// The reference is written as plain text and never passes through the security step.
		/// </summary>
		internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
		{
			WriteValueToStream(encryptor.DestinationStream, this.ToString());
		}

		protected internal override PDFObject CloneObject(Hashtable cloningCache)
		{
			PDFObjectReference rvObjRef = new PDFObjectReference();

			rvObjRef.RefObjectId = RefObjectId;
			rvObjRef.RefSeqNo = RefSeqNo;
			return rvObjRef;
		}

		protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
		{
			PDFObjectReference o = objectToMatch as PDFObjectReference;
			if (o == null)
				return false;

			return o.RefObjectId == this.RefObjectId
				&& o.RefSeqNo == this.RefSeqNo;
		}
	}
}
