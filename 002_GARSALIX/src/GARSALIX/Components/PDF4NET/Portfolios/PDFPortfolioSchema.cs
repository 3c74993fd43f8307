/*
 * Wraps a /CollectionSchema dictionary and mirrors its field dictionaries in a .NET dictionary
 * keyed by PDF name. Public keys are plain strings. The indexer turns them into stored keys as "/"
 * plus UnicodeToHex, and FieldKeys turns them back. Every setter writes both the PDF dictionary
 * and the mirror, so the two stay in step.
 */
using System;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents the portfolio schema.
    /// </summary>
    public class PDFPortfolioSchema
    {
        PDFDictionary schema;
        Dictionary<string, PDFPortfolioSchemaField> fields;

        /// <summary>
        /// Creates a new <see cref="PDFPortfolioSchema"/> instance.
        /// </summary>
        public PDFPortfolioSchema()
        {
            this.schema = new PDFDictionary();
            this.schema["/Type"] = new PDFName("/CollectionSchema");
            this.fields = new Dictionary<string, PDFPortfolioSchemaField>();
        }

        internal PDFPortfolioSchema(PDFDictionary portfolioSchemaDictionary)
        {
            this.schema = portfolioSchemaDictionary;
            this.fields = new Dictionary<string, PDFPortfolioSchemaField>();
            // Only entries that GetDictionary returns as dictionaries become fields. Their keys
            // are kept exactly as read, so the indexer finds them only if they match the "/" plus
            // hex form it builds.
            string[] keys = portfolioSchemaDictionary.Keys;
            foreach (string key in keys)
            {
                PDFDictionary fieldDic = portfolioSchemaDictionary.GetDictionary(key, null);
                if (fieldDic != null)
                {
                    PDFPortfolioSchemaField field = new PDFPortfolioSchemaField(fieldDic);
                    fields[key] = field;
                }
            }
        }

        #region Properties

        internal PDFDictionary Dictionary
        {
            get { return this.schema; }
        }

        /// <summary>
        /// Gets or sets an item in the portfolio schema using the field key.
        /// </summary>
        public PDFPortfolioSchemaField this[string fieldKey]
        {
            get 
            {
                if (fieldKey == null || fieldKey.Length == 0)
                {
                    throw new ArgumentNullException("fieldKey", "Field key cannot be null or empty.");
                }
                // Encoded the same way as in the setter. A key that is not present gives null, not
                // an exception.
                fieldKey = "/"+ PDFTextObject.UnicodeToHex(fieldKey);
                if (this.fields.ContainsKey(fieldKey))
                {
                    return this.fields[fieldKey];
                }
                return null;
            }
            set
            {
                if (fieldKey == null || fieldKey.Length == 0)
                {
                    throw new ArgumentNullException("fieldKey", "Field key cannot be null or empty.");
                }
                // Checked on the raw key, before encoding.
                if (fieldKey == "Type")
                {
                    throw new ArgumentException("fieldKey", "'Type' is a reserved key, it cannot be used as a field key.");
                }
                fieldKey = "/" + PDFTextObject.UnicodeToHex(fieldKey);
                // A non-null value goes into both stores. A null value removes the key from both,
                // and removing a missing key is simply skipped in the mirror.
                if (value != null)
                {
                    this.schema[fieldKey] = value.Dictionary;
                    this.fields[fieldKey] = value;
                }
                else
                {
                    if (this.fields.ContainsKey(fieldKey))
                    {
                        this.fields.Remove(fieldKey);
                    }
                    this.schema.RemoveElement(fieldKey);
                }
            }
        }

        /// <summary>
        /// Gets the schema's field keys
        /// </summary>
        public string[] FieldKeys
        {
            get 
            {
                string[] keys = new string[this.fields.Count];
                this.fields.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    // Drops the leading "/" added by the indexer, then decodes the hex back to the
                    // caller's text.
                    keys[i] = PDFTextObject.HexToUnicode(keys[i].Substring(1));
                }
                return keys;
            }
        }

        #endregion
    }
}
