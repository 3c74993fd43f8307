using System.Collections;
using GARSALIX.Components.PDF4NET.Security;
using System.Collections.Generic;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Represents null PDF object.
	/// </summary>
	public class PDFNull:PDFObject
	{
		/// <summary>
		/// Creates instance of the <see cref="PDFNull"/> object.
		/// </summary>
		public PDFNull()
		{
		}

		/// <summary>
		/// Retrieves string representation of the null object ("null").
		/// </summary>
		/// <returns>"null" string.</returns>
		public override string ToString()
		{
			return "null";
		}


		/// <summary>
		/// Always 4, the length of "null".
		/// </summary>
		internal override long EstimateSize(Dictionary<PDFObject, bool> parents)
		{
			return 4;
		}

		internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
		{
			WriteValueToStream(encryptor.DestinationStream, this.ToString());
		}

		protected internal override PDFObject CloneObject(Hashtable cloningCache)
		{
			return new PDFNull();
		}

		/// <summary>
		/// Any two PDFNull instances match each other.
		/// </summary>
		protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
		{
			PDFNull o = objectToMatch as PDFNull;

			return o != null;
		}
	}

}
