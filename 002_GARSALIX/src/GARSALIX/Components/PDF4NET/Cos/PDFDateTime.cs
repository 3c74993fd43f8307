/*
 * Wraps a DateTime and writes it as a PDF date. ToString builds the text "D:" followed by the date
 * digits and the local UTC offset. Save encodes that text, encrypts it, and writes it as a literal
 * string in parentheses with special bytes escaped.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Represents a date time.
	/// </summary>
	public class PDFDateTime : PDFObject
	{		
		#region Instance Variables
        /// <summary>
        /// Holds DateTime.MinValue when the parameterless constructor is used.
        /// </summary>
        private DateTime m_dateTime;
		#endregion Instance Variables

		#region Constructors
        
		/// <summary>
		/// Constructs a new instance of the <see cref="PDFDateTime"/> class.
		/// </summary>
		public PDFDateTime()
		{}

        /// <summary>
		/// Constructs a new instance of the <see cref="PDFDateTime"/> class.
		/// </summary>
        /// <param name="value">The <see cref="DateTime"/> value for this object.</param>
		public PDFDateTime(DateTime value)
		{
			this.m_dateTime = value;
		}
		#endregion Constructors
		#region Properties
		
		/// <summary>
		/// The <see cref="DateTime"/> value for this object.
		/// </summary>
		public DateTime Value
		{
			get { return this.m_dateTime; }
            set { this.m_dateTime = value; }
		}
		#endregion Properties
		#region Methods
        
		/// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="PDFDateTime"/>.
		/// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="PDFDateTime"/>.</returns>
        public override string ToString()
		{
			// Fourteen digits, year through second, taken from the stored value as it is.
			// Invariant culture keeps the digits independent of the current culture.
			string dateTime = "D:" + this.m_dateTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			
			// The offset comes from the machine's current time zone for that instant, not from
			// anything stored in this object.
			TimeSpan timeSpan = System.TimeZone.CurrentTimeZone.GetUtcOffset(this.m_dateTime);
			// The sign comes from Ticks rather than Hours, so an offset of minus 30 minutes, where
			// Hours is 0, still prints "-". Example: an offset of -5:30 gives Hours -5 and Minutes
			// -30, which become "-05'30'".
			string sign = (timeSpan.Ticks < 0 ? "-" : "+");

			int hours = (timeSpan.Hours < 0 ? -timeSpan.Hours : timeSpan.Hours );
			int minutes = (timeSpan.Minutes < 0 ? -timeSpan.Minutes : timeSpan.Minutes );

            dateTime = 
				dateTime + sign + hours.ToString("00", CultureInfo.InvariantCulture) + "'" + minutes.ToString("00", CultureInfo.InvariantCulture) + "'";

            return dateTime;
		}
		#endregion Methods

        internal override void Save(PDFSaveSession session, PDFSecurityManager securityManager, long originalObjectNumber)
        {
            string message = this.ToString();
            
            byte[] buffer = PDFEncoding.GetBytes(message);
            // The date text is encrypted with the object number passed in and generation 0.
            buffer = PDFUtilities.EncryptData(securityManager, (int)originalObjectNumber, 0, buffer);

            session.DestinationStream.WriteByte((byte)'(');
            
            // Escaping happens after encryption, so encrypted bytes that equal a parenthesis, a
            // backslash or one of the listed control characters cannot end or break the literal
            // string.
            for (int i = 0; i < buffer.Length; i++)
            {
                if (buffer[i] == (byte)'\n')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'n');
                }
                else if (buffer[i] == (byte)'\r')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'r');
                }
                else if (buffer[i] == (byte)'\t')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'t');
                }
                else if (buffer[i] == (byte)'\b')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'b');
                }
                else if (buffer[i] == (byte)'\f')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'f');
                }
                else if (buffer[i] == (byte)'\\')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'\\');
                }
                else if (buffer[i] == (byte)'(')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)'(');
                }
                else if (buffer[i] == (byte)')')
                {
                    session.DestinationStream.WriteByte((byte)'\\');
                    session.DestinationStream.WriteByte((byte)')');
                }
                else
                {
                    session.DestinationStream.WriteByte(buffer[i]);
                }
            }

            session.DestinationStream.WriteByte((byte)')');

            return;

        }

        /// <summary>
        /// cloningCache is not used, so every call copies the value into a new instance.
        /// </summary>
        protected internal override PDFObject CloneObject(Hashtable cloningCache)
        {
            PDFDateTime cos = new PDFDateTime();
            cos.Value = this.Value;
            
            return cos;
        }

        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFDateTime cos = objectToMatch as PDFDateTime;
            if (cos == null)
                return false;

            // DateTime equality compares ticks only, so values that differ only in Kind still
            // match.
            return cos.Value == this.Value;
        }

        internal override PDFObject Copy()
        {
            return new PDFDateTime(this.m_dateTime);
        }
    }
}
