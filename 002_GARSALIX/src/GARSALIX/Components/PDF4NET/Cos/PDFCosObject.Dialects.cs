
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
    /// Text as the body of a PDF name: its UTF-8 bytes, with #xx for delimiters, white space, '#'
    /// and bytes above 127 (the name escaping of PDFUtilities). Portfolio attribute keys use it.
    /// </summary>
    internal class PDFNameEncoder : PDFUtilities
    {
        internal static string Encode(string name)
        {
            return EscapeName(PdfTextHelper.ToLatinString(System.Text.Encoding.UTF8.GetBytes(name)));
        }

        internal static string Decode(string name)
        {
            return System.Text.Encoding.UTF8.GetString(PdfTextHelper.ToBytes(UnescapeName(name)));
        }
    }

    /// <summary>
    /// PDFNameEncoder under the name the portfolio schema and sort keys use, so that schema,
    /// sort and attribute (/CI) keys of one field agree.
    /// </summary>
    internal class PDFTextObject
    {
        internal static string UnicodeToHex(string text)
        {
            return PDFNameEncoder.Encode(text);
        }

        internal static string HexToUnicode(string hex)
        {
            return PDFNameEncoder.Decode(hex);
        }
    }
}
