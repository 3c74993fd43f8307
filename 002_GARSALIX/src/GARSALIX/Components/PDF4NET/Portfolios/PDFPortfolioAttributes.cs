/*
 * Exposes a PDF dictionary as a set of named custom attributes for a portfolio item or file
 * attachment annotation. The indexer turns each caller's key into a slash-prefixed encoded name
 * and then reads, stores or removes the entry under that name. AttributeKeys walks the same
 * dictionary, skips the type entry and decodes the other keys back. The public constructor builds
 * a fresh dictionary, and the internal one wraps an existing dictionary.
 */
using System;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents a collection of portfolio custom attributes for portfolio item or file attachment annotation.
    /// </summary>
    public class PDFPortfolioAttributes
    {
        #region Fields

        /// <summary>
        /// When built by the internal constructor, this is the caller's own dictionary object, so
        /// writes through the indexer change that dictionary directly.
        /// </summary>
        private PDFDictionary rawDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFPortfolioAttributes"/> class.
        /// </summary>
        public PDFPortfolioAttributes()
        {
            rawDictionary = new PDFDictionary();
            // A new attribute set starts with its Type entry already present. AttributeKeys leaves
            // it out, and the setter refuses to overwrite it.
            rawDictionary[PDFName.Type] = new PDFName(PDFName.CollectionItem);
        }

        internal PDFPortfolioAttributes(PDFDictionary portfolioAttributesDictionary)
        {
            this.rawDictionary = portfolioAttributesDictionary;
        }

        #endregion

        #region Internal properties

        internal PDFDictionary Dictionary
        {
            get { return this.rawDictionary; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets an attribute value of a collection item having given key.
        /// </summary>
        public PDFObject this[string attributeKey]
        {
            get
            {
                // Checks attribute key.
                if (attributeKey == null || attributeKey.Length == 0)
                {
                    // An empty key throws ArgumentNullException too, not only a null key.
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
                }

                attributeKey = "/" + PDFNameEncoder.Encode(attributeKey);
                return rawDictionary[attributeKey];
            }
            set
            {
                // Checks attribute key.
                if (attributeKey == null || attributeKey.Length == 0)
                {
                    throw new ArgumentNullException("attributeKey", "Attribute key cannot be null or empty.");
                }

                // This reserved-key check compares the raw key before it is encoded, and only the
                // setter makes it.
                if (attributeKey == "Type")
                {
                    throw new ArgumentException("'Type' is a reserved key, it cannot be used as an attribute key.", "attributeKey");
                }

                attributeKey = "/" + PDFNameEncoder.Encode(attributeKey);
                // Assigning null deletes the entry rather than storing a null value.
                if (value != null)
                {
                    rawDictionary[attributeKey] = value;
                }
                else
                {
                    rawDictionary.Remove(attributeKey);
                }
            }
        }

        /// <summary>
        /// Gets all available collection item attribute keys.
        /// </summary>
        public string[] AttributeKeys
        {
            get
            {
                List<string> resultKeys = new List<string>();
                string[] keys = rawDictionary.Keys;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i] != PDFName.Type)
                    {
                        // Substring(1) drops the leading slash that the indexer prepends, and
                        // Decode reverses the name encoding before the key is returned.
                        string key = PDFNameEncoder.Decode(keys[i].Substring(1));
                        resultKeys.Add(key);
                    }
                }
                return resultKeys.ToArray();
            }
        }

        #endregion
    }
}
