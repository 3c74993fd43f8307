/*
 * Matches candidate resources against what a resource dictionary already holds so that duplicates
 * are avoided. CheckXObject, CheckFont and CheckGraphicsState each look through a given resource
 * dictionary and return the existing indirect object when they find an equivalent, or else the
 * candidate unchanged. AddColorSpace instead writes into the container's own /Resources, creating
 * the /Resources, /ColorSpace or /Pattern dictionaries when they are absent. It reaches that
 * dictionary through GraphicsContainerObject, so it depends on the raw object being a
 * PDFCosObject.
 */
using System;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Graphics.ColorSpaces;
using System.Drawing;
using GARSALIX.Components.PDF4NET.Graphics.Resources;

namespace GARSALIX.Components.PDF4NET
{
	public abstract partial class PDFGraphicsContainer
	{
		#region Fields
		protected PDFObject rawGraphicsContainer;
		#endregion

		#region Constructor
		internal PDFGraphicsContainer(PDFCosObject rawGraphicsContainer)
		{
			this.rawGraphicsContainer = rawGraphicsContainer;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The as-cast yields null when the raw object is some other PDFObject.
		/// </summary>
		internal PDFCosObject GraphicsContainerObject
		{
			get
			{
				return rawGraphicsContainer as PDFCosObject;
			}
			set
			{
				rawGraphicsContainer = value;
			}
		}

		internal PDFObject RawGraphicsContainer
		{
			get
			{
				return rawGraphicsContainer;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns an existing XObject in one of two cases: its /Name equals the candidate's, or,
		/// for images, both share a /Src and neither has a mask.
		/// </summary>
		internal virtual PDFCosObject CheckXObject(PDFDictionary resourceDictionary, PDFCosObject xObject)
		{
			if (resourceDictionary != null)
			{
				PDFDictionary xo = resourceDictionary.Dictionary("/XObject", null);
				if (xo != null)
				{
					string[] keys = xo.Keys;
					foreach (string s in keys)
					{
						PDFCosObject someXObject = xo.indirectObject(s, null);
						string xObjectName = someXObject.Dictionary.Name("/Name", "");
						string xName = xObject.Dictionary.Name("/Name", "");
						// An empty /Name never matches, so unnamed objects go on to the /Src test.
						if (xObjectName == xName && xObjectName != "")
						{
							return someXObject;
						}
						
						string subType = someXObject.Dictionary.Name("/Subtype", "");

						// check the "Src" entry in XObject's dictionary
						// If this is found, replace the XObject that's about to be created
						// with the one in "resourceDictionary"
						string name1 = someXObject.Dictionary.Name("/Src", "");
						string name2 = xObject.Dictionary.Name("/Src", "");
						bool hasMask1 = (someXObject.Dictionary["/Mask"] != null);
						bool hasSMask1 = (someXObject.Dictionary["/SMask"] != null);
						bool hasMask2 = (xObject.Dictionary["/Mask"] != null);
						bool hasSMask2 = (xObject.Dictionary["/SMask"] != null);
						// An image that carries /Mask or /SMask on either side is not reused, even
						// from the same source, and a /Src of "" or "null" never matches.
						if (subType == "/Image" &&
							name1 == name2 &&
							name1 != "" &&
							name1 != "null" &&
							hasMask1 == false &&
							hasMask2 == false &&
							hasSMask1 == false &&
							hasSMask2 == false)
						{
							return someXObject;
						}
					}
				}
			}

			return xObject;
		}

		/// <summary>
		/// A stored font is reused only when /Subtype, /BaseFont, /Encoding and /Src all agree and
		/// /Src is "pdf4net". Fonts without that /Src always fall through, and the candidate is
		/// returned.
		/// </summary>
		internal virtual PDFCosObject CheckFont(PDFDictionary resourceDictionary, PDFCosObject font)
		{
			if (resourceDictionary != null)
			{
				PDFDictionary fonts = resourceDictionary.Dictionary("/Font", null);
				string[] keys = fonts.Keys;
				foreach (string s in keys)
				{
					PDFCosObject someFont = fonts.indirectObject(s, null);

					string value1 = someFont.Dictionary.Name("/Subtype", "");
					string value2 = font.Dictionary.Name("/Subtype", "");

					string value3 = someFont.Dictionary.Name("/BaseFont", "");
					// Drops everything up to the first '+', so "/ABCDEF+Helv" and "/XYZ+Helv" both
					// compare as "Helv".
					int index = value3.IndexOf("+");
					if (index != -1)
					{
						value3 = value3.Substring(index + 1);
					}

					string value4 = font.Dictionary.Name("/BaseFont", "");
					index = value4.IndexOf("+");
					if (index != -1)
					{
						value4 = value4.Substring(index + 1);
					}

					string name1 = someFont.Dictionary.Name("/Encoding", "");
					string name2 = font.Dictionary.Name("/Encoding", "");

					string fontSrc1 = "";
					PDFString src1 = someFont.Dictionary["/Src"] as PDFString;
					if (src1 != null)
					{
						fontSrc1 = src1.Data.ToString();
					}
					string fontSrc2 = "";
					PDFString src2 = font.Dictionary["/Src"] as PDFString;
					if (src2 != null)
					{
						fontSrc2 = src2.Data.ToString();
					}

					if (value1 == value2 && value3 == value4 && name1 == name2 && fontSrc1 == fontSrc2 && fontSrc1 == "pdf4net")
					{
						// Records the key the font is stored under in /ResName, so callers can
						// refer to the existing entry.
						if (someFont.Dictionary["/ResName"] == null)
						{
							someFont.Dictionary["/ResName"] = new PDFName(s);
						}
						return someFont;
					}
				}
			}
			return font;
		}

		/// <summary>
		/// fCSName is set only when an equivalent entry is found under a different key. In every
		/// other path it stays null.
		/// </summary>
		internal virtual PDFObject AddColorSpace(PDFColorSpace cs, out string fCSName)
		{
			fCSName = null;
			// Device color spaces are used directly by name and need no resource entry.
			if (cs.Type == PDFColorSpaceType.DeviceRGB ||
				cs.Type == PDFColorSpaceType.DeviceCMYK ||
				cs.Type == PDFColorSpaceType.DeviceGray)
			{
				return cs.RawColorSpace;
			}

			// create resource dict, if needed
			PDFDictionary resDict = GraphicsContainerObject.Dictionary.Dictionary("/Resources", null);
			if (resDict == null)
			{
				resDict = new PDFDictionary();
				GraphicsContainerObject.Dictionary["/Resources"] = resDict;
			}

			PDFObject retColorSpace = null;
			if (cs.Type != PDFColorSpaceType.Pattern)
			{
				// create color space dict, if needed
				PDFDictionary colorSpaces = resDict.Dictionary("/ColorSpace", null);
				if (colorSpaces == null)
				{
					colorSpaces = new PDFDictionary();
					resDict["/ColorSpace"] = colorSpaces;
				}

				// add color space, if not exists already.
				if (colorSpaces[cs.Name] != null)
				{
					// If the key is already taken, the raw color space is returned without
					// scanning, and fCSName stays null.
					return cs.RawColorSpace;
				}

				// check if there already is an equivalent entry
				string[] keys = colorSpaces.Keys;
				// The default result is null when the raw color space is not an array.
				retColorSpace = cs.RawColorSpace as PDFArray;
				foreach (string key in keys)
				{
					PDFArray o = colorSpaces.Array(key, null);
					// The first logically equal array wins. Its key goes back through fCSName and
					// nothing new is added.
					if (o.IsLogicalMatch(cs.RawColorSpace))
					{
						retColorSpace = o;
						fCSName = key;
						break;
					}
				}

				if (fCSName == null)
				{
					colorSpaces[cs.Name] = cs.RawColorSpace;
				}
			}
			else
			{
				retColorSpace = cs.RawColorSpace;

				// create pattern dict, if needed
				PDFDictionary patternDict = resDict.Dictionary("/Pattern", null);
				if (patternDict == null)
				{
					patternDict = new PDFDictionary();
					resDict["/Pattern"] = patternDict;
				}
				
				// add pattern, if not exists already.
				if (patternDict[cs.Name] != null)
				{
					return cs.RawColorSpace;
				}

				// The entry is stored under the pattern's own name.
				patternDict[(cs as PDFPatternColorSpace).Pattern.Name] = cs.RawColorSpace;
			}
			
			return retColorSpace;
		}

		internal virtual PDFCosObject CheckGraphicsState(PDFDictionary resourceDictionary, PDFCosObject gState)
		{
			if (resourceDictionary != null)
			{
				PDFDictionary graphicsStates = resourceDictionary.Dictionary("/ExtGState", null);
				if (graphicsStates != null)
				{
					// Graphics states are matched only by /Name used as a key in /ExtGState, and
					// an unnamed state is always returned unchanged.
					string name = gState.Dictionary.Name("/Name", "");
					if (name != "")
					{
						if (graphicsStates[name] != null)
						{
							return graphicsStates.indirectObject(name, null);
						}
					}
				}
			}
			return gState;
		}

		#endregion
	}
}
