/*
 * Wraps a /CollectionSort dictionary. /S holds the sort field keys and /A holds the matching
 * directions. A file may store either one as a single value or as an array. The getters turn both
 * shapes into .NET arrays, and the setters always write arrays. Field keys are stored as "/" plus
 * UnicodeToHex, the same form PDFPortfolioSchema uses for its keys. That lets a sort key name a
 * schema field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents an portfolio sort information. 
    /// </summary>
    public class PDFPortfolioSortInformation
    {
        PDFDictionary sort;

        /// <summary>
        /// Creates a new <see cref="PDFPortfolioSortInformation"/> instance.
        /// </summary>
        public PDFPortfolioSortInformation()
        {
            this.sort = new PDFDictionary();
            this.sort["/Type"] = new PDFName("/CollectionSort");
        }

        internal PDFPortfolioSortInformation(PDFDictionary portfolioSortDictionary)
        {
            this.sort = portfolioSortDictionary;
        }

        #region Properties

        internal PDFDictionary Dictionary
        {
            get { return this.sort; }
        }

        /// <summary>
        /// Gets or sets the sort direction of each sort field.
        /// Setting this property to null or to an empty array removes it.
        /// </summary>
        public bool[] Ascending
        {
            get
            {
                // Stays null when /A is missing or is neither an array nor a boolean.
                bool[] ascending = null;
                PDFArray varArray = this.sort.GetArray("/A", null);
                if (varArray == null)
                {
                    // A single boolean is wrapped in a one-element array so the loop below handles
                    // both shapes.
                    PDFBoolean varBoolean = this.sort["/A"] as PDFBoolean;
                    if (varBoolean != null)
                    {
                        varArray = new PDFArray();
                        varArray.Items.Add(varBoolean);
                    }
                }
                if (varArray != null)
                {
                    ascending = new bool[varArray.Length];
                    for (int i = 0; i < ascending.Length; i++)
                    {
                        // An entry that is not a boolean reads as true (ascending). Example:
                        // [false, 5] gives {false, true}.
                        PDFBoolean varBoolean = varArray[i] as PDFBoolean;
                        if (varBoolean != null)
                        {
                            ascending[i] = varBoolean.Value;
                        }
                        else
                        {
                            ascending[i] = true;
                        }
                    }
                }
                return ascending;
            }
            set
            {
                // Removing /A makes the getter return null, unlike SortFields, which refuses an
                // empty value.
                if (value == null || value.Length == 0)
                {
                    this.sort.RemoveElement("/A");
                }
                else
                {
                    PDFArray varArray = new PDFArray();
                    for (int i = 0; i < value.Length; i++)
                    {
                        varArray.Items.Add(new PDFBoolean(value[i]));
                    }
                    this.sort["/A"] = varArray;
                }
            }
        }

        /// <summary>
        /// Gets or sets the keys of the fields used for sorting.
        /// This property can't be set to null or to an empty array.
        /// </summary>
        public string[] SortFields
        {
            get
            {
                string[] sortValues = null;
                PDFArray varArray = this.sort.GetArray("/S", null);
                // A single name in /S is wrapped in a one-element array, so a getter result always
                // has at least one entry when /S exists.
                if (varArray == null)
                {
                    PDFName varName = this.sort["/S"] as PDFName;
                    if (varName != null)
                    {
                        varArray = new PDFArray();
                        varArray.Add(varName);
                    }
                }
                if (varArray != null)
                {
                    sortValues = new string[varArray.Length];
                    for (int i = 0; i < sortValues.Length; i++)
                    {
                        string varValue = varArray.GetString(i);
                        // The leading "/" is stripped before decoding, because the stored form is
                        // "/" plus the hex text written by the setter.
                        if (varValue.StartsWith("/"))
                        {
                            varValue = varValue.Substring(1);
                        }
                        varValue = PDFTextObject.HexToUnicode(varValue);
                        sortValues[i] = varValue;
                    }
                }
                return sortValues;
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    // Throws for both null and empty, so /S can never be removed through this
                    // property.
                    throw new ArgumentNullException("SortFields", "SortFields property cannot be null or an empty array.");
                }
                else
                {
                    PDFArray varArray = new PDFArray();
                    for (int i = 0; i < value.Length; i++)
                    {
                        string fieldValue ="/"+ PDFTextObject.UnicodeToHex(value[i]);
                        varArray.Add(new PDFName(fieldValue));
                    }
                    // Replaces the whole /S entry. /A is not touched, so its length can differ
                    // from the new number of keys.
                    this.sort["/S"] = varArray;
                }
            }
        }

        #endregion
    }
}
