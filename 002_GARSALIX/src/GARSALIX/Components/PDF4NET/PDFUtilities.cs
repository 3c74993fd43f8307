/*
 * Static helpers for reading and writing PDF data. They build the binary file header, undo the
 * stream filters named in a filter string (ASCII85, Flate, LZW), decode run-length and hex data,
 * reverse TIFF and PNG row predictors, compress with Flate, and route bytes through a security
 * manager for encryption or decryption. They also escape and unescape names, turn Latin-1 HTML
 * entities into characters, compare arrays and guess the character set of a string. ApplyFilters
 * chains the decoders in the order the filter string lists them. Predictor decoding is a separate
 * step that needs the image geometry as arguments. The only shared state is one static random
 * generator; no method depends on another having been called first.
 */
using System;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;
using SM = GARSALIX.Components.PDF4NET.Security;
using System.Reflection;
using System.Globalization;
using System.IO;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Filters;

namespace GARSALIX.Components.PDF4NET {
    internal partial class PDFUtilities {
        internal PDFUtilities() {
        }

        // workaround for random generator with sequence of same numbers
        private static System.Random random = new System.Random();

        /// <summary>
        /// Every call draws from the one static generator, so calls made in quick succession keep
        /// advancing a single sequence and never create a fresh generator; the result is a
        /// non-negative int.
        /// </summary>
        internal static int NextRandom() {
            return random.Next();
        }

        /// <summary>
        /// Builds a fixed 23-byte header: ten ASCII characters, eight fixed bytes at indexes 10 to
        /// 17, four bytes taken from the executing assembly's version, and a closing line feed.
        /// </summary>
        internal static byte[] CreateFileHeader(string version) {
            Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

            byte[] header = new byte[23];
            // Exactly ten characters are copied. A three-character version such as "1.7" gives
            // "%PDF-1.7\n%", which fills bytes 0 to 9 exactly. A shorter version makes GetBytes
            // throw, and a longer one pushes the trailing percent sign out of the copied range.
            Encoding.ASCII.GetBytes("%PDF-" + version + "\n" + "%", 0, 10, header, 0);
            header[10] = 208;
            header[11] = 196;
            header[12] = 198;
            header[13] = 180;
            header[14] = 206;
            header[15] = 197;

            header[16] = 212;
            header[17] = 160;

            // Each version part is offset by 128 and cast to byte. Major 2 gives 130; parts of 128
            // or more wrap modulo 256.
            header[18] = (byte)(128 + assemblyVersion.Major);
            header[19] = (byte)(128 + assemblyVersion.Minor);
            header[20] = (byte)(128 + assemblyVersion.Build);
            header[21] = (byte)(128 + assemblyVersion.Revision);

            // The line feed (10) ends the header line.
            header[22] = 10;

            return header;
        }

        /// <summary>
        /// Encoding.ASCII turns every character above 127 into '?', and no terminator or length is
        /// written. The text therefore has to be plain ASCII to survive unchanged.
        /// </summary>
        internal static void WriteString(Stream stream, string text) {
            byte[] c = Encoding.ASCII.GetBytes(text);
            stream.Write(c, 0, c.Length);
        }

        /// <summary>
        /// Gives the same result as string.IsNullOrEmpty.
        /// </summary>
        internal static bool IsNullOrEmpty(string value) {
            return value == null || value.Length == 0;
        }

        /// <summary>
        /// Reads length bytes from offset as an unsigned big-endian number: the last byte has
        /// weight 1 and each earlier byte has 256 times the weight of the next. For {1, 2}, i=1
        /// adds 2, then i=0 adds 1*256, giving 258. A length of more than four bytes overflows the
        /// int, and a length of zero returns 0.
        /// </summary>
        internal static int ReadInteger(byte[] data, int offset, int length) {
            int ret = 0;

            int multiplier = 1;
            for (int i = length - 1; i >= 0; i--) {
                ret += data[offset + i] * multiplier;
                multiplier *= 256;
            }

            return ret;
        }

        /// <summary>
        /// Writes the top count bytes of the low 32 bits of value, most significant first. With
        /// value 0x41424344 and count 2, it writes 0x41 then 0x42. A count outside 1 to 4 writes
        /// nothing. DecodeAscii85 relies on this to emit a partial final group.
        /// </summary>
        internal static void WriteHighBytes(MemoryStream stream, long value, int count) {
            switch (count) {
                case 4:
                    stream.WriteByte((byte)(value >> 24));
                    stream.WriteByte((byte)(value >> 16));
                    stream.WriteByte((byte)(value >> 8));
                    stream.WriteByte((byte)(value >> 0));
                    break;
                case 3:
                    stream.WriteByte((byte)(value >> 24));
                    stream.WriteByte((byte)(value >> 16));
                    stream.WriteByte((byte)(value >> 8));
                    break;
                case 2:
                    stream.WriteByte((byte)(value >> 24));
                    stream.WriteByte((byte)(value >> 16));
                    break;
                case 1:
                    stream.WriteByte((byte)(value >> 24));
                    break;
            }
        }

        /// <summary>
        /// Decodes ASCII85 text. Each group of five characters is a base-85 number whose low 32
        /// bits become four output bytes. A returns null for null input. Decoding stops at the end
        /// marker, and bad characters throw PDFParserException.
        /// </summary>
        internal static byte[] DecodeAscii85(byte[] data) {
            if (data == null) {
                return null;
            }

            // These are 85 to the powers 4 down to 0. The character at position count in the group
            // is multiplied by powers[count], so the first character of a group carries the
            // largest weight.
            long[] powers = new long[] { 52200625, 614125, 7225, 85, 1 };

            MemoryStream MemStream = new MemoryStream();
            long a = 0;
            int count = 0;
            bool endOfData = false;
            for (int i = 0; i < data.Length; i++) {

                int c = data[i];
                switch (c) {
                    // 'z' (122) stands for four zero bytes. It is accepted only when no group is
                    // partly read, because count must be 0.
                    case 122:
                        if (count != 0) {
                            throw new PDFParserException("z inside ASCII85 5bytes packet");
                        }

                        WriteHighBytes(MemStream, 0, 4);
                        break;

                    // '~' (126) counts as the end marker when it is the last byte or is followed
                    // by '>' (62); any other '~' throws.
                    case 126:
                        // eod
                        if (i == data.Length - 1 || (i + 1 < data.Length && data[i + 1] == 62)) {
                            // Flushes a partial group of n characters as n-1 bytes. The missing
                            // digits are treated as zero, and powers[n-1] is added to round up.
                            // With two leftover characters, count becomes 1, a gains 614125 and
                            // one byte is written.
                            if (count > 0) {
                                count--;
                                a += powers[count];
                                WriteHighBytes(MemStream, a, count);
                            }

                            // Setting the flag makes the loop stop right after this byte, so
                            // anything after the end marker is ignored.
                            endOfData = true;
                        } else {
                            throw new PDFParserException("~ without > in ASCII85 stream.");
                        }
                        break;

                    // whitespace
                    case 0:
                    // These whitespace codes are skipped anywhere, even inside a group, and leave
                    // count and a unchanged.
                    case 8:
                    case 9:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case 177:
                        break;

                    default:
                        // Characters '!' (33) to 'u' (117) are base-85 digits 0 to 84. Five '!'
                        // characters give 0, the same four zero bytes that 'z' produces.
                        if (c >= 33 && c <= 117) {
                            a += (c - 33) * powers[count];
                            count++;
                            // Once the fifth digit is added the group is complete, and its four
                            // bytes are written high byte first. The accumulator is then reset for
                            // the next group.
                            if (count == 5) {
                                WriteHighBytes(MemStream, a, 4);
                                count = 0;
                                a = 0;
                            }
                        }
                        else {
                            // Any other byte, including 'v' to 'y' and bytes above 127 other than
                            // 177, is rejected here.
                            throw new PDFParserException(string.Format("Bad character in ASCII85 stream: {0:c}", c));
                        }
                        break;
                }

                if (endOfData) {
                    break;
                }
            }

            // If the data ends without '~', a partly read group is not written. Only complete
            // groups reach the output.
            return MemStream.ToArray();
        }

        /// <summary>
        /// Decodes run-length data in which each length byte says how to read the bytes after it. A
        /// null input returns null, and the loop also ends early at a 128 byte.
        /// </summary>
        internal static byte[] DecodeRunLength(byte[] data) {
            if (data == null) {
                return null;
            }

            MemoryStream MemStream = new MemoryStream();
            for (int i = 0; i < data.Length; i++) {
                int replicateCount = data[i];
                // A length byte n from 0 to 127 means the next n+1 bytes are copied literally. i
                // then moves past them, so the loop's own i++ lands on the next length byte. If
                // fewer than n+1 bytes remain, Write throws.
                if (replicateCount < 128) {
                    MemStream.Write(data, i + 1, replicateCount + 1);
                    i = (i + replicateCount) + 1;
                }
                else if (replicateCount == 128) {
                    // eod
                    break;
                }
                else {
                    // A length byte n from 129 to 255 repeats the single byte after it 257-n
                    // times. For example, 253 followed by 65 writes 65 four times. If the data
                    // ends right after n, this read throws.
                    byte c = data[i + 1];

                    for (int j = 0; j < 257 - replicateCount; j++) {
                        MemStream.WriteByte(c);
                    }

                    i++;
                }
            }

            byte[] X = MemStream.ToArray();

            return X;
        }

        /// <summary>
        /// Decodes hex digits pairwise, first digit high. The bytes "4A" give 4*16+10 = 74. A null
        /// input returns null.
        /// </summary>
        internal static byte[] DecodeHex(byte[] data) {
            if (data == null) {
                return null;
            }

            // Integer division drops a trailing unpaired digit. Whitespace is not skipped, so it
            // is paired like any other byte.
            byte[] t = new byte[data.Length / 2];
            for (int n = 0; n < t.Length; n++) {
                t[n] = (byte)(HexDigitValue(data[2 * n]) * 16 + HexDigitValue(data[2 * n + 1]));
            }

            return t;
        }

        /// <summary>
        /// Maps '0'-'9', 'A'-'F' and 'a'-'f' to their values 0 to 15; every other byte maps to 0
        /// instead of raising an error.
        /// </summary>
        private static byte HexDigitValue(byte digit) {
            byte X = 0;

            if (digit >= 48 && digit <= 57) {
                X = (byte)(digit - 48);
            }
            else if (digit >= 65 && digit <= 70) {
                X = (byte)(digit - 65 + 10);
            }
            else if (digit >= 97 && digit <= 102) {
                X = (byte)(digit - 97 + 10);
            }

            return X;
        }

        /// <summary>
        /// Inflates zlib data through ZlibInputStream into a memory buffer, one chunk of up to 2048
        /// bytes at a time. Any exception makes it return null instead of throwing.
        /// </summary>
        internal static byte[] DecodeFlate(byte[] data) {
            if (data == null) {
                return null;
            }

            try {
                MemoryStream MemStream = new MemoryStream();
                ZlibInputStream ZipInput1 = new ZlibInputStream(new MemoryStream(data));
                int count = 2048;
                byte[] buffer = new byte[count];
                while (true) {
                    // count is reused as the request size, so each read asks for at most as many
                    // bytes as the previous read returned. The loop ends when a read returns zero
                    // or less.
                    count = ZipInput1.Read(buffer, 0, count);
                    if (count <= 0) {
                        break;
                    }
                    MemStream.Write(buffer, 0, count);
                }
                ZipInput1.Close();
                return MemStream.ToArray();
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Hands the whole buffer to a new LzwDecoder and returns its output, or null for null
        /// input.
        /// </summary>
        internal static byte[] DecodeLzw(byte[] data) {
            if (data == null) {
                return null;
            }

            LzwDecoder LzwDecode = new LzwDecoder();
            return LzwDecode.Decode(data);
        }

        /// <summary>
        /// Applies each decoder named in the filter string in order, feeding each one's output to
        /// the next. Names that are not recognized, including empty tokens, leave the data
        /// unchanged. A null filter string throws at Split.
        /// </summary>
        internal static byte[] ApplyFilters(byte[] data, string filter) {
            if (data == null) {
                return null;
            }

            // Splitting on space, brackets and slash turns "[/ASCII85Decode /FlateDecode]" into
            // tokens such as "ASCII85Decode" and "FlateDecode", with empty strings between them.
            string[] filters = filter.Split(new char[] { ' ', '[', ']', '/' });
            for (int i = 0; i < filters.Length; i++) {
                // Names are compared after trimming and lower-casing, so "ASCII85Decode" and
                // "ascii85decode" both match.
                if (filters[i].Trim().ToLower() == "ascii85decode" ) {
                    data = DecodeAscii85(data);
                }
                // Besides "flatedecode", the short form "fl" also selects Flate.
                if (filters[i].Trim().ToLower() == "flatedecode" || filters[i].Trim().ToLower() == "fl") {
                    data = DecodeFlate(data);
                }
                if (filters[i].Trim().ToLower() == "lzwdecode") {
                    data = DecodeLzw(data);
                }
            }

            return data;
        }

        //    predictor - A code that selects the predictor algorithm, if any 
        //                (see below). If this value is 1, no prediction shall be 
        //                applied.
        //    columns  - The number of samples in each row.
        //    colors   - The number of interleaved color components per sample. 
        //               Valid values are 1 to 4 (PDF 1.0) or 1 to 8 (PDF 1.3)
        //    bpc      - The number of bits used to represent each color 
        //               component. Valid values are 1, 2, 4, 8, and (in PDF 1.5) 16. 
        internal static byte[] DecodePredictor(byte[] data, int predictor, int bpc, int rows, int columns, int colors) {

            // When the predictor selects none of the branches below, for example 1, or a PNG
            // predictor with bpc other than 1, 4 or 8, the input array itself is returned
            // unchanged.
            byte[] Y = data;
            // tiff
            if (predictor == 2) {
                // TIFF predictor 2 for 8-bit samples. Within each row, the first pixel's samples
                // are copied, and each later sample is added, modulo 256, to the decoded sample of
                // the same component in the pixel to its left.
                Y = new byte[data.Length];

                for (int i = 0; i < rows; i++) {
                    if (colors >= 1) {
                        // The offset i*columns*colors is the start of row i. The first pixel of
                        // the row has nothing to its left, so it is copied as is.
                        Y[i * columns * colors] = data[i * columns * colors];
                    }

                    if (colors >= 3) {
                        Y[i * columns * colors + 1] = data[i * columns * colors + 1];
                        Y[i * columns * colors + 2] = data[i * columns * colors + 2];
                    }

                    if (colors >= 4) {
                        Y[i * columns * colors + 3] = data[i * columns * colors + 3];
                    }

                    // Pixel j of the row is rebuilt from pixel j-1, which was already decoded in
                    // Y. With one component, row data 10, 5, 3 decodes to 10, 15, 18.
                    for (int j = 1; j < columns; j++) {
                        if (colors == 1) {
                            Y[i * columns + j] = (byte)((data[i * columns + j] + Y[i * columns + j - 1]) & 255);
                        }

                        if (colors > 1) {
                            Y[i * columns * colors + colors * j] = (byte)((data[i * columns * colors + colors * j] + Y[i * columns * colors + colors * (j - 1)]) & 255);
                        }
                        if (colors >= 3) {
                            Y[i * columns * colors + colors * j + 1] = (byte)((data[i * columns * colors + colors * j + 1] + Y[i * columns * colors + colors * (j - 1) + 1]) & 255);
                            Y[i * columns * colors + colors * j + 2] = (byte)((data[i * columns * colors + colors * j + 2] + Y[i * columns * colors + colors * (j - 1) + 2]) & 255);
                        }
                        if (colors >= 4) {
                            Y[i * columns * colors + colors * j + 3] = (byte)((data[i * columns * colors + colors * j + 3] + Y[i * columns * colors + colors * (j - 1) + 3]) & 255);
                        }
                    }
                }
            }

            // For PNG predictors, each encoded row starts with a filter-type byte (0 None, 1 Sub,
            // 2 Up, 3 Average, 4 Paeth). That byte overwrites predictor for that row, so the value
            // passed in only has to be 10 or more.
            if (predictor >= 10) {
                // If this value is 1, no prediction shall be applied.
                // If this value is 2, TIFF predictor 2 shall be applied.
                // If this value is 10, the PNG prediction for each row 
                //    shall be computed according to the standard PNG 
                //    algorithm.
                // If this value is 11, the PNG prediction for each row
                //    shall be computed according to the PNG Sub algorithm.
                // If this value is 12, the PNG prediction for each row
                //    shall be computed according to the PNG Up algorithm.
                // If this value is 13, the PNG prediction for each row
                //    shall be computed according to the PNG Average algorithm.
                // If this value is 14, the PNG prediction for each row
                //    shall be computed according to the PNG Paeth algorithm.
                // If this value is 15, the PNG prediction for each row
                //    shall be computed according to the optimum prediction
                //    method for each row independently

                if (bpc == 1) {
                    // One bit per sample: the row holds the filter byte plus columns*colors bits.
                    // With columns=16 and colors=1, filteredScanlineLength is 24, filterBytes
                    // becomes 3 (one filter byte and two data bytes), and inputLength is (16+7)/8
                    // = 2.
                    int filteredScanlineLength = columns * colors + 8;
                    int inputLength = columns * colors;
                    if (colors == 1) {
                        inputLength = (columns + 7) / 8;
                    }

                    // This rounds the bit count up to whole bytes, which gives the encoded row
                    // length in bytes, filter byte included.
                    int filterBytes = filteredScanlineLength / 8;
                    if (filterBytes * 8 < filteredScanlineLength) {
                        filterBytes++;
                    }

                    int writeIndex = 0;

                    // The output holds rows*inputLength bytes with the filter bytes removed.
                    // writeIndex advances by one for each data byte decoded.
                    Y = new byte[rows * inputLength];

                    bool First = false;
                    int imageRowNr = -1;
                    int a = 0;

                    for (int i = 0; i < data.Length; i++) {
                        // The first byte of each encoded row is the filter type. a counts the data
                        // bytes within the current row, imageRowNr counts the rows, and First
                        // marks that the row's first data byte is still to come.
                        if (i % filterBytes == 0) {
                            predictor = data[i];
                            First = true;
                            imageRowNr++;
                            a = 0;
                        }
                        else {
                            a++;
                            switch (predictor) {
                                // Filter type 0 (None): the data byte is the decoded byte.
                                case 0:
                                    Y[writeIndex] = data[i];
                                    writeIndex++;
                                    break;

                                case 1:
                                    {
                                        // Filter type 1 (Sub): adds the previous decoded byte,
                                        // except for the row's first data byte, which has no left
                                        // neighbour. The result is kept modulo 256.
                                        int current = 0;
                                        int count = data[i];

                                        if (First == false && writeIndex - 1 < Y.Length) {
                                            current = Y[writeIndex - 1];
                                        }
                                        else {
                                            First = false;
                                        }
                                        current += count;
                                        if (writeIndex < Y.Length) {
                                            Y[writeIndex] = (byte)(current & 255);
                                        }
                                        writeIndex++;
                                    }
                                    break;

                                case 2:
                                    {
                                        // Filter type 2 (Up): adds the byte inputLength positions
                                        // back, which is the same byte in the previous row. The
                                        // first row adds nothing.
                                        int count = 0;
                                        int c0 = data[i];

                                        if (imageRowNr > 0) {
                                            count = Y[writeIndex - inputLength];
                                        }

                                        count += c0;
                                        if (writeIndex < Y.Length) {
                                            Y[writeIndex] = (byte)(count & 255);
                                        }
                                        writeIndex++;
                                    }
                                    break;

                                case 3:
                                    {
                                        // Filter type 3 (Average): the left byte is used from the
                                        // second data byte of the row on (a-1 > 0), and the upper
                                        // byte from the second row on. Their floor average is
                                        // added; for example, left 10 and above 21 add 15.
                                        byte above = 0;
                                        byte val = 0;
                                        if (a - 1 > 0) {
                                            above = Y[writeIndex - 1];
                                        }

                                        if (imageRowNr > 0) {
                                            val = Y[writeIndex - inputLength];
                                        }

                                        int c0 = data[i];
                                        int current = c0 + (int)((above + val) / 2.0);
                                        Y[writeIndex] = (byte)(current & 255);
                                        writeIndex++;
                                    }
                                    break;

                                case 4:
                                    {
                                        // Filter type 4 (Paeth): collects the left, upper and
                                        // upper-left bytes, using 0 wherever the row or column has
                                        // no neighbour. Paeth then picks the predictor that is
                                        // added to the data byte.
                                        byte lastByte = 0;
                                        byte last = 0;
                                        byte testval = 0;

                                        if (a - 1 > 0) {
                                            lastByte = Y[writeIndex - 1];
                                        }

                                        if (imageRowNr > 0) {
                                            last = Y[writeIndex - inputLength];
                                        }

                                        if (a - 1 > 0 && imageRowNr > 0) {
                                            testval = Y[writeIndex - inputLength - 1];
                                        }

                                        int c0 = data[i];
                                        int current = Paeth(lastByte, last, testval);
                                        current += c0;
                                        Y[writeIndex] = (byte)(current & 255);
                                        writeIndex++;
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Four bits per sample: the row holds the filter byte plus half a byte per sample,
                // rounded up. Output gets one byte per sample, holding a value from 0 to 15.
                if (bpc == 4) {
                    // Adding 0.5 before truncation rounds up. For columns=5 and colors=1, 2.5+0.5
                    // gives 3 packed bytes, so the encoded row is 4 bytes long.
                    int filteredScanlineLength = (int)((columns * colors) / 2.0 + 0.5) + 1;
                    int scanlines = data.Length / filteredScanlineLength;

                    Y = new byte[rows * columns * colors];
                    int WriteIndex = 0;
                    for (int i = 0; i < scanlines; i++) {
                        // As in the other widths, the first byte of each encoded row is read as
                        // its filter type.
                        predictor = data[i * filteredScanlineLength];
                        int colCount = 0;
                        for (int j = 1; j < filteredScanlineLength; j++) {
                            switch (predictor) {
                                case 0:
                                    {
                                        // Filter type 0: each packed byte yields its high nibble,
                                        // then its low nibble. colCount stops output at columns
                                        // values per row, so the padding nibble of an odd-length
                                        // row is dropped.
                                        byte packed = data[i * filteredScanlineLength + j];

                                        if (colCount < columns) {
                                            Y[WriteIndex++] = (byte)((packed >> 4) & 15);
                                            colCount++;
                                        }

                                        if (colCount < columns) {
                                            Y[WriteIndex++] = (byte)(packed & 15);
                                            colCount++;
                                        }
                                    }
                                    break;

                                case 1:
                                    break;

                                case 2:
                                    break;
                                case 3:
                                    break;
                                case 4:
                                    break;
                            }
                        }
                    }
                }

                // Eight bits per sample: every row is one filter byte followed by columns*colors
                // sample bytes. Left neighbours are colors bytes back, which is the same component
                // of the previous pixel.
                if (bpc == 8) {
                    // The required length is computed in long so a large rows*columns cannot
                    // overflow. With columns=3, colors=3 and rows=2, rows of 10 bytes need at
                    // least 20 bytes, or PDFParserException is thrown.
                    if (rows > 0 && (long)rows * ((long)columns * colors + 1) > data.Length) {
                        throw new PDFParserException("Predictor parameters do not match stream length.");
                    }

                    // rowLength counts the filter byte and scanlineLength does not. The output is
                    // rows*scanlineLength bytes with all filter bytes removed.
                    int rowLength = columns * colors + 1;
                    int scanlineLength = columns * colors;

                    Y = new byte[rows * scanlineLength];
                    for (int i = 0; i < rows; i++) {
                        // Each row picks its own filter type, so different rows can use different
                        // filters.
                        predictor = data[i * rowLength];

                        for (int j = 0; j < scanlineLength; j++) {
                            switch (predictor) {
                                case 0:
                                    Y[i * scanlineLength + j] = data[i * rowLength + j + 1];
                                    break;

                                case 1:
                                    {
                                        // Sub: adds the decoded byte colors positions to the left,
                                        // or 0 for the first pixel of the row. The sum is kept
                                        // modulo 256.
                                        int bottom = 0;
                                        int count = data[i * rowLength + j + 1];

                                        if (j >= colors) {
                                            bottom = Y[i * scanlineLength + j - colors];
                                        }

                                        bottom = bottom + count;
                                        byte res = (byte)(bottom & 255);
                                        Y[i * scanlineLength + j] = res;
                                    }
                                    break;

                                case 2:
                                    {
                                        // Up: adds the decoded byte at the same column of the
                                        // previous row, or 0 in the first row.
                                        int count = data[i * rowLength + j + 1];
                                        int bottom = 0;
                                        if (i > 0) {
                                            bottom = Y[(i - 1) * scanlineLength + j];
                                        }

                                        bottom = bottom + count;
                                        byte res = (byte)(bottom & 255);
                                        Y[i * scanlineLength + j] = res;
                                    }
                                    break;

                                case 3:
                                    {
                                        // Average: adds the floor of (left+above)/2. A missing
                                        // neighbour counts as 0, so for the first byte of the
                                        // first row both branches below give the data byte
                                        // unchanged.
                                        byte left = j >= colors ? Y[i * scanlineLength + j - colors] : (byte)0;
                                        byte above = i > 0 ? Y[(i - 1) * scanlineLength + j] : (byte)0;

                                        int count = data[i * rowLength + j + 1];
                                        int res = 0;
                                        if (j >= colors || i > 0) {
                                            res = count + (int)((left + above) / 2.0);
                                        }
                                        else {
                                            res = count;
                                        }

                                        byte res1 = (byte)(res & 255);
                                        Y[i * scanlineLength + j] = res1;
                                    }
                                    break;

                                case 4:
                                    {
                                        // Paeth: left, above and above-left default to 0 when
                                        // absent. The pos >= 0 check guards the above-left index
                                        // before the chosen predictor is added modulo 256.
                                        byte left = 0;
                                        byte above = 0;
                                        byte aboveleft = 0;

                                        if (j >= colors) {
                                            left = Y[i * scanlineLength + j - colors];
                                        }
                                        if (i > 0) {
                                            above = Y[(i - 1) * scanlineLength + j];
                                        }

                                        if (j >= colors && i > 0) {
                                            int pos = (i - 1) * scanlineLength + j - colors;
                                            if (pos >= 0) {
                                                aboveleft = Y[pos];
                                            }
                                        }

                                        int count = data[i * rowLength + j + 1];
                                        int a = Paeth(left, above, aboveleft);
                                        a = a + count;

                                        byte res = (byte)(a & 255);
                                        Y[i * scanlineLength + j] = res;
                                    }
                                    break;

                                default:
                                    // Filter-type bytes outside 0 to 4 copy the row's bytes
                                    // unchanged.
                                    Y[i * scanlineLength + j] = data[i * rowLength + j + 1];
                                    break;
                            }
                        }
                    }
                }
            }
            // The result has the filter bytes stripped for PNG predictors. For TIFF predictor 2 it
            // keeps the input length.
            return Y;
        }

        // png prediction function
        private static int Paeth(int left, int above, int aboveLeft) {
            // Paeth estimates p = left+above-aboveLeft. dr, dg and db are its distances to left,
            // above and aboveLeft respectively. With left 10, above 20 and aboveLeft 15: dr=5,
            // dg=5, db=0, so aboveLeft (15) is returned.
            int dr = Math.Abs(above - aboveLeft);
            int dg = Math.Abs(left - aboveLeft);
            int db = Math.Abs((left + above) - (aboveLeft * 2));

            // Ties go to left first, then to above, which fixes the result whenever two distances
            // are equal.
            if (dr <= dg && dr <= db) {
                return left;
            }
            if (dg <= db) {
                return above;
            }

            return aboveLeft;
        }

        /// <summary>
        /// A simpler predictor decoder that works without colors or bits per component. Predictors
        /// other than 2 and 12 return the input array unchanged.
        /// </summary>
        internal static byte[] DecodeSimplePredictor(byte[] data, int predictor, int columns) {
            byte[] Y = data;
            if (predictor == 2) {
                Y = new byte[data.Length];
                // Predictor 2 here is a running sum modulo 256 over the whole buffer, ignoring row
                // boundaries: 10, 5, 3 becomes 10, 15, 18. It needs at least one byte, because
                // index 0 is read unconditionally.
                Y[0] = data[0];
                for (int i = 1; i < Y.Length; i++) {
                    Y[i] = (byte)((data[i] + Y[i - 1]) & 255);
                }
            }

            // Predictor 12 treats the data as rows of columns+1 bytes and decodes each row with
            // Up. Integer division drops an incomplete trailing row: with columns=4, 12 bytes give
            // 2 rows and 8 output bytes.
            if (predictor == 12) {
                int rows = (data.Length / (columns + 1));
                int currentRowLength = rows * columns;

                Y = new byte[currentRowLength];

                // The first byte of each row is skipped and never read as a filter type. The first
                // row is copied as is, because there is no row above it.
                for (int i = 1; i <= columns; i++) {
                    Y[i - 1] = data[i];
                }

                for (int i = 1; i < rows; i++) {
                    for (int j = 0; j < columns; j++) {
                        // Each later byte is added to the decoded byte directly above it, modulo
                        // 256.
                        Y[i * columns + j] = (byte)((data[i * (columns + 1) + j + 1] + Y[(i - 1) * columns + j]) % 256);
                    }
                }
            }

            return Y;
        }

        /// <summary>
        /// Compresses with zlib framing using the default DeflaterSettings, and returns null for
        /// null input.
        /// </summary>
        internal static byte[] EncodeFlate(byte[] data) {
            if (data == null) {
                return null;
            }

            MemoryStream MemStream = new MemoryStream();
            ZlibOutputStream zip = new ZlibOutputStream(MemStream, new DeflaterSettings());
            zip.Write(data, 0, data.Length);
            // Finish writes the final deflate block and the stream trailer. Without it the buffer
            // would not hold a complete stream.
            zip.Flush();
            zip.Finish();
            MemStream.Seek(0, SeekOrigin.Begin);

            // ToArray copies the whole buffer no matter where the position is, and the result
            // stays valid after the stream is closed.
            byte[] X = MemStream.ToArray();

            MemStream.Close();

            return X;
        }

        /// <summary>
        /// Encrypts data with the manager's key for the given object and generation numbers. With
        /// no manager or no data, the input is returned unchanged.
        /// </summary>
        internal static byte[] CryptData(SM.PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data) {
            if (manager == null || data == null) {
                return data;
            }

            byte[] c7x = manager.EncryptData(data, objectNumber, generationNumber);

            return c7x;
        }

        /// <summary>
        /// Follows exactly the same path as CryptData, calling EncryptData, but is the entry point
        /// used for string data.
        /// </summary>
        internal static byte[] CryptStringData(SM.PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data) {
            if (manager == null || data == null) {
                return data;
            }

            byte[] c7x = manager.EncryptData(data, objectNumber, generationNumber);

            return c7x;
        }

        /// <summary>
        /// Runs the data through the manager's DecryptData instead of EncryptData. Null manager or
        /// null data again passes the input through.
        /// </summary>
        internal static byte[] CryptDataAlternate(SM.PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data) {
            if (manager == null || data == null) {
                return data;
            }

            byte[] c7x = manager.DecryptData(data, objectNumber, generationNumber);

            return c7x;
        }

        /// <summary>
        /// These three wrappers run the matching crypt method and pass the resulting bytes to
        /// PdfTextHelper.ToHexString.
        /// </summary>
        internal static string CryptDataToString(SM.PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data) {
            byte[] d = CryptData(manager, objectNumber, generationNumber, data);

            return PdfTextHelper.ToHexString(d);
        }

        internal static string CryptStringDataToString(SM.PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data) {
            byte[] d = CryptStringData(manager, objectNumber, generationNumber, data);

            return PdfTextHelper.ToHexString(d);
        }

        internal static string CryptDataAlternateToString(SM.PDFSecurityManager manager, int objectNumber, int generationNumber, byte[] data) {
            byte[] d = CryptDataAlternate(manager, objectNumber, generationNumber, data);

            return PdfTextHelper.ToHexString(d);
        }

        /// <summary>
        /// Replaces named Latin-1 entities with their characters. It then makes every remaining
        /// '&amp;' that does not start &amp;quot;, &amp;amp;, &amp;lt; or &amp;gt; into
        /// "&amp;amp;". "A &amp;copy; &amp; B" becomes "A ©" followed by " &amp;amp; B", while
        /// "&amp;lt;" is kept.
        /// </summary>
        internal static string DecodeHtmlEntities(string text) {
            // The table holds flat pairs: an entity at each even index and its replacement
            // character at the following odd index.
            string[] b = new string[]{
				"&nbsp;", "\u00A0",
				"&iexcl;", "\u00A1",
				"&cent;", "\u00A2",
				"&pound;", "\u00A3",
				"&curren;", "\u00A4",
				"&yen;", "\u00A5",
				"&brvbar;", "\u00A6",
				"&sect;", "\u00A7",
				"&uml;", "\u00A8",
				"&copy;", "\u00A9",
				"&ordf;", "\u00AA",
				"&laquo;", "\u00AB",
				"&not;", "\u00AC",
				"&shy;", "\u00AD",
				"&reg;", "\u00AE",
				"&macr;", "\u00AF",
				"&deg;", "\u00B0",
				"&plusmn;", "\u00B1",
				"&sup2;", "\u00B2",
				"&sup3;", "\u00B3",
				"&acute;", "\u00B4",
				"&micro;", "\u00B5",
				"&para;", "\u00B6",
				"&middot;", "\u00B7",
				"&cedil;", "\u00B8",
				"&sup1;", "\u00B9",
				"&ordm;", "\u00BA",
				"&raquo;", "\u00BB",
				"&frac14;", "\u00BC",
				"&frac12;", "\u00BD",
				"&frac34;", "\u00BE",
				"&iquest;", "\u00BF",
				"&Agrave;", "\u00C0",
				"&Aacute;", "\u00C1",
				"&Acirc;", "\u00C2",
				"&Atilde;", "\u00C3",
				"&Auml;", "\u00C4",
				"&Aring;", "\u00C5",
				"&AElig;", "\u00C6",
				"&Ccedil;", "\u00C7",
				"&Egrave;", "\u00C8",
				"&Eacute;", "\u00C9",
				"&Ecirc;", "\u00CA",
				"&Euml;", "\u00CB",
				"&Igrave;", "\u00CC",
				"&Iacute;", "\u00CD",
				"&Icirc;", "\u00CE",
				"&Iuml;", "\u00CF",
				"&ETH;", "\u00D0",
				"&Ntilde;", "\u00D1",
				"&Ograve;", "\u00D2",
				"&Oacute;", "\u00D3",
				"&Ocirc;", "\u00D4",
				"&Otilde;", "\u00D5",
				"&Ouml;", "\u00D6",
				"&times;", "\u00D7",
				"&Oslash;", "\u00D8",
				"&Ugrave;", "\u00D9",
				"&Uacute;", "\u00DA",
				"&Ucirc;", "\u00DB",
				"&Uuml;", "\u00DC",
				"&Yacute;", "\u00DD",
				"&THORN;", "\u00DE",
				"&szlig;", "\u00DF",
				"&agrave;", "\u00E0",
				"&aacute;", "\u00E1",
				"&acirc;", "\u00E2",
				"&atilde;", "\u00E3",
				"&auml;", "\u00E4",
				"&aring;", "\u00E5",
				"&aelig;", "\u00E6",
				"&ccedil;", "\u00E7",
				"&egrave;", "\u00E8",
				"&eacute;", "\u00E9",
				"&ecirc;", "\u00EA",
				"&euml;", "\u00EB",
				"&igrave;", "\u00EC",
				"&iacute;", "\u00ED",
				"&icirc;", "\u00EE",
				"&iuml;", "\u00EF",
				"&eth;", "\u00F0",
				"&ntilde;", "\u00F1",
				"&ograve;", "\u00F2",
				"&oacute;", "\u00F3",
				"&ocirc;", "\u00F4",
				"&otilde;", "\u00F5",
				"&ouml;", "\u00F6",
				"&divide;", "\u00F7",
				"&oslash;", "\u00F8",
				"&ugrave;", "\u00F9",
				"&uacute;", "\u00FA",
				"&ucirc;", "\u00FB",
				"&uuml;", "\u00FC",
				"&yacute;", "\u00FD",
				"&thorn;", "\u00FE",
				"&yuml;", "\u00FF"};

            StringBuilder sb = new StringBuilder(text);
            // replace encoded html sequence
            for (int i = 0; i < b.Length / 2; i++) {
                // StringBuilder.Replace is case-sensitive, so "&Auml;" and "&auml;" map to
                // different characters. Entities not in the table, such as "&euro;" or "&#39;",
                // are left for the next pass.
                sb.Replace(b[2 * i], b[2 * i + 1]);
            }

            // preserve & 
            string tmp = sb.ToString();
            StringBuilder sb_res = new StringBuilder();
            bool IsEntLt = false;
            // Each character is copied first. When it is '&', the lookahead below decides whether
            // "amp;" must follow it.
            for (int i = 0; i < tmp.Length; i++) {
                sb_res.Append(tmp[i]);
                if (tmp[i] == '&') {
                    IsEntLt = false;
                    // The bounds checks keep the lookahead inside the string, so a '&' near the
                    // end without room for a full entity is always escaped.
                    if (i + 5 < tmp.Length && tmp[i + 1] == 'q' && tmp[i + 2] == 'u' && tmp[i + 3] == 'o' && tmp[i + 4] == 't' && tmp[i + 5] == ';') {
                        IsEntLt = true;
                    }

                    if (i + 4 < tmp.Length && IsEntLt == false && tmp[i + 1] == 'a' && tmp[i + 2] == 'm' && tmp[i + 3] == 'p' && tmp[i + 4] == ';') {
                        IsEntLt = true;
                    }

                    if (i + 3 < tmp.Length && IsEntLt == false) {
                        if ((tmp[i + 1] == 'g' && tmp[i + 2] == 't' && tmp[i + 3] == ';') || (tmp[i + 1] == 'l' && tmp[i + 2] == 't' && tmp[i + 3] == ';')) {
                            IsEntLt = true;
                        }
                    }

                    // Appending "amp;" right after the '&' turns a lone '&' into "&amp;". The four
                    // recognised entities therefore pass through, and every other ampersand
                    // becomes escaped.
                    if (IsEntLt == false) {
                        sb_res.Append("amp;");
                    }
                }
            }

            return sb_res.ToString();
        }

        /// <summary>
        /// Escapes a name by writing delimiters, whitespace (as classified by PDFLexer), characters
        /// above 127 and '#' itself as '#' plus two uppercase hex digits. For example, "a#b"
        /// becomes "a#23b". The cast to byte keeps only the low eight bits of each character.
        /// </summary>
        internal static string EscapeName(string name) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++) {
                if (Cos.PDFLexer.IsDelimiter((byte)name[i]) || Cos.PDFLexer.IsWhiteSpace((byte)name[i]) || (byte)name[i] > 127 || name[i] == '#') {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", (byte)name[i]);
                }
                else {
                    sb.Append(name[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reverses EscapeName: each '#' and the two hex digits after it become one character, so
        /// "a#23b" becomes "a#b". A null name gives an empty string. A '#' with fewer than two
        /// characters after it, or with non-hex digits, throws.
        /// </summary>
        internal static string UnescapeName(string name) {
            if (name == null) {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++) {
                if (name[i] == '#') {
                    string t = name.Substring(i + 1, 2);
                    int k = Int32.Parse(t, NumberStyles.HexNumber);
                    sb.Append((char)k);

                    i = i + 2;
                }
                else {
                    sb.Append(name[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Two null arrays are equal, and a null array is never equal to a non-null one. Otherwise
        /// the lengths must match and each pair of elements must satisfy Equals on the boxed
        /// values, so an int 1 and a long 1 differ.
        /// </summary>
        internal static bool ArraysEqual(Array first, Array second) {
            if (first == null && second == null) {
                return true;
            }

            if ((first == null && second != null) || (first != null && second == null)) {
                return false;
            }

            if (first.Length != second.Length) {
                return false;
            }

            for (int i = 0; i < first.Length; i++) {
                // A null element in first throws here, because Equals is called on it.
                if (!first.GetValue(i).Equals(second.GetValue(i))) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Classifies a string by its characters. It starts as WesternAnsi, and the first character
        /// above 255 makes it WesternUnicode. An empty string stays WesternAnsi, and "é" (233) is
        /// still WesternAnsi.
        /// </summary>
        internal static CharacterSet DetectCharacterSet(string text) {
            CharacterSet WestUni = CharacterSet.WesternAnsi;
            for (int i = 0; i < text.Length; i++) {
                // This only upgrades WesternAnsi, so a Chinese result found earlier is never
                // turned back into WesternUnicode.
                if (text[i] > 255 && WestUni == CharacterSet.WesternAnsi) {
                    WestUni = CharacterSet.WesternUnicode;
                }

                // A character in any of the Korean ranges ends the scan at once, whatever was
                // found before it.
                if ((text[i] >= 4352 && text[i] <= 4607) || (text[i] >= 12592 && text[i] <= 12687) || (text[i] >= 44032 && text[i] <= 55203)) {
                    return CharacterSet.Korean;
                }

                // Chinese is not returned right away, so a later character in a Korean or Japanese
                // range still overrides it.
                if (text[i] >= 13312 && text[i] <= 40959) {
                    WestUni = CharacterSet.Chinese;
                }

                // A character in the Japanese range also returns at once. Whichever of Korean or
                // Japanese appears first in the text decides the result.
                if (text[i] >= 12352 && text[i] <= 12543) {
                    return CharacterSet.Japanese;
                }
            }

            // When no immediate return happened, the result is the state built up during the scan:
            // WesternAnsi, WesternUnicode or Chinese.
            return WestUni;
        }
    }
}
