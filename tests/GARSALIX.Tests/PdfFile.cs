/*
 * Parses the bytes of a saved PDF the way a reader would. It follows the last startxref to one
 * xref subsection, records the offsets of in-use objects, then reads the trailer dictionary.
 * Object seeks to a recorded offset, checks the "N 0 obj" header and parses one value with the
 * same recursive reader, attaching a stream body sized by its direct /Length. Every reader shares
 * the single cursor pos, so each call leaves pos just past what it read. Resolve and Dict walk
 * references, and Inflate and Text decode stream data and string bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GARSALIX.Tests
{
    /// <summary>
    /// Reads back a written PDF the way a viewer starts: startxref, the xref table, the trailer,
    /// then each object at its xref offset. Values: Dictionary&lt;string, object&gt;, List&lt;object&gt;,
    /// Name, double, bool, null, byte[] (strings) and Ref.
    /// </summary>
    internal class PdfFile
    {
        /// <summary>
        /// The leading slash is kept, so names compare as "/Length", "/Type0" and so on, both as
        /// dictionary keys and as values.
        /// </summary>
        internal class Name { public string Value; public override string ToString() { return Value; } }
        internal class Ref { public int Number; }
        /// <summary>
        /// Data holds the bytes between stream and endstream exactly as written, so they are still
        /// encrypted or compressed.
        /// </summary>
        internal class Stream { public Dictionary<string, object> Dictionary; public byte[] Data; }

        private readonly byte[] data;
        /// <summary>
        /// Only entries marked 'n' are stored, so a free object number throws KeyNotFoundException
        /// in Object.
        /// </summary>
        internal readonly Dictionary<int, long> Offsets = new Dictionary<int, long>();
        internal Dictionary<string, object> Trailer;

        internal PdfFile(byte[] data)
        {
            this.data = data;
            // Code page 28591 maps each byte to exactly one char, so indexes in text are byte
            // offsets into data.
            string text = Encoding.GetEncoding(28591).GetString(data);
            int start = text.LastIndexOf("startxref", StringComparison.Ordinal);
            // 9 is the length of "startxref"; the first line after it is the offset, e.g.
            // "startxref\n1234\n%%EOF" gives 1234.
            int xref = int.Parse(text.Substring(start + 9).Trim().Split('\n')[0], CultureInfo.InvariantCulture);
            if (!text.Substring(xref).StartsWith("xref\n", StringComparison.Ordinal))
                throw new FormatException("startxref does not point at the xref table");
            string[] lines = text.Substring(xref).Split('\n');
            // Only the first subsection header, "first count", is read; rows of any later
            // subsection are not parsed.
            string[] section = lines[1].Split(' ');
            int first = int.Parse(section[0]), count = int.Parse(section[1]);
            for (int i = 0; i < count; i++)
            {
                string row = lines[2 + i];
                // Each xref entry is 20 bytes ending in " \n"; Split drops the '\n', leaving 19
                // chars with a space at index 18 and the type letter at 17.
                if (row.Length != 19 || row[18] != ' ')
                    throw new FormatException("xref row is not 20 bytes: " + row);
                if (row[17] == 'n')
                    Offsets[first + i] = long.Parse(row.Substring(0, 10), CultureInfo.InvariantCulture);
            }
            int trailer = text.IndexOf("trailer", xref, StringComparison.Ordinal);
            // 7 skips the word "trailer" so ReadValue starts at the dictionary.
            pos = trailer + 7;
            Trailer = (Dictionary<string, object>)ReadValue();
        }

        internal object Object(int number)
        {
            pos = (int)Offsets[number];
            // Only generation 0 is accepted, matching the "0 R" references ReadValue recognises.
            string header = number.ToString(CultureInfo.InvariantCulture) + " 0 obj";
            if (Encoding.ASCII.GetString(data, pos, header.Length) != header)
                throw new FormatException("xref offset of " + number + " does not point at its object");
            pos += header.Length;
            object value = ReadValue();
            SkipSpace();
            if (Matches("stream"))
            {
                pos += 6;
                // One CR and/or one LF after the stream keyword belongs to the keyword, not to the
                // data.
                if (data[pos] == '\r') pos++;
                if (data[pos] == '\n') pos++;
                Dictionary<string, object> dictionary = (Dictionary<string, object>)value;
                // /Length must be a direct number here; a reference in its place would fail the
                // cast.
                int length = (int)(double)dictionary["/Length"];
                byte[] bytes = new byte[length];
                Array.Copy(data, pos, bytes, 0, length);
                pos += length;
                SkipSpace();
                if (!Matches("endstream"))
                    throw new FormatException("/Length of " + number + " does not end at endstream");
                pos += 9;
                value = new Stream { Dictionary = dictionary, Data = bytes };
            }
            SkipSpace();
            if (!Matches("endobj"))
                throw new FormatException("object " + number + " has no endobj");
            return value;
        }

        /// <summary>Follows a reference; other values come back as they are.</summary>
        internal object Resolve(object value)
        {
            Ref reference = value as Ref;
            // Every call re-parses from the bytes, so two resolutions of one reference give
            // separate instances.
            return reference != null ? Object(reference.Number) : value;
        }

        internal Dictionary<string, object> Dict(object value)
        {
            object resolved = Resolve(value);
            Stream stream = resolved as Stream;
            // A stream yields its dictionary; anything else must already be a dictionary or the
            // cast throws.
            return stream != null ? stream.Dictionary : (Dictionary<string, object>)resolved;
        }

        internal static byte[] Inflate(byte[] zlib)
        {
            using (MemoryStream output = new MemoryStream())
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(zlib, 2, zlib.Length - 2), CompressionMode.Decompress))
            {
                inflate.CopyTo(output);
                return output.ToArray();
            }
        }

        internal static string Text(object value)
        {
            byte[] bytes = (byte[])value;
            // A FE FF prefix marks UTF-16BE text, which is how characters outside code page 1252,
            // such as Hangul, come back.
            if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
                return Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
            return Encoding.GetEncoding(1252).GetString(bytes);
        }

        private int pos;

        private bool Matches(string word)
        {
            // The length check keeps a probe near the end of data from reading past it.
            return pos + word.Length <= data.Length && Encoding.ASCII.GetString(data, pos, word.Length) == word;
        }

        private void SkipSpace()
        {
            while (pos < data.Length && (data[pos] == ' ' || data[pos] == '\n' || data[pos] == '\r' || data[pos] == '\t'))
                pos++;
        }

        private string Token()
        {
            int start = pos;
            // Stops at any delimiter or whitespace, so it returns an empty string when pos already
            // sits on one.
            while (pos < data.Length && "[]<>()/ \n\r\t".IndexOf((char)data[pos]) < 0)
                pos++;
            return Encoding.ASCII.GetString(data, start, pos - start);
        }

        internal object ReadValue()
        {
            SkipSpace();
            char c = (char)data[pos];
            // Tested before the single '<' case so that "<<" is not mistaken for a hex string.
            if (Matches("<<"))
            {
                pos += 2;
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                while (true)
                {
                    SkipSpace();
                    if (Matches(">>")) { pos += 2; return dictionary; }
                    // Keys must parse as names; any other value fails the cast.
                    string key = ((Name)ReadValue()).Value;
                    dictionary[key] = ReadValue();
                }
            }
            if (c == '[')
            {
                pos++;
                List<object> array = new List<object>();
                while (true)
                {
                    SkipSpace();
                    if (data[pos] == ']') { pos++; return array; }
                    array.Add(ReadValue());
                }
            }
            if (c == '/') { pos++; return new Name { Value = "/" + Token() }; }
            if (c == '(') return ReadLiteral();
            if (c == '<')
            {
                // The hex string runs to the next '>', and each pair of digits becomes one byte.
                int end = Array.IndexOf(data, (byte)'>', pos);
                string hex = Encoding.ASCII.GetString(data, pos + 1, end - pos - 1);
                pos = end + 1;
                byte[] bytes = new byte[hex.Length / 2];
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                return bytes;
            }
            string token = Token();
            if (token == "true" || token == "false") return token == "true";
            if (token == "null") return null;
            // A bare token that is not true, false or null must parse as a number.
            double number = double.Parse(token, CultureInfo.InvariantCulture);
            int save = pos;
            SkipSpace();
            string generation = Token();
            SkipSpace();
            // Looks ahead for "0 R": "12 0 R" gives Ref 12, while in "[1 2]" the token after 1 is
            // "2", so pos is restored and 1 stays a number.
            if (generation == "0" && pos < data.Length && data[pos] == 'R')
            {
                pos++;
                return new Ref { Number = (int)number };
            }
            pos = save;
            return number;
        }

        private byte[] ReadLiteral()
        {
            MemoryStream bytes = new MemoryStream();
            int depth = 0;
            // Skips the opening parenthesis, which is not part of the string.
            pos++;
            while (true)
            {
                byte b = data[pos++];
                if (b == '\\')
                {
                    byte e = data[pos++];
                    int index = "nrtbf".IndexOf((char)e);
                    // \n, \r, \t, \b and \f map to their control bytes; any other escaped byte,
                    // such as \( or \\, is kept as itself.
                    bytes.WriteByte(index >= 0 ? (byte)"\n\r\t\b\f"[index] : e);
                    continue;
                }
                if (b == '(') depth++;
                // Unescaped inner parentheses are counted and kept, so only the ')' that balances
                // the opening one ends the string.
                if (b == ')' && depth-- == 0)
                    return bytes.ToArray();
                bytes.WriteByte(b);
            }
        }
    }
}
