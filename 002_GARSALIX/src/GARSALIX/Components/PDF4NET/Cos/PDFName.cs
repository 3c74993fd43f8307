using System;
using System.Collections;
using GARSALIX.Components.PDF4NET.Security;
using System.Collections.Generic;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Represents the PDF Name object.
	/// </summary>
	public partial class PDFName : PDFObject
	{
		private string _value;

		/// <summary>
		/// Creates instance of the <see cref="PDFName"/> object.
		/// </summary>
		public PDFName()
		{
		}

		/// <summary>
		/// Creates instance of the <see cref="PDFName"/> object and initializes it with the given name.
		/// </summary>
		/// <param name="value">Name to be set into the object.</param>
		public PDFName(string value)
		{
			this.Value = value;
		}

		/// <summary>
		/// Name value. Value must start with '/' character, must not be null or empty.
		/// </summary>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				// A Name must be non-null and start with '/'. Because of this, a PDFName created
				// with the default constructor keeps a null value until Value is assigned.
				if (value == null || value.Length == 0)
					throw new InvalidPDFValueException("Value property cannot be null or empty.");
				if (!value.StartsWith("/"))
					throw new InvalidPDFValueException("Value property must start with /.");
				_value = value;
			}
		}

		/// <summary>
		/// Retrieves the Name value as string.
		/// </summary>
		/// <returns>Name value as string.</returns>
		public override string ToString()
		{
			return _value;
		}


		/// <summary>
		/// Throws NullReferenceException if Value has never been set.
		/// </summary>
		internal override long EstimateSize(Dictionary<PDFObject, bool> parents)
		{
			return _value.Length;
		}

		internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
		{
			WriteValueToStream(encryptor.DestinationStream, this.ToString());
		}

		protected internal override PDFObject CloneObject(Hashtable cloningCache)
		{
			PDFName rvName = new PDFName();
			rvName.Value = Value;
			return rvName;
		}

		protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
		{
			PDFName o = objectToMatch as PDFName;
			if (o == null)
				return false;

			return o.Value == this.Value;
		}

		internal override PDFObject Copy()
		{
			return new PDFName(_value);
		}

	}
}
