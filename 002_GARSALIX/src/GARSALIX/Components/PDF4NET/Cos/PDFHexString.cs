using System;
using GARSALIX.Components.PDF4NET.Security;
using System.Collections;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Hex string is represented as text in PDF document.
	/// </summary>
	public partial class PDFHexString : PDFObject
	{
		private string _value;
		private byte[] _binaryValue;

		/// <summary>
		/// Creates instance of the <see cref="PDFHexString"/> object.
		/// </summary>
		public PDFHexString()
		{
		}

		/// <summary>
		/// Creates instance of the <see cref="PDFHexString"/> object and initializes it with the given string value.
		/// </summary>
		public PDFHexString(string value)
		{
			_value = value;
		}

		/// <remarks>To be used for encryption keys, etc when binary data is to be used instead of string.
		/// No cloning needed for this method at the moment since this property is being used only for encryption keys</remarks>
		internal PDFHexString(byte[] binaryValue)
		{
			_binaryValue = binaryValue;
		}

		/// <summary>
		/// Text value of the string.
		/// </summary>
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				_binaryValue = null;
			}
		}

		internal byte[] BinaryValue
		{
			get
			{
				return _binaryValue;
			}
			set
			{
				_binaryValue = value;
			}
		}

		/// <summary>
		/// Retrieves text value of the <see cref="PDFHexString"/> object and returns it as string.
		/// </summary>
		/// <returns>Text value of the <see cref="PDFHexString"/> object.</returns>
		public override string ToString()
		{
			return _value;
		}

		internal override void Save(PDFSaveSession encryptor, PDFSecurityManager securityManager, long parentObjectId)
		{
			// When binary content is set it takes priority over the text value. The text is still
			// encoded first.
			byte[] buff = PdfTextHelper.EncodeText(_value);
			if (_binaryValue != null)
				buff = _binaryValue;

			// Bytes are passed through the security step with this object's id and generation 0
			// before being hex encoded.
			buff = PDFUtilities.CryptData(securityManager, (int)parentObjectId, 0, buff);

			byte[] hexDigits = {(byte)'0',(byte)'1',(byte)'2',(byte)'3',(byte)'4',(byte)'5',(byte)'6',(byte)'7',(byte)'8',(byte)'9',(byte)'A',(byte)'B',(byte)'C',(byte)'D',(byte)'E',(byte)'F'};

			encryptor.DestinationStream.WriteByte((byte)'<');
			// Each byte becomes two uppercase hex digits, high nibble first. For example, 0x3C is
			// written as "3C", so the output length is 2n + 2 including the angle brackets.
			for (int i=0;i<buff.Length;i++)
			{
				encryptor.DestinationStream.WriteByte(hexDigits[((buff[i]>>4 ) & 0xF)]);
				encryptor.DestinationStream.WriteByte(hexDigits[( buff[i]      & 0xF)]);
			}
			encryptor.DestinationStream.WriteByte((byte)'>');
		}

		protected internal override PDFObject CloneObject(Hashtable cloningCache)
		{
			PDFHexString rvPDFString = new PDFHexString();
			if (this.BinaryValue != null)
			{
				byte[] newBinaryValue = new byte[this.BinaryValue.Length];
				Array.Copy(this.BinaryValue, newBinaryValue, newBinaryValue.Length);
				rvPDFString.BinaryValue = newBinaryValue;
			}
			// The Value setter clears BinaryValue, so the field is assigned directly to keep the
			// binary copy made just above.
			rvPDFString._value = this._value;
			return rvPDFString;
		}

	}
}
