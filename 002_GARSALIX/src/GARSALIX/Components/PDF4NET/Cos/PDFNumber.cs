using System;
using System.Collections;
using GARSALIX.Components.PDF4NET.Security;
using System.Globalization;
using System.Collections.Generic;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// PDFNumber represents the numerical type in PDF document.
	/// </summary>
	public class PDFNumber : PDFObject
	{
		private double _value;

		/// <summary>
		/// Creates instance of the <see cref="PDFNumber"/> object.
		/// </summary>
		public PDFNumber()
		{
		}

		/// <summary>
		/// Creates instance of the <see cref="PDFNumber"/> object and initializes it with the given double value.
		/// </summary>
		/// <param name="_value">Double value to be set to the object.</param>
		public PDFNumber(double _value)
		{
			this._value = _value;
		}

		/// <summary>
		/// Numeric value
		/// </summary>
		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// Create string representation of the numeric value.
		/// </summary>
		/// <returns>String representation of the numeric value.</returns>
		public override string ToString()
		{
			// At most nine decimal places, with no exponent and the invariant decimal point. For
			// example, 1.5 is written as "1.5", 2.0 as "2", and 0.1234567891 as "0.123456789".
			return this.Value.ToString("0.#########", CultureInfo.InvariantCulture);
		}

		internal override long EstimateSize(Dictionary<PDFObject, bool> parents)
		{
			return this.ToString().Length;
		}

		internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
		{
			WriteValueToStream(encryptor.DestinationStream, this.ToString());
		}

		protected internal override PDFObject CloneObject(Hashtable cloningCache)
		{
			PDFNumber rvPDFNumber = new PDFNumber();
			rvPDFNumber.Value = this.Value;

			return rvPDFNumber;
		}

		protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
		{
			PDFNumber p = objectToMatch as PDFNumber;
			if (p == null)
				return false;

			// Compares exactly with ==. Two values that differ only beyond nine decimals do not
			// match even though they are written the same.
			return p.Value == Value;
		}

		internal override PDFObject Copy()
		{
			return new PDFNumber(_value);
		}
	}

}
