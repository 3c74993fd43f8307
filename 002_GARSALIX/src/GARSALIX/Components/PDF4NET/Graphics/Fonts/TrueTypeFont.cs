/*
 * Builds PDF font resources from TrueType data and encodes text for drawing with them. Fonts come
 * from a file, a stream, a collection entry or an existing PDF font dictionary. A TrueTypeParser
 * reads the font and produces the font dictionary, and the metrics are then read back from that
 * dictionary's descriptor. A dictionary whose /Subtype is /TrueType is a simple font, where text
 * is written as a Windows-1252 literal string. Any other subtype is treated as a composite font,
 * where text is written as two-byte hex glyph IDs and each glyph that is used is added to the
 * descendant font's /W widths array.
 */
using System;
using System.IO;
using System.Text;
using TextEncoding;
using GARSALIX.Components.PDF4NET.Cos;
using System.Drawing;
using System.Runtime.InteropServices;
using TrueTypeParsing = GARSALIX.Components.PDF4NET.TrueType;

namespace GARSALIX.Components.PDF4NET.Graphics.Fonts
{
	/// <summary>
	/// Represents an instance of a <see cref="TrueTypeFont"/>.
	/// </summary>
	public class TrueTypeFont : PDFFontBase
	{
		#region Win32 API Declarations

		/// <summary>
		/// GDI entry points, used only by GetStandardFontDataStreamByName to read the raw file
		/// bytes of an installed system font.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateDC(string driver,
		   string device,
		   string output,
		   IntPtr initData
		   );

		[DllImport("gdi32.dll")]
		internal static extern int DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern int DeleteObject(IntPtr hObject);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr SelectObject(IntPtr hdc,
		   IntPtr hObject
		   );

		[DllImport("gdi32.dll")]
		internal static extern uint GetFontData(IntPtr hdc,
		   uint table,
		   uint offset,
		   [In, Out] byte[] buffer,
		   uint length
		   );

		#endregion

		private bool isParsingTuned;
		private bool isResourceRegistrationTuned;
		/// <summary>
		/// Can be null when the font was wrapped from an existing dictionary without building a
		/// parser; the width and encoding methods then behave differently or need it set.
		/// </summary>
		private FontParsing.FontParser parser;
		/// <summary>
		/// Starts true for fonts built through InitFromParser; the IsFontSubset setter acts only
		/// while this is still true.
		/// </summary>
		private bool isFontSubset;
		private string _name;

		/// <summary>
		/// Wraps an existing font dictionary. A parser is built only when buildParser is true and
		/// the descriptor embeds /FontFile2. Otherwise the name comes from /BaseFont with its
		/// leading slash and any subset tag removed, so "/ABCDEF+Arial" becomes "Arial". With no
		/// /FontDescriptor at all, _name stays null.
		/// </summary>
		internal TrueTypeFont(PDFCosObject fontDictionaryObject, bool buildParser)
		{
			FontDictionaryObject = fontDictionaryObject;

			PDFDictionary fontDesc = FontDictionaryObject.Dictionary.Get("/FontDescriptor", (PDFDictionary)null);
			if (fontDesc != null)
			{
				PDFCosObject fontFile2 = fontDesc.Get("/FontFile2", (PDFCosObject)null);
				if (fontFile2 != null && buildParser != false)
				{
					using (MemoryStream ms = new MemoryStream(fontFile2.DecodedStream))
					{
						parser = new TrueTypeParsing.TrueTypeParser(ms);
					}
					_name = parser.FriendlyName;
				}
				else
				{
					_name = fontDictionaryObject.Dictionary.Get("/BaseFont", "/").Substring(1);
					int startTagIndex = _name.IndexOf("+");
					if (startTagIndex != -1)
						_name = _name.Substring(startTagIndex + 1);
				}
			}

			// /ResName defaults to the /BaseFont value when the dictionary lacks one.
			if (FontDictionaryObject.Dictionary["/ResName"] == null)
			{
				string baseFont = FontDictionaryObject.Dictionary.Get("/BaseFont", "");
				FontDictionaryObject.Dictionary.Set("/ResName", baseFont);
			}

			SetFontMetrics();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class.
		/// </summary>
		/// <param name="trueTypeFontFile">True Type font file.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Indicates whether font is embedded or not.</param>
		public TrueTypeFont(string trueTypeFontFile, double size, bool embed)
			: this(trueTypeFontFile, size, embed, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class.
		/// </summary>
		/// <param name="trueTypeFontFile">True Type font file.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Indicates whether font is embedded or not.</param>
		/// <param name="unicode"><b>true</b> if protected text string should be unicode, <b>false</b> - otherwisely</param>
		public TrueTypeFont(string trueTypeFontFile, double size, bool embed, bool unicode)
		{
			using (FileStream fs = new FileStream(trueTypeFontFile, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Size = size;

				// The parser reads the stream while it is still open, so the font data must be
				// parsed before the using block disposes it.
				parser = new TrueTypeParsing.TrueTypeParser(fs);

                InitFromParser(embed, unicode);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class.
		/// </summary>
		/// <param name="trueTypeCollectionFile">True Type font collection file.</param>
		/// <param name="fontIndex">Font index in the collection.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Indicates whether font is embedded or not.</param>
		/// <param name="unicode"><b>true</b> if protected text string should be unicode, <b>false</b> - otherwisely</param>
		public TrueTypeFont(string trueTypeCollectionFile, int fontIndex, double size, bool embed, bool unicode)
		{
			using (FileStream fs = new FileStream(trueTypeCollectionFile, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Size = size;

				parser = new TrueTypeParsing.TrueTypeParser(fs);
				((TrueTypeParsing.TrueTypeParser)parser).FontIndex = fontIndex;

                InitFromParser(embed, unicode);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class.
		/// </summary>
		/// <param name="trueTypeFontStream">A byte stream of the font.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed"><b>true</b> if font should be embedded, <b>false</b> - otherwisely</param>
		public TrueTypeFont(Stream trueTypeFontStream, double size, bool embed)
			: this(trueTypeFontStream, size, embed, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class.
		/// </summary>
		/// <param name="trueTypeFontStream">A byte stream of the font.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed"><b>true</b> if font should be embedded, <b>false</b> - otherwisely</param>
		/// <param name="unicode"><b>true</b> if protected text string should be unicode, <b>false</b> - otherwisely</param>
		public TrueTypeFont(Stream trueTypeFontStream, double size, bool embed, bool unicode)
		{
			Size = size;

			// The caller keeps ownership of this stream; it is not disposed here.
			parser = new TrueTypeParsing.TrueTypeParser(trueTypeFontStream);

            InitFromParser(embed, unicode);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class.
		/// </summary>
		/// <param name="trueTypeCollectionStream">A byte stream of the font collection.</param>
		/// <param name="fontIndex">Font index in the collection.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed"><b>true</b> if font should be embedded, <b>false</b> - otherwisely</param>
		/// <param name="unicode"><b>true</b> if protected text string should be unicode, <b>false</b> - otherwisely</param>
		public TrueTypeFont(Stream trueTypeCollectionStream, int fontIndex, double size, bool embed, bool unicode)
		{
			Size = size;

			parser = new TrueTypeParsing.TrueTypeParser(trueTypeCollectionStream);
			((TrueTypeParsing.TrueTypeParser)parser).FontIndex = fontIndex;

            InitFromParser(embed, unicode);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrueTypeFont"/> class using existed font instance.
		/// </summary>
		/// <param name="font"><see cref="TrueTypeFont"/> font intended to be used.</param>
		/// <param name="size">Font size.</param>
		public TrueTypeFont(TrueTypeFont font, double size)
		{
			Size = size;

			// The dictionary and parser are shared with the source font rather than copied, so
			// registering strings on either font affects both.
			FontDictionaryObject = font.FontDictionaryObject;
			parser = font.Parser;
			_name = font.Name;

			SetFontMetrics();
		}

		internal FontParsing.FontParser Parser
		{
			get
			{
				return parser;
			}
			set
			{
				parser = value;
			}
		}

		internal bool IsFontSubset
		{
			get
			{
				return isFontSubset;
			}
			set
			{
				// A change is applied only while the flag is currently true; once set to false,
				// later sets have no effect. Turning it off also strips the subset tag, so
				// "/ABCDEF+Arial" becomes "/Arial" in both /BaseFont and /Name.
				if (isFontSubset)
				{
					isFontSubset = value;
					parser.IsFontSubset = isFontSubset;

					if (!isFontSubset)
					{
						string baseName = FontDictionaryObject.Dictionary.Get("/BaseFont", "");
						int idx = baseName.IndexOf("+");
						if (idx >= 0)
						{
							baseName = "/" + baseName.Substring(idx + 1);
						}
						FontDictionaryObject.Dictionary.Set("/BaseFont", baseName);
						FontDictionaryObject.Dictionary.Set("/Name", baseName);
					}
				}
			}
		}

		internal override double AbsoluteHeight
		{
			get
			{
				double capHeight = (int)750;
				PDFDictionary dict = null;
				// A simple font carries its descriptor directly. A composite font carries it on
				// the first /DescendantFonts entry.
				if (IsWordSpacingSupported)
				{
					dict = FontDictionaryObject.Dictionary.Get("/FontDescriptor", (PDFDictionary)null);
				}
				else
				{
					PDFArray descFonts = FontDictionaryObject.Dictionary.Get("/DescendantFonts", (PDFArray)null);
					PDFCosObject font0 = descFonts.GetObject(0);

					dict = font0.Dictionary.Get("/FontDescriptor", (PDFDictionary)null);
				}

				// Uses /Ascent, falls back to /CapHeight and finally to 750. The value is in
				// thousandths of the size, so size 12 with ascent 905 gives 10.86.
				capHeight = dict.Get("/Ascent", -1d);

                if (capHeight < 0)
                {
                    capHeight = dict.Get("/CapHeight", -1d);
                    if (capHeight < 0)
                    {
                        capHeight = (int)750;
                    }
                }

				return (double)Size * capHeight / 1000d;
			}
		}

		internal override double Height
		{
			get
			{
				double height = (double)Size;

				// Uses the font size unless ascent plus the absolute descent exceeds 1000 units.
				// For example, 905 + 212 = 1117 at size 10 gives 11.17.
				double fontHeight = fontMetrics.Ascent + Math.Abs(fontMetrics.Descent);
				if (fontHeight > 1000)
				{
					height = fontHeight / 1000d * Size;
				}

				return height;
			}
		}

		internal override bool IsWordSpacingSupported
		{
			get
			{
				// Word spacing in PDF only applies to the single-byte code 32, which only the
				// simple /TrueType form uses; composite fonts are justified in
				// DoTextOperatorWithMP instead.
				return FontDictionaryObject.Dictionary.Get("/Subtype", "") == "/TrueType";
			}
		}

		/// <summary>
		/// Gets font name.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}

        /// <summary>
        /// The order matters: the parser is tuned before its name and serialized dictionary are
        /// read, and the metrics are read from that new dictionary.
        /// </summary>
        private void InitFromParser(bool embed, bool unicode)
        {
			isFontSubset = true;
			parser.TuneForResourceRegistration();
			_name = parser.FriendlyName;
			FontDictionaryObject = parser.SerializeToPDFObject(embed, unicode);
			string baseFont = FontDictionaryObject.Dictionary.Get("/BaseFont", "");
			FontDictionaryObject.Dictionary.Set("/ResName", baseFont);

			SetFontMetrics();
        }

		/// <summary>
		/// Reads the metrics from the font's descriptor or, failing that, from the first descendant
		/// font's descriptor. Missing numeric entries become 0 and a missing bbox becomes "[0 0 0
		/// 0]". If neither descriptor exists, fontMetrics is left as it was.
		/// </summary>
		private void SetFontMetrics()
		{
			PDFDictionary fontDesc = FontDictionaryObject.Dictionary.Get("/FontDescriptor", (PDFDictionary)null);
            if (fontDesc == null)
            {
                PDFArray descFonts = FontDictionaryObject.Dictionary.Get("/DescendantFonts", (PDFArray)null);
                if (descFonts != null)
                {
                    PDFDictionary descFont0 = descFonts.GetDictionary(0);
                    if (descFont0 != null)
                    {
                        fontDesc = descFont0.Get("/FontDescriptor", (PDFDictionary)null);
                    }
                }
            }

            if (fontDesc != null)
            {
                string fontName = StringUtils.NormalizeName(fontDesc.Get("/FontName", "/").Substring(1));
                string fontBBox = fontDesc.Get("/FontBBox", "[0 0 0 0]");
                double ascent = fontDesc.Get("/Ascent", 0d);
                double descent = fontDesc.Get("/Descent", 0d);
                double leading = fontDesc.Get("/Leading", 0d);
                double capHeight = fontDesc.Get("/CapHeight", 0d);
                double xHeight = fontDesc.Get("/XHeight", 0d);
                double stemV = fontDesc.Get("/StemV", 0d);
                double stemH = fontDesc.Get("/StemH", 0d);
                double avgWidth = fontDesc.Get("/AvgWidth", 0d);
                double maxWidth = fontDesc.Get("/MaxWidth", 0d);

                fontMetrics = new PDFFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox);
            }
        }

        /// <summary>
        /// The clone first wraps the same dictionary without a parser. If this font also lacks a
        /// parser, one is rebuilt from the embedded /FontFile2 or else from an installed system
        /// font, and it is stored on this font as well. The clone then shares that parser and gets
        /// a freshly serialized embedded, unicode dictionary.
        /// </summary>
        internal TrueTypeFont Clone()
        {
            TrueTypeFont clone = new TrueTypeFont(FontDictionaryObject, false);

            if (parser == null)
            {
                PDFDictionary fontDesc = FontDictionaryObject.Dictionary.Get("/FontDescriptor", (PDFDictionary)null);
                if (fontDesc != null)
                {
                    PDFCosObject fontFile2 = fontDesc.Get("/FontFile2", (PDFCosObject)null);
                    if (fontFile2 != null)
                    {
                        MemoryStream ms = new MemoryStream(fontFile2.DecodedStream);
                        parser = new TrueTypeParsing.TrueTypeParser(ms);
                        parser.TuneForResourceRegistration();
                    }
                    else
                    {
                        MemoryStream ms = GetStandardFontDataStreamByName(FontName, 0);
                        parser = new TrueTypeParsing.TrueTypeParser(ms);
                        parser.TuneForResourceRegistration();
                    }
                }
			}

            if (parser != null)
            {
                clone.Parser = parser;
                clone.FontDictionaryObject = parser.SerializeToPDFObject(true, true);
                clone.Size = Size;
                clone.SetFontMetrics();
            }
            return clone;
        }

        /// <summary>
        /// Reads the whole font file of a system font through GDI. Suffixes are normalized first,
        /// so "-BoldOblique" becomes ",BoldItalic", and then removed as style flags. "-BoldItalic"
        /// is replaced before "-Bold" so it is not split.
        /// </summary>
        private MemoryStream GetStandardFontDataStreamByName(string fontName, int style)
        {
			bool isStandardFont = false;
            if (fontName.IndexOf("-BoldItalic") != -1)
            {
                fontName = fontName.Replace("-BoldItalic", ",BoldItalic");
            }
            if (fontName.IndexOf("-BoldOblique") != -1)
            {
                fontName = fontName.Replace("-BoldOblique", ",BoldItalic");
            }
            if (fontName.IndexOf("-Bold") != -1)
            {
                fontName = fontName.Replace("-Bold", ",Bold");
            }
            if (fontName.IndexOf("-Italic") != -1)
            {
                fontName = fontName.Replace("-Italic", ",Italic");
            }
            if (fontName.IndexOf("-Oblique") != -1)
            {
                fontName = fontName.Replace("-Oblique", ",Italic");
            }

            FontStyle fontStyle = FontStyle.Regular;
            if (fontName.EndsWith(",BoldItalic"))
            {
                fontStyle = fontStyle | FontStyle.Bold | FontStyle.Italic;
                fontName = fontName.Remove(fontName.Length - 11, 11);
            }
            if (fontName.EndsWith(",Bold"))
            {
                fontStyle |= FontStyle.Bold;
                fontName = fontName.Remove(fontName.Length - 5, 5);
            }
            if (fontName.EndsWith(",Italic"))
            {
                fontStyle |= FontStyle.Italic;
                fontName = fontName.Remove(fontName.Length - 7, 7);
            }

			// isStandardFont is never set to true above, so this branch always runs. The name
			// becomes Arial, or Courier New for style bit 1, or Times New Roman for style bit 2,
			// which wins if both are set. Bit 64 adds italic; Clone passes 0, so it gets Arial.
			if (!isStandardFont)
			{
				if (fontName.EndsWith(" Black") || fontName.EndsWith("-Black"))
				{
					fontStyle |= FontStyle.Bold;
				}
				fontName = "Arial";
				if ((style & 1) == 1)
					fontName = "Courier New";
				if ((style & 2) == 2)
					fontName = "Times New Roman";
				if ((style & 64) == 64)
					fontStyle |= FontStyle.Italic;
			}
			MemoryStream ms = null;
			byte[] pBuf = null;

			System.Drawing.Font f = new System.Drawing.Font(fontName, 10, fontStyle);
			// The font is selected into a display device context because GetFontData reads from
			// the font currently selected there.
			IntPtr hDC = CreateDC("DISPLAY", null, null, IntPtr.Zero);
			IntPtr hFont = f.ToHfont();
			SelectObject(hDC, hFont);
			uint p1 = 0;
			// Table 0 asks for the whole font file from its start. The first call with a null
			// buffer returns the size, and the second call fills the buffer.
			uint nSize = GetFontData(hDC, p1, 0, null, 0);
			pBuf = new byte[nSize + 1];
			GetFontData(hDC, p1, 0, pBuf, nSize);
			DeleteObject(hFont);
			DeleteDC(hDC);

			f.Dispose();
			
			if (pBuf != null)
			{
				// The stream is writable and exposes its buffer.
				ms = new MemoryStream(pBuf, 0, pBuf.Length, true, true);
			}
			return ms;
        }

		/// <summary>
		/// Simple fonts produce a literal string such as "(Hello)" in Windows-1252 bytes, converted
		/// to MacRoman when /Encoding or its /BaseEncoding names /MacRomanEncoding. Composite fonts
		/// produce a hex string of two-byte glyph IDs, where glyph 291 becomes "0123" and
		/// characters with no glyph are dropped.
		/// </summary>
		internal override byte[] EncodeString(string text)
        {
            byte[] Data = null;

            if (IsWordSpacingSupported)
            {
				text = "(" + base.ProtectString(text) + ")";
				Encoding code_page = Encoding.GetEncoding(1252);
                Data = code_page.GetBytes(text);

				string encoding = "";
				PDFDictionary encodingDictionary = FontDictionaryObject.Dictionary.Get("/Encoding", (PDFDictionary)null);
				if (encodingDictionary != null)
				{
					encoding = encodingDictionary.Get("/BaseEncoding", "");
				}
				else
				{
					encoding = FontDictionaryObject.Dictionary.Get("/Encoding", "");
				}

				if (encoding == "/MacRomanEncoding")
				{
					Data = TextEncoding.EncodingConverter.Win1252ToMacRoman(Data);
				}
            }
            else
            {
                StringBuilder sb = new StringBuilder("<");
                for (int i = 0; i < text.Length; i++)
                {
					int sid = parser.GetSidByCharCode(text[i]);
                    if (sid >= 0)
                    {
                        sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (sid >> 8) & 0xFF, sid & 0xFF);
                    }
                }
                sb.Append(">");
                Data = Encoding.ASCII.GetBytes(sb.ToString());
            }

            return Data;
        }

		/// <summary>
		/// Same hex form as the composite branch of EncodeString, but for glyph IDs the caller
		/// already has; negative IDs are skipped.
		/// </summary>
		internal byte[] EncodeGlyphArray(int[] p)
        {
            byte[] Data = null;
            StringBuilder sb = new StringBuilder("<");
            for (int i = 0; i < p.Length; i++)
            {
                int sid = p[i];
                if (sid >= 0)
                {
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (sid >> 8) & 0xFF, sid & 0xFF);
                }
            }
            sb.Append(">");
            Data = Encoding.ASCII.GetBytes(sb.ToString());

            return Data;
        }

		/// <summary>
		/// For composite fonts, the text is justified by inserting a TJ adjustment before each
		/// space. The adjustment is 1000 * (maxWidth - measured width) / spaces / size; maxWidth
		/// 200, measured 180, 4 spaces and size 10 give "&gt;-500&lt;", which widens each gap. The
		/// adjustment is negative so it moves the next glyph right.
		/// </summary>
		internal override byte[] DoTextOperatorWithMP(string text, double maxWidth)
        {
            byte[] Data = null;

            if (IsWordSpacingSupported)
            {
                Data = base.DoTextOperatorWithMP(text, maxWidth);
            }
            else
            {
                int spaceCount = 0;
                int i;
                for (i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        spaceCount++;
                    }
                }

				string s = "";
				if (spaceCount > 0)
				{
					double charSpace = (double)(1000 * (maxWidth - MeasureString(text)) / spaceCount / Size);
					s = string.Format(System.Globalization.CultureInfo.InvariantCulture, ">-{0:0.######}<", charSpace);
				}

                StringBuilder sb = new StringBuilder("<");
                for (i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        sb.Append(s);
                    }
					int sid = parser.GetSidByCharCode(text[i]);
                    // Unlike EncodeString, unmapped characters are written as glyph 0 instead of
                    // being dropped, so each character still emits four hex digits.
                    if (sid == -1)
                        sid = 0;
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (sid >> 8) & 0xFF, sid & 0xFF);
                }
                sb.Append(">");
                Data = Encoding.ASCII.GetBytes(sb.ToString());
            }

            return Data;
        }

		/// <summary>
		/// The parser is told which glyphs are used. For composite fonts, each glyph's width is
		/// also added to /W unless an entry already covers it. /W mixes "first [w1 w2 ...]" entries
		/// with "first last w" ranges.
		/// </summary>
		internal void RegisterSidsWithResources(int[] p)
        {
			parser.DefineSids(p);

			if (!IsWordSpacingSupported)
            {
                PDFArray descFonts = FontDictionaryObject.Dictionary.Get("/DescendantFonts", (PDFArray)null);
				PDFCosObject descFont0 = descFonts.GetObject(0);
                PDFArray wArray = descFont0.Dictionary.Get("/W", (PDFArray)null);
				for (int i = 0; i < p.Length; i++)
                {
                    bool bExists = false;
                    int sid = p[i];
                    if (sid >= 0)
                    {
                        for (int j = 0; j < wArray.Length; j++)
                        {
							double from = wArray.GetNumber(j);
							PDFNumber pNumber = wArray.Get(j + 1) as PDFNumber;
                            if (pNumber != null)
                            {
								double to = pNumber.Value;

                                if (from <= sid && sid <= to)
                                {
                                    bExists = true;
                                    break;
                                }

                                // Together with the loop's own j++, this steps past the three
                                // items of a "first last w" entry.
                                j += 2;
                            }
							else
                            {
								PDFArray pArray = wArray.GetArray(j + 1);
								if (pArray != null)
                                {
									if (from <= sid && sid < from + pArray.Length)
                                    {
                                        bExists = true;
                                        break;
                                    }
                                    // Together with the loop's own j++, this steps past a "first
                                    // [widths]" pair. The array covers first to first + length -
                                    // 1.
                                    j++;
                                }
							}
                        }

                        if (!bExists)
                        {
							// A missing glyph is appended as a one-width entry, so glyph 40 with
							// width 556 adds "40 [556]".
							double defaultWidth = parser.GetWidthsBySid(sid);
							PDFArray rangeWidths = new PDFArray(new double[] { defaultWidth });

							wArray.Add(new PDFNumber((double)sid));
							wArray.Add(rangeWidths);
						}
                    }
                }
            }
        }

        /// <summary>
        /// Unmapped characters are skipped. Widths are registered before the parser is told about
        /// the string.
        /// </summary>
        internal override void OnStringRegistered(string text)
        {
			System.Collections.Generic.List<int> lstSid = new System.Collections.Generic.List<int>();
			for (int i = 0; i < text.Length; i++)
			{
				int sid = parser.GetSidByCharCode(text[i]);
				if (sid >= 0)
				{
					lstSid.Add(sid);
				}
			}
			RegisterSidsWithResources(lstSid.ToArray());

			parser.StringRegistered(text);
        }

        /// <summary>
        /// Returns the parser's width in raw font units, or 0 without a parser; the scaled value on
        /// the next line goes to the parameter and is not returned.
        /// </summary>
        internal ushort GetGlyphWidth(int glyph)
        {
			ushort width = (ushort)0;
            if (parser != null)
            {
				width = parser.GetGlyphWidthFontUnits(glyph);
				glyph = (ushort)(width * 1000d / 2048d + 0.5);
            }
            return width;
        }

        /// <summary>
        /// Sums GetGlyphWidth over the glyphs, so the total is in the same units as those per-glyph
        /// values.
        /// </summary>
        internal int GetStringWidth(int[] glyphs)
        {
            int stringWidth = 0;
            for (int i = 0; i < glyphs.Length; i++)
            {
                stringWidth += GetGlyphWidth(glyphs[i]);
            }
            return stringWidth;
        }

		/// <summary>
		/// Gets the width of glyph.
		/// </summary>
		/// <param name="glyph">ID of glyph.</param>
		/// <returns>Width of glyph.</returns>
		public int GetGlyphEmWidth(int glyph)
		{
			int width = 0;
			if (parser != null)
			{
				width = parser.GetGlyphWidthFontUnits(glyph);
			}
			return width;
		}

		/// <summary>
		/// Computes the width of a character, in text space, using this font.
		/// </summary>
		/// <param name="charCode">Character code.</param>
		/// <returns>Char width.</returns>
		public override double GetCharWidth(char charCode)
		{
			double width = 0;
			if (parser != null)
			{
				// With a parser, the width is looked up by the glyph mapped from the character.
				int glyph = parser.GetSidByCharCode(charCode);
				width = parser.GetWidthsBySid(glyph);
			}
			else
			{
				// Without a parser, the width is read from /Widths at charCode - /FirstChar. With
				// FirstChar 32, 'A' (65) reads index 33, and codes outside the array give 0.
				int firstChar = FontDictionaryObject.Dictionary.Get("/FirstChar", 0);
				PDFArray widths = FontDictionaryObject.Dictionary["/Widths"] as PDFArray;
				if (widths != null)
				{
					int pos = charCode - firstChar;
					if (pos >= 0 && pos < widths.Length)
					{
						width = widths.GetNumber(pos);
					}
					else
					{
						width = 0;
					}
				}
			}
			return width;
		}
	}
}
