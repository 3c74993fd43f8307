using System;
using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents the portfolio schema's field.
    /// </summary>
    public class PDFPortfolioSchemaField
    {
        PDFDictionary field;

        /// <summary>
        /// Index order matters: the Type getter and setter convert between these positions and enum
        /// values by casting.
        /// </summary>
        static string[] types = new string[]
        {
            "/S",
            "/D",
            "/N",
            "/F",
            "/Desc",
            "/ModDate",
            "/CreationDate",
            "/Size"
        };

        /// <summary>
        /// Creates a new <see cref="PDFPortfolioSchemaField"/> instance.
        /// </summary>
        public PDFPortfolioSchemaField()
        {
            this.field = new PDFDictionary();
            this.field["/Type"] = new PDFName("/CollectionField");
        }

        internal PDFPortfolioSchemaField(PDFDictionary portfolioSchemaFieldDictionary)
        {
            this.field = portfolioSchemaFieldDictionary;
        }

        #region Properties

        internal PDFDictionary Dictionary
        {
            get { return this.field; }
        }

        /// <summary>
        /// Gets or sets the field's PDF type. 
        /// A value of NoType or Unknown will cause an exception.
        /// </summary>
        public PDFPortfolioSchemaFieldType Type
        {
            get
            {
                PDFPortfolioSchemaFieldType type = PDFPortfolioSchemaFieldType.NoType;
                string strType = field.GetString("/Subtype", null);
                if (strType != null)
                {
                    // An unrecognised /Subtype gives IndexOf -1, which casts to whichever enum
                    // value is -1.
                    int index = Array.IndexOf<string>(types, strType);
                    type = (PDFPortfolioSchemaFieldType)index;
                }
                return type;
            }
            set
            {
                // Negative enum values are refused. A value at or past the array length would
                // index out of range here.
                if ((int)value < 0)
                {
                    throw new ArgumentOutOfRangeException("Type", "Field type cannot be NoType or Unknown.");
                }
                string strType = types[(int)value];
                field["/Subtype"] = new PDFName(strType);
            }
        }

        /// <summary>
        /// Gets or sets the field's name, this value will show up in the portfolio navigation
        /// user interface.
        /// </summary>
        public string Name
        {
            // Returns null when /N is absent, unlike the folder name, which defaults to an empty
            // string.
            get { return this.field.GetString("/N", null); }
            set
            {
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Name", "Field name cannot be null or empty.");
                }
                this.field["/N"] = new PDFString(value);
            }
        }

        /// <summary>
        /// Gets or sets the order of the field's information in the portfolio navigation
        /// user interface. The default value is zero.
        /// </summary>
        public int Order
        {
            get { return this.field.GetInt("/O", 0); }
            set { this.field["/O"] = new PDFNumber((double)value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the field's information is shown in the
        /// portfolio navigation user interface.
        /// </summary>
        public bool Visible
        {
            // Both flags default to true when the key is missing.
            get { return this.field.GetBoolean("/V", true); }
            set { this.field["/V"] = new PDFBoolean(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the field's information can be edited
        /// from the portfolio navigation user interface.
        /// </summary>
        public bool Editable
        {
            get { return this.field.GetBoolean("/E", true); }
            set { this.field["/E"] = new PDFBoolean(value); }
        }

        #endregion
    }
}
