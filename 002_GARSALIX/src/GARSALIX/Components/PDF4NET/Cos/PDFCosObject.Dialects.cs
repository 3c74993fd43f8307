using PDFSaveSession = GARSALIX.Components.PDF4NET.Cos.pdf4net_symbol021;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Cos members under the other names the files call them by.
    /// </summary>
    public partial class PDFCosObject
    {
        /// <summary>Numbers this object and what it reaches (AssignObjects).</summary>
        internal long AssignRefID(PDFSaveSession session, long objectID)
        {
            return AssignObjects(session, objectID);
        }

        /// <summary>Writes this object's cross-reference row (SaveXref).</summary>
        internal void Save(PDFSaveSession session)
        {
            SaveXref(session);
        }
    }

    public partial class PDFString
    {
        internal object Data
        {
            get { return this.Value; }
        }
    }

    public partial class PDFHexString
    {
        /// <summary>The bytes as a hex string literal, &lt;0A1B...&gt;.</summary>
        internal static string FromBytes(byte[] data)
        {
            return PdfTextHelper.ToHexString(data);
        }
    }

    /// <summary>
    /// Name escaping of PDFUtilities (#xx for delimiters, white space, '#' and bytes above 127)
    /// under the name the portfolio attributes use.
    /// </summary>
    internal class PDFNameEncoder : PDFUtilities
    {
        internal static string Encode(string name)
        {
            return EscapeName(name);
        }

        internal static string Decode(string name)
        {
            return UnescapeName(name);
        }
    }

    /// <summary>
    /// Text written as hex digits of its UTF-16BE code units, as portfolio keys use it.
    /// </summary>
    internal class PDFTextObject
    {
        internal static string UnicodeToHex(string text)
        {
            return PdfTextHelper.ToHex(System.Text.Encoding.BigEndianUnicode.GetBytes(text));
        }

        internal static string HexToUnicode(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = System.Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return System.Text.Encoding.BigEndianUnicode.GetString(data);
        }
    }
}
