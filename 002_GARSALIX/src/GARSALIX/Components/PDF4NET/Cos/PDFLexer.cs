/*
 * Static helpers that classify and parse raw PDF bytes: whitespace and delimiter tests, parsing of
 * bracketed number lists into arrays and rectangles, a token classifier, and a number reader.
 * GetTokenType and ParseNumber both skip leading whitespace with IsWhiteSpace and end a token at
 * whitespace or an IsDelimiter byte, so they agree on where a number stops. GetTokenType calls
 * itself to look ahead up to two tokens, which separates a plain number from a "4 0 R" reference
 * or a "12 0 obj" header. A number that cannot be parsed goes through ThrowParseError, which
 * raises PDFParserException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using GARSALIX.Components.PDF4NET.Security;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;
namespace GARSALIX.Components.PDF4NET.Cos
{
internal class PDFLexer
{
                /// <summary>
                /// Protected, so instances can only be made by subclasses; every member shown is
                /// static.
                /// </summary>
                protected PDFLexer()
                {
                }
        /// <summary>
        /// Treats exactly six byte values as whitespace, including the null byte 0x00.
        /// </summary>
        internal static bool IsWhiteSpace(byte value)
        {
            switch (value)
            {
                case 0x00:  /* Null */
                case 0x09:  /* Tab */
                case 0x0A:  /* Line Feed */
                case 0x0C:  /* Form Feed */
                case 0x0D:  /* Carriage Return */
                case 0x20:  /* Space */
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Bytes that end a number token in GetTokenType and ParseNumber even when no whitespace
        /// comes first; '%' is not among them.
        /// </summary>
        internal static bool IsDelimiter(byte value)
        {
            return (value == '(' ||			// Opening parenthesis for text string
                value == ')' ||			// Closing parenthesis for text string
                value == '<' ||			// Begin dictionary
                value == '>' ||			// End dictionary
                value == '[' ||			// Array start
                value == ']' ||			// Array end
                value == '{' ||			// Postscript function start
                value == '}' ||			// Postscript function end
                value == '/');			// Name start
        }

        /// <summary>
        /// Splits only on '[', space and ']', so "[0 0 612 792]" yields {0, 0, 612, 792}. Parsing
        /// uses the invariant culture, so '.' is the decimal separator in any locale, and a piece
        /// that is not a number makes float.Parse throw.
        /// </summary>
        internal static float[] ParseFloatArray(byte[] data)
        {
            string color = Encoding.ASCII.GetString(data, 0, data.Length);
            string[] floats = color.Split(new char[] { '[', ' ', ']' });
            List<float> result = new List<float>();
            for (int i = 0; i < floats.Length; ++i)
            {
                // Adjacent separators and the leading '[' produce empty pieces, and this check
                // skips them.
                if (floats[i].Trim() != "")
                    result.Add(float.Parse(floats[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Same splitting as ParseFloatArray, but a piece such as "1.5" makes int.Parse throw
        /// because only integer syntax is allowed.
        /// </summary>
        internal static int[] ParseIntArray(byte[] data)
        {
            string color = Encoding.ASCII.GetString(data, 0, data.Length);
            string[] floats = color.Split(new char[] { '[', ' ', ']' });
            List<int> result = new List<int>();
            for (int i = 0; i < floats.Length; ++i)
            {
                if (floats[i].Trim() != "")
                    result.Add(int.Parse(floats[i], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Values that are missing stay 0, and the pairs are then reordered so s1 &lt;= s3 and s2
        /// &lt;= s4, e.g. "[100 200 50 20]" gives s1=50, s2=20, s3=100, s4=200.
        /// </summary>
        internal static void ParseRectangle(byte[] data, out float s1, out float s2, out float s3, out float s4)
        {
            s1 = s2 = s3 = s4 = 0;
            float[] floats = ParseFloatArray(data);
            if (floats != null)
            {
                if (floats.Length > 0)
                    s1 = floats[0];
                if (floats.Length > 1)
                    s2 = floats[1];
                if (floats.Length > 2)
                    s3 = floats[2];
                if (floats.Length > 3)
                    s4 = floats[3];
            }
            float temp;
            // Swapping the corners means callers get the smaller x and y first, whichever corners
            // the data listed.
            if (s1 > s3)
            {
                temp = s1;
                s1 = s3;
                s3 = temp;
            }
            if (s2 > s4)
            {
                temp = s2;
                s2 = s4;
                s4 = temp;
            }
        }

        internal static PDFTokenType GetTokenType(byte[] buffer)
        {
            // Begins at the first byte with no numbers seen yet, so a lone "R" here is Invalid.
            return GetTokenType(buffer, 0, 0);
        }

        /// <summary>
        /// Classifies only by the first non-whitespace byte at startIndex; depth counts the numbers
        /// already read. For "4 0 R", depth 0 reads "4" and recurses, depth 1 reads "0" and
        /// recurses, and depth 2 sees 'R' and returns IndirectReference, which is passed back up.
        /// </summary>
        internal static PDFTokenType GetTokenType(byte[] buffer, int startIndex, int depth)
        {
            if (buffer == null)
            {
                return PDFTokenType.None;
            }

            int pos = startIndex;
            while (pos < buffer.Length && IsWhiteSpace(buffer[pos]))
                pos++;	// skip to the end of white spaces

            // A buffer that is all whitespace, or a startIndex at or past the end, gives None.
            if (pos >= buffer.Length)
            {
                return PDFTokenType.None;
            }

            PDFTokenType type = PDFTokenType.None;

            switch (buffer[pos])
            {
                case (byte)'#':
                    type = PDFTokenType.String;
                    break;
                case (byte)'(':
                    type = PDFTokenType.String;		// Start of literal string
                    break;
                case (byte)'[':
                    type = PDFTokenType.Array;
                    break;
                case (byte)'{':
                    type = PDFTokenType.PostscriptFunction;
                    break;
                case (byte)'/': /* Name */
                    type = PDFTokenType.Name;
                    break;
                // Only the four bytes "null" are compared; the byte after them is not examined.
                case (byte) 'n': /* null */
                    if (pos + 3 < buffer.Length && buffer[pos] == 'n' &&
                        buffer[pos + 1] == 'u' && buffer[pos + 2] == 'l' &&
                        buffer[pos + 3] == 'l')
                        type = PDFTokenType.Null;
                    else type = PDFTokenType.Invalid;
                    break;
                case (byte)'o': /* object */
                    if (pos + 2 < buffer.Length && buffer[pos] == 'o' &&
                        buffer[pos + 1] == 'b' && buffer[pos + 2] == 'j')
                        type = PDFTokenType.ObjectStart;
                    else type = PDFTokenType.Invalid;
                    break;
                // "<<" opens a dictionary and a single '<' a hex string; a '<' as the last byte
                // cannot be told apart and gives Invalid.
                case (byte)'<': /* start of dictionary or hex string */
                    if (pos + 1 < buffer.Length)
                    {
                        if (buffer[pos + 1] == '<')
                            type = PDFTokenType.Dictionary;
                        else type = PDFTokenType.String;
                    }
                    else type = PDFTokenType.Invalid;
                    break;
                case (byte)'%': /* comment */
                    type = PDFTokenType.Comment;
                    break;
                case (byte) 'R':
                case (byte) 'r': /* indirect reference */
                    // 'R' is a reference only after two numbers have been read, i.e. at depth 2.
                    if (depth == 2)
                        type = PDFTokenType.IndirectReference;
                    else type = PDFTokenType.Invalid;
                    break;
                // Uppercase 'T' and 'F' land here as well, but the checks below compare lowercase
                // bytes, so they end as Invalid.
                case (byte)'F':
                case (byte)'T':
                case (byte)'f':
                case (byte)'t':
                    {
                        bool isTrue = pos + 3 < buffer.Length && buffer[pos] == 't' &&
                            buffer[pos + 1] == 'r' && buffer[pos + 2] == 'u' && buffer[pos + 3] == 'e';
                        bool isFalse = pos + 4 < buffer.Length && buffer[pos] == 'f' &&
                            buffer[pos + 1] == 'a' && buffer[pos + 2] == 'l' && buffer[pos + 3] == 's' && buffer[pos + 4] == 'e';
                        // "true" and "trailer" share "tr" but differ at the third byte, so at most
                        // one of these flags is true.
                        bool isTrailer = pos + 6 < buffer.Length && buffer[pos] == 't' &&
                            buffer[pos + 1] == 'r' && buffer[pos + 2] == 'a' && buffer[pos + 3] == 'i' &&
                            buffer[pos + 4] == 'l' && buffer[pos + 5] == 'e' && buffer[pos + 6] == 'r';
                        if (isTrue || isFalse)
                            type = PDFTokenType.Boolean;
                        else if (isTrailer)
                            type = PDFTokenType.Trailer;
                        else type = PDFTokenType.Invalid;
                    }
                    break;
                case (byte)'e':
                    if (pos + 5 < buffer.Length && buffer[pos] == 'e' &&
                        buffer[pos + 1] == 'n' && buffer[pos + 2] == 'd' &&
                        buffer[pos + 3] == 'o' && buffer[pos + 4] == 'b' && buffer[pos + 5] == 'j')
                        type = PDFTokenType.ObjectEnd;
                    else type = PDFTokenType.Invalid;
                    break;

                default:
                    // A number must start with a digit, '-' or '.'; any other byte, such as '+',
                    // gives Invalid.
                    if ((buffer[pos] >= '0' && buffer[pos] <= '9') ||	// Start of a number
                        buffer[pos] == '-' ||
                        buffer[pos] == '.')
                    {
                        // number(real/integer) or references (e.g. 4 5 R) or object start (e.g. 12 65 obj)
                        while (pos < buffer.Length && !IsWhiteSpace(buffer[pos]) && !IsDelimiter(buffer[pos]))
                        {// find end of text
                            pos++;
                        }
                        // A token that runs to the end of the buffer or stops right at a
                        // delimiter, as "5" in "5]", cannot start a reference, so it is a Number.
                        if (pos == buffer.Length || IsDelimiter(buffer[pos]))
                        {
                            type = PDFTokenType.Number;
                        }
                        else if (depth < 2)
                        {
                            // The token stopped at whitespace, so the next token decides: if it is
                            // a number, a reference or "obj" that type is kept, and any other
                            // follower such as a name means this token is just a Number.
                            type = GetTokenType(buffer, pos, depth + 1);
                            if (type != PDFTokenType.Number && type != PDFTokenType.IndirectReference && type != PDFTokenType.ObjectStart)
                                type = PDFTokenType.Number;
                        }
                        else type = PDFTokenType.Number;
                    }
                    else type = PDFTokenType.Invalid;
                    break;
            }
            return type;
        }

        /// <summary>
        /// Returns the value and sets endIndex to the first byte after the number so the caller can
        /// continue there. For " 12.5/Name" from 0, whitespace is skipped to index 1, the scan
        /// stops at '/' at index 5, and the result is 12.5 with endIndex 5.
        /// </summary>
        internal static double ParseNumber(byte[] buffer, int startIndex, out int endIndex)
        {
            int pos = startIndex;
            while (pos < buffer.Length && IsWhiteSpace(buffer[pos]))
                pos++;	// skip to the end of white spaces

            endIndex = pos;
            while (endIndex < buffer.Length && !IsWhiteSpace(buffer[endIndex]) && !IsDelimiter(buffer[endIndex]))
                endIndex++;

            // If the token is empty, for instance when the first non-whitespace byte is a
            // delimiter, the empty string fails to parse and leads to a parse error.
            byte[] array = new byte[endIndex - pos];
            Array.Copy(buffer, pos, array, 0, array.Length);
            string str = Encoding.ASCII.GetString(array, 0, array.Length);
            double result = 0;
            try
            {
                result = double.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // Reports the caller's startIndex, not the position after the whitespace;
                // ThrowParseError always throws, so the 0 result is never returned from here.
                ThrowParseError("Can not parse numerical value.", buffer, startIndex);
            }
            return result;
        }

        /// <summary>
        /// Always throws. The message holds the error text, the whole buffer in Base64 and the
        /// start index on separate CRLF lines, so its size grows with the buffer.
        /// </summary>
        internal static void ThrowParseError(string errorText, byte[] buffer, int startIndex)
        {
            string binaryView = Convert.ToBase64String(buffer);
            string msg = String.Format(System.Globalization.CultureInfo.InvariantCulture, "\r\n{0}\r\nData: {1}\r\nStart: {2}",
                new object[] { errorText, binaryView, startIndex });

            throw new PDFParserException(msg);
        }
    }
}
