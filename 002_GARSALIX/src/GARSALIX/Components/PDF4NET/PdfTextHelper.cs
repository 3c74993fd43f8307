/*
 * Converts between .NET values and the byte and text forms used in PDF files. It formats and
 * parses PDF and XMP dates, encodes text as windows-1252 or as UTF-16BE with an FE FF mark,
 * decodes hex and literal string tokens with their escapes, and reads numbers and little-endian
 * integers from bytes. Every member is static and keeps no state. DecodeText reverses EncodeText,
 * and ToLatinString reverses ToBytes for characters up to 255. EncodeText relies on
 * RequiresUnicode to choose its encoding.
 */
using System;
using System.Globalization;
using System.Text;
using GARSALIX.Components.PDF4NET;

namespace GARSALIX.Components.PDF4NET
{
    internal class PdfTextHelper
    {
        internal PdfTextHelper()
        {
        }

        /// <summary>
        /// True when any character lies above 255 and so cannot be stored in one byte; null and
        /// empty strings give false.
        /// </summary>
        internal static bool RequiresUnicode(string text)
        {
            if (text == null)
            {
                return false;
            }
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 255)
                {
                    return true;
                }
            }
            return false;
        }

        internal static bool IsHexDigit(byte value)
        {
            // Matches the ASCII codes for '0'-'9', 'A'-'F' and 'a'-'f'.
            return value == 48 || value == 49 || value == 50 || value == 51 || value == 52 ||
                   value == 53 || value == 54 || value == 55 || value == 56 || value == 57 ||
                   value == 65 || value == 66 || value == 67 || value == 68 || value == 69 ||
                   value == 70 || value == 97 || value == 98 || value == 99 || value == 100 ||
                   value == 101 || value == 102;
        }

        /// <summary>
        /// Scans right to left, so each digit's place value is known without first finding the
        /// decimal point. Example "-12.5": 5 gives 5; '.' divides by 10 to give 0.5 and resets
        /// scale; 2 and 1 make 12.5; '-' negates to -12.5. An empty array gives 0.
        /// </summary>
        internal static double ParseNumber(byte[] data)
        {
            double value = 0;
            double scale = 1;
            for (int i = data.Length - 1; i >= 0; i--)
            {
                switch (data[i])
                {
                    // Line feed, carriage return and space are skipped, and the default branch
                    // ignores any other non-digit byte.
                    case 10:
                        continue;

                    case 13:
                        continue;

                    case 32:
                        continue;

                    case 46:
                        // The digits read so far were the fraction, so dividing by their scale
                        // moves them behind the point.
                        value /= scale;
                        scale = 1;
                        continue;

                    case 45:
                        // Negates everything accumulated so far, which is the whole number when
                        // the sign comes first.
                        value = -value;
                        continue;

                    case 48:
                        break;

                    case 49:
                        break;

                    case 50:
                        break;

                    case 51:
                        break;

                    case 52:
                        break;

                    case 53:
                        break;

                    case 54:
                        break;

                    case 55:
                        break;

                    case 56:
                        break;

                    case 57:
                        break;

                    default:
                        continue;
                }
                // Subtracting 48 turns an ASCII digit into its value, which is then weighted by
                // the current power of ten.
                value += (data[i] - 48)*scale;
                scale *= 10;
            }
            return value;
        }

        internal static int ReadInt16LittleEndian(byte[] data, int offset)
        {
            // Low byte first. The cast to short gives the signed result, so bytes FF FF read as
            // -1.
            return (short) (data[offset] + data[offset + 1]*256);
        }

        internal static int ReadInt32LittleEndian(byte[] data, int offset)
        {
            // Low byte first. In an unchecked context, a top byte of 128 or more wraps the sum to
            // the matching negative value.
            return data[offset] + data[offset + 1]*256 + data[offset + 2]*256*256 + data[offset + 3]*256*256*256;
        }

        internal static string FormatXmpDate(DateTime date)
        {
            // An unset date (MinValue) is replaced by the current local time.
            if (date == DateTime.MinValue)
            {
                date = DateTime.Now;
            }
            string result = date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            // The offset is the local zone's offset for this date, so daylight saving is
            // reflected.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(date);
            string sign = offset.Ticks < 0 ? "-" : "+";
            // TimeSpan components carry the sign, so both are made non-negative and the sign is
            // written once. Example: an offset of -5:30 produces "-05:30".
            int hours = offset.Hours < 0 ? -offset.Hours : offset.Hours;
            int minutes = offset.Minutes < 0 ? -offset.Minutes : offset.Minutes;
            result = string.Concat(new []
                                {
                                    result, sign, hours.ToString("00", CultureInfo.InvariantCulture), ":",
                                    minutes.ToString("00", CultureInfo.InvariantCulture)
                                });
            return result;
        }

        internal static string FormatPdfDate(DateTime date)
        {
            if (date == DateTime.MinValue)
            {
                date = DateTime.Now;
            }
            // PDF date form: D: plus 14 digits, then the offset written as +HH'mm'. An offset of
            // two hours produces "+02'00'".
            string result = "D:" + date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(date);
            string sign = offset.Ticks < 0 ? "-" : "+";
            int hours = offset.Hours < 0 ? -offset.Hours : offset.Hours;
            int minutes = offset.Minutes < 0 ? -offset.Minutes : offset.Minutes;
            result = string.Concat(new[]
                                {
                                    result, sign, hours.ToString("00", CultureInfo.InvariantCulture), "'",
                                    minutes.ToString("00", CultureInfo.InvariantCulture), "'"
                                });
            return result;
        }

        internal static DateTime ParsePdfDate(string text)
        {
            // MinValue is returned for null or empty input and when ParseExact fails.
            DateTime result = DateTime.MinValue;
            if (text != "" && text != null)
            {
                if (text.StartsWith("D:"))
                {
                    text = text.Substring(2);
                }
                // Everything from the first '+', '-' or 'Z' is the zone part. The part before it
                // must be exactly 14 digits for ParseExact.
                int zoneStart = text.IndexOfAny(new[] {'+', '-', 'Z'});
                string zone = "";
                if (zoneStart != -1)
                {
                    zone = text.Substring(zoneStart);
                    text = text.Substring(0, zoneStart);
                }
                int sign = 1;
                if (zone.Length > 0 && !zone.StartsWith("Z"))
                {
                    if (zone.StartsWith("-"))
                    {
                        sign = -1;
                    }
                    // Drops the sign and the apostrophes, so "+05'30'" becomes "0530".
                    zone = zone.Substring(1);
                    zone = zone.Replace("'", "");
                }
                else
                {
                    // 'Z' or no zone at all is taken as a zero offset.
                    zone = "0000";
                }
                try
                {
                    result = DateTime.ParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    int hours = sign*int.Parse(zone.Substring(0, 2));
                    int minutes = sign*int.Parse(zone.Substring(2, 2));
                    // Subtracting the signed offset converts to UTC. Example: "-05'30'" gives
                    // hours -5 and minutes -30, so 5 hours 30 minutes are added.
                    result = result.AddHours(-hours);
                    result = result.AddMinutes(-minutes);
                    // ParseExact returns an Unspecified Kind, which ToLocalTime treats as UTC.
                    result = result.ToLocalTime();
                }
                catch
                {
                }
            }
            return result;
        }

        internal static string ToHex(byte[] data)
        {
            return ToHex(data, 0, data.Length);
        }

        internal static string ToHex(byte[] data, int start, int end)
        {
            // Writes two uppercase hex digits per byte, from start up to but not including end.
            StringBuilder builder = new StringBuilder();
            for (int i = start; i < end; i++)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", data[i]);
            }
            return builder.ToString();
        }

        internal static string ToHexString(byte[] data)
        {
            return ToHexString(data, 0, data.Length);
        }

        internal static string ToHexString(byte[] data, int start, int end)
        {
            StringBuilder builder = new StringBuilder();
            // The angle brackets form a PDF hexadecimal string token.
            builder.AppendFormat(CultureInfo.InvariantCulture, "<{0}>", ToHex(data, start, end));
            return builder.ToString();
        }

        internal static string DecodeText(byte[] data)
        {
            if (data != null)
            {
                if (data.Length >= 2)
                {
                    // FE FF marks UTF-16 big-endian and FF FE little-endian, and the two mark
                    // bytes are left out of the text. Anything else, including arrays shorter than
                    // two bytes, is read as windows-1252; null gives an empty string.
                    if (data[0] == 254 && data[1] == 255)
                    {
                        return Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
                    }
                    if (data[0] == 255 && data[1] == 254)
                    {
                        return Encoding.Unicode.GetString(data, 2, data.Length - 2);
                    }
                    return Encoding.GetEncoding("windows-1252").GetString(data, 0, data.Length);
                }
                return Encoding.GetEncoding("windows-1252").GetString(data, 0, data.Length);
            }
            return "";
        }

        internal static byte[] EncodeText(string text)
        {
            byte[] result = null;
            if (text != null)
            {
                if (RequiresUnicode(text))
                {
                    // Two bytes per UTF-16 code unit plus the FE FF mark, which lets DecodeText
                    // recognise the encoding.
                    result = new byte[text.Length*2 + 2];
                    result[0] = 254;
                    result[1] = 255;
                    Encoding.BigEndianUnicode.GetBytes(text, 0, text.Length, result, 2);
                }
                else
                {
                    // One byte per character; null input returns null.
                    result = new byte[text.Length];
                    Encoding encoding = Encoding.GetEncoding("windows-1252");
                    encoding.GetBytes(text, 0, text.Length, result, 0);
                }
            }
            return result;
        }

        internal static byte[] ToBytes(string text)
        {
            byte[] result = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                // Keeps only the low 8 bits of each character.
                result[i] = (byte) text[i];
            }
            return result;
        }

        internal static string ToLatinString(byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte becomes the character with the same code, 0 to 255.
                builder.Append((char) data[i]);
            }
            return builder.ToString();
        }

        internal static byte[] DecodeStringLiteral(byte[] data)
        {
            byte[] result = null;
            byte[] digits;
            int digitCount, i;
            byte high, low;
            int j;
            byte[] buffer;
            int pos, length, depth;
            int octalDigits;
            byte octalValue;
            int n;
            // A leading '<' (ASCII 60) marks a hex string; any other first byte is read as the
            // opening of a parenthesised literal.
            if (data[0] == 60)
            {
                digits = new byte[data.Length];
                digitCount = 0;
                for (i = 0; i < data.Length; i++)
                {
                    // Whitespace, delimiters and any other non-hex bytes are skipped.
                    if (IsHexDigit(data[i]))
                    {
                        digits[digitCount] = data[i];
                        digitCount++;
                    }
                }
                // An odd digit count is padded with '0', as PDF requires, so "<4A6>" decodes to 4A
                // 60.
                if (digitCount%2 == 1)
                {
                    digits[digitCount] = 48;
                    digitCount++;
                }
                result = new byte[digitCount/2];
                high = 0;
                low = 0;
                for (j = 0; j < digitCount/2; j++)
                {
                    char highChar = (char) digits[2*j];
                    high = byte.Parse(highChar.ToString(), NumberStyles.AllowHexSpecifier);
                    low = byte.Parse(((char) digits[2*j + 1]).ToString(), NumberStyles.AllowHexSpecifier);
                    result[j] = (byte) (high*16 + low);
                }
            }
            else
            {
                buffer = new byte[data.Length];
                // Starts after the opening parenthesis with nesting depth 1. length counts output
                // bytes and advances with pos on each pass, so escapes that consume extra input
                // advance pos, and escapes that output nothing step length back.
                pos = 1;
                length = 0;
                depth = 1;
                for (; pos < data.Length; pos++, length++)
                {
                    if (data[pos] == 92)
                    {
                        if (pos + 1 < data.Length)
                        {
                            // \(, \) and \\ output the escaped byte itself.
                            if (data[pos + 1] == 40 || data[pos + 1] == 41 || data[pos + 1] == 92)
                            {
                                pos++;
                                buffer[length] = data[pos];
                            }
                            else if (char.IsDigit((char) data[pos + 1]))
                            {
                                // Collects up to three octal digits after the backslash. Example
                                // \101: weights 64, 8 and 1 give 65.
                                octalDigits = pos + 2;
                                while (octalDigits < data.Length)
                                {
                                    if (char.IsDigit((char) data[octalDigits]) == false)
                                        break;
                                    if (data[octalDigits] < 48)
                                        break;
                                    if (data[octalDigits] > 55)
                                        break;
                                    if ((octalDigits - (pos + 2)) >= 2)
                                        break;
                                    octalDigits++;
                                }
                                octalDigits = octalDigits - (pos + 2) + 1;
                                octalValue = 0;
                                for (n = octalDigits; n > 0; n--)
                                {
                                    octalValue += (byte) ((data[pos + n] - 48)*(byte) Math.Pow(8, octalDigits - n));
                                }
                                pos += octalDigits;
                                buffer[length] = octalValue;
                            }
                            else if (data[pos + 1] == 13 || data[pos + 1] == 10)
                            {
                                // A backslash before CR, LF or CRLF continues the line: the break
                                // is consumed and nothing is output.
                                if (data[pos + 1] == 13 && pos + 2 <= data.Length - 1 &&
                                    data[pos + 2] == 10)
                                {
                                    pos++;
                                }
                                pos++;
                                length--;
                            }
                            else if (data[pos + 1] == 110 || data[pos + 1] == 114)
                            {
                                // \n and \r become line feed and carriage return.
                                buffer[length] = data[pos + 1] == 110 ? (byte) 10 : (byte) 13;
                                pos++;
                            }
                            else
                            {
                                char escape = (char) data[pos + 1];
                                switch (escape)
                                {
                                    case 'b':
                                        pos++;
                                        buffer[length] = 8;
                                        continue;

                                    case 'f':
                                        pos++;
                                        buffer[length] = 12;
                                        continue;

                                    default:
                                        if (escape == 't')
                                        {
                                            pos++;
                                            buffer[length] = 9;
                                        }
                                        else
                                        {
                                            // For any other escaped character the backslash is
                                            // dropped, and the character itself is copied on the
                                            // next pass.
                                            length--;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    else if (data[pos] == 40)
                    {
                        // Unescaped parentheses track nesting. The ')' that brings depth back to 0
                        // closes the string and is not copied.
                        depth++;
                        buffer[length] = data[pos];
                    }
                    else if (data[pos] == 41)
                    {
                        depth--;
                        if (depth == 0)
                        {
                            break;
                        }
                        buffer[length] = data[pos];
                    }
                    else
                    {
                        buffer[length] = data[pos];
                    }
                }
                // Copies out only the bytes written.
                result = new byte[length];
                Array.Copy(buffer, 0, result, 0, result.Length);
            }
            return result;
        }
    }
}
