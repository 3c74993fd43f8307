/*
 * Builds the PDF font dictionary and metrics for one of the fixed faces (Helvetica, Times,
 * Courier, Arial, Verdana, Symbol, ZapfDingbats) at a given size and bold/italic style.
 * GetFontCode turns face and style into one index, and that index selects the row of every
 * FontResources table used for names, widths, heights and boxes. Any change to face, bold or
 * italic rebuilds FontDictionaryObject through CreateFontDictionary, which also refreshes
 * fontMetrics. PDFFontMetrics is the read-only holder of the numbers that CalculateFontMetrics
 * gathers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.FontData;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Graphics.Fonts
{
	/// <summary>
	/// Summary description for Font.
	/// </summary>
	public class PDFFont: PDFFontBase {

		PDFFontFace mi;
		
		/// <summary>
		/// Reads an existing font dictionary by matching prefixes of /BaseFont, so
		/// "/Helvetica-BoldOblique" gives Helvetica with Bold and Italic set.
		/// </summary>
		internal PDFFont(PDFCosObject fontDictionaryObject) {
			FontDictionaryObject = fontDictionaryObject;
			string tmp01 = fontDictionaryObject.Dictionary.GetName ("/BaseFont", null);
			if (tmp01.StartsWith("/Helvetica")) {
				mi=PDFFontFace.Helvetica;
			}
			if (tmp01.StartsWith("/Times")) {
				mi=PDFFontFace.TimesRoman;
			}
			if (tmp01.StartsWith("/Courier")) {
				mi=PDFFontFace.Courier;
			}
			if (tmp01.StartsWith("/ZapfDingbats")) {
				mi=PDFFontFace.ZapfDingbats;
			}
			if (tmp01.StartsWith("/Symbol")) {
				mi=PDFFontFace.Symbol;
			}
			// Writes base.Bold and base.Italic directly so that the overriding setters do not swap
			// the given dictionary for a generated one.
			if (tmp01.IndexOf("Bold")!=-1) {
				base.Bold=true;
			}
			if (tmp01.IndexOf("Oblique")!=-1 || tmp01.IndexOf("Italic")!=-1) {
				base.Italic=true;
			}
			// This path never calls CreateFontDictionary, so the metrics must be computed here.
			CalculateFontMetrics();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        public PDFFont()
            : this(PDFFontFace.Helvetica, 10.0)
        {
        }
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fontFace">font.</param>
		/// <param name="size">Font size.</param>
		public PDFFont (PDFFontFace fontFace, double size) {
			Size = size;
			mi = fontFace;
			Italic = false;
			Bold = false;
			Underline = false;
			Strikethrough = false;
			Overline = false;
			// CreateFontDictionary also recomputes fontMetrics, so the font is fully set up after
			// this call.
			FontDictionaryObject = CreateFontDictionary();
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public PDFFont (PDFFont font) {
			Size = font.Size;
			mi = font.FontFace;
			Italic = font.Italic;
			Bold = font.Bold;
			Underline = font.Underline;
			Strikethrough = font.Strikethrough;
			Overline = font.Overline;
			// The copy gets its own new dictionary instead of sharing the source font's object.
			FontDictionaryObject = CreateFontDictionary();
		}
		
		/// <summary>
		/// Font face.
		/// </summary>
		public PDFFontFace FontFace {
			get { return mi; }
			set {
				// Rebuilds only on an actual change, because each rebuild allocates a new
				// dictionary object.
				if (mi != value) {
					mi = value;
					FontDictionaryObject = CreateFontDictionary();
				}
			}
		}
		
		/// <summary>
		/// Font Bold.
		/// true for bold.
		/// </summary>
		public override bool Bold{
			get{ return base.Bold; }
			set {
				if (value != Bold) {
					base.Bold = value;
					FontDictionaryObject = CreateFontDictionary();
				}
			}
		}

		/// <summary>
		/// Font Italic.
		/// true for italic.
		/// </summary>
		public override bool Italic {
			get { return base.Italic; }
			set {
				if (value != Italic) {
					base.Italic = value;
					FontDictionaryObject = CreateFontDictionary();
				}
			}
		}
		
		/// <summary>
		/// Returns the width of the character.
		/// </summary>
		public override double GetCharWidth (char charCode) {
			// Converts the character to its single Windows-1252 byte and uses that byte as the
			// column into the width row for this face and style, so 'A' reads column 65; the value
			// comes back unscaled by Size.
			int fontCode = GetFontCode();
			Encoding ansi = Encoding.GetEncoding(1252);
			byte[] tmp01 = ansi.GetBytes(new char[] {charCode});
			return FontResources.widths[fontCode][tmp01[0]];
		}
		
		internal override double AbsoluteHeight {
			get {
				int fontCode = GetFontCode();
				// Scales the table height by Size per 1000 units: with Size 10 and a table value
				// of 700 the result is 7.0.
				return Size * FontResources.heights[fontCode] / 1000;
			}
		}

		internal override double Height {
			get { return Size; }
		}

		internal override bool IsWordSpacingSupported {
			get { return true; }
		}
		
		private int GetFontCode() {
			int fontCode = -1;
			// Each family takes four codes in the order plain, bold, italic, bold italic
			// (Helvetica 0–3, Times 4–7, Courier 8–11, Arial 12–15, Verdana 16–19); any face not
			// tested here leaves -1.
			if (mi==PDFFontFace.Helvetica) {
				if (Bold && Italic) {
					fontCode=3;
				} else if (Bold) {
					fontCode=1;
				} else if (Italic) {
					fontCode=2;
				} else {
					fontCode=0;
				}
			}
			if (mi==PDFFontFace.TimesRoman) {
				if (Bold && Italic) {
					fontCode=7;
				} else if (Bold) {
					fontCode=5;
				} else if (Italic) {
					fontCode=6;
				} else {
					fontCode=4;
				}
			}
			if (mi==PDFFontFace.Courier) {
				if (Bold && Italic) {
					fontCode=11;
				} else if (Bold) {
					fontCode=9;
				} else if (Italic) {
					fontCode=10;
				} else {
					fontCode=8;
				}
			}
			if (mi==PDFFontFace.Arial) {
				if (Bold && Italic) {
					fontCode=15;
				} else if (Bold) {
					fontCode=13;
				} else if (Italic) {
					fontCode=14;
				} else {
					fontCode=12;
				}
			}
			if (mi==PDFFontFace.Verdana) {
				if (Bold && Italic) {
					fontCode=19;
				} else if (Bold) {
					fontCode=17;
				} else if (Italic) {
					fontCode=18;
				} else {
					fontCode=16;
				}
			}
			// Symbol and ZapfDingbats ignore the bold and italic flags and take a single code
			// each.
			if (mi==PDFFontFace.Symbol) {
				fontCode=20;
			}
			if (mi==PDFFontFace.ZapfDingbats) {
				fontCode=21;
			}
			return fontCode;
		}
		
		PDFCosObject CreateFontDictionary() {
			int fontCode = GetFontCode();
			PDFCosObject fdo = new PDFCosObject();
			fdo.Dictionary.AddName ("/Type", "/Font");
			// Codes 12–19 (Arial and Verdana) are written as TrueType with an explicit descriptor
			// and a 256-entry /Widths array; every other code gets only a Type1 subtype and a
			// name.
			if (fontCode>=12 && fontCode<20) {
				PDFCosObject descriptor = new PDFCosObject();
				descriptor.Dictionary.AddName ("/Type", "/FontDescriptor");
				descriptor.Dictionary.AddName ("/FontName", FontResources.fontNameWithFormat[fontCode]);
				descriptor.Dictionary.AddNumber ("/CapHeight", FontResources.heights[fontCode]);
				descriptor.Dictionary.AddNumber ("/Ascent", FontResources.ascents[fontCode]);
				descriptor.Dictionary.AddNumber ("/Descent", FontResources.descents[fontCode]);
				descriptor.Dictionary.AddNumber ("/Leading", 0);
				descriptor.Dictionary.AddNumber ("/StemV", FontResources.StemVs[fontCode]);
				descriptor.Dictionary.AddNumber ("/ItalicAngle", 0);
				descriptor.Dictionary.AddArray ("/FontBBox", FontResources.bBoxes[fontCode]);
				descriptor.Dictionary.AddNumber ("/Flags", 32);
				fdo.Dictionary.AddName ("/Subtype", "/TrueType");
				fdo.Dictionary.AddNumber ("/FirstChar", 0);
				fdo.Dictionary.AddNumber ("/LastChar", 255);
				fdo.Dictionary["/Widths"] = new PDFArray (FontResources.widths[fontCode]);
				fdo.Dictionary.AddObject ("/FontDescriptor", descriptor);
			} else {
				fdo.Dictionary.AddName ("/Subtype", "/Type1");
			}
			// Symbol and ZapfDingbats (20 and 21) get no /Encoding entry, while all other codes
			// use WinAnsiEncoding, which matches the 1252 encoding in GetCharWidth and EncodeText.
			if (fontCode<20) {
				fdo.Dictionary.AddName ("/Encoding", "/WinAnsiEncoding");
			}
			fdo.Dictionary.AddName ("/BaseFont", FontResources.fontNameWithFormat[fontCode]);
			fdo.Dictionary.AddName ("/ResName", FontResources.fontNameWithFormat[fontCode]);

			CalculateFontMetrics();

			return fdo;
		}

		void CalculateFontMetrics() {
			int fontCode = GetFontCode();
			// Substring(1) drops the leading '/' of the PDF name form.
			string name = FontResources.fontNameWithFormat[fontCode].Substring(1);
			string bBox = FontResources.bBoxes[fontCode];
			double ascent = FontResources.ascents[fontCode];
			double descent = FontResources.descents[fontCode];
			double leading = 0;
			double capHeight = FontResources.heights[fontCode];
			double xHeight = FontResources.xHeights[fontCode];
			// Leading, StemV, StemH and MaxWidth are always zero in these metrics.
			double stemV = 0;
			double stemH = 0;
			double avgWidth = FontResources.avgWidths[fontCode];
			double maxWidth = 0;
			fontMetrics = new PDFFontMetrics (name, ascent, descent, leading, capHeight, xHeight, stemV,
			                                  stemH, avgWidth, maxWidth, bBox);
		}

		internal override byte[] EncodeText (string text) {
			// Escapes the text first and only then wraps it in parentheses, so the outer
			// delimiters stay unescaped in the PDF literal string.
			text = '(' + EscapeString (text) + ')';
			Encoding ansi = Encoding.GetEncoding(1252);
			return ansi.GetBytes (text);
		}
	}

        /// <summary>
        /// Summary description for FontMetrics.
        /// </summary>
	public class PDFFontMetrics {
		string name;
		double descent;
		double leading;
		double capHeight;
		double xHeight;
		double stemV;
		double stemH;
		double avgWidth;
		double maxWidth;
		double ascent;
		PDFRectangle boundingBox;

		internal PDFFontMetrics (string name, double ascent, double descent, double leading,
		                               double capHeight, double xHeight, double stemV,
		                               double stemH, double avgWidth, double maxWidth, string bBox) {
			this.name = name;
			this.ascent = ascent;
			this.descent = descent;
			this.leading = leading;
			this.capHeight = capHeight;
			this.xHeight = xHeight;
			this.stemV = stemV;
			this.stemH = stemH;
			this.avgWidth = avgWidth;
			this.maxWidth = maxWidth;
			// If bBox does not yield four numbers, the exception is swallowed and BoundingBox
			// stays null.
			try {
				float[] numbers = GARSALIX.Components.PDF4NET.Cos.CosParser.ParseNumbers (Encoding.ASCII.GetBytes (bBox));
				boundingBox = new PDFRectangle (numbers[0], numbers[1], numbers[2], numbers[3]);
			} catch {}
		}
		
		/// <summary>
		/// Font name.
		/// </summary>
		public string Name {
			get { return name; }
		}

		/// <summary>
		/// Ascent.
		/// </summary>
		public double Ascent {
			get { return ascent; }
		}

		/// <summary>
		/// Descent.
		/// </summary>
		public double Descent {
			get { return descent; }
		}

		/// <summary>
		/// Leading.
		/// </summary>
		public double Leading {
			get { return leading; }
		}

		/// <summary>
		/// Cap height.
		/// </summary>
		public double CapHeight {
			get { return capHeight; }
		}

		/// <summary>
		/// x - height.
		/// </summary>
		public double XHeight {
			get { return xHeight; }
		}

		/// <summary>
		/// Stem V.
		/// </summary>
		public double StemV {
			get { return stemV; }
		}

		/// <summary>
		/// Stem H.
		/// </summary>
		public double StemH {
			get { return stemH; }
		}

		/// <summary>
		/// Average char width.
		/// </summary>
		public double AverageWidth {
			get { return avgWidth; }
		}

		/// <summary>
		/// Max char width.
		/// </summary>
		public double MaxWidth {
			get { return maxWidth; }
		}

		/// <summary>
		/// Bounding box.
		/// </summary>
		public PDFRectangle BoundingBox {
			get { return boundingBox; }
		}
	}
}
