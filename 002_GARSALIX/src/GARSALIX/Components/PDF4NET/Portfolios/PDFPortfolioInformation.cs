using System;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents a PDF portfolio.
    /// </summary>
    public class PDFPortfolioInformation
    {
        PDFDictionary collection;
        PDFDocumentAttachment document;
        PDFPortfolioSortInformation sort;
        PDFPortfolioSchema schema;
        PDFPortfolioFolder rootFolder;

        /// <summary>
        /// Creates a new <see cref="PDFPortfolioInformation"/> instance.
        /// </summary>
        public PDFPortfolioInformation()
        {
            this.collection = new PDFDictionary();
            // A new portfolio starts with only /Type. View, sort and schema are added when set.
            this.collection["/Type"] = new PDFName("/Collection");
        }

        internal PDFPortfolioInformation(PDFDictionary portfolioDictionary)
        {
            this.collection = portfolioDictionary;
            PDFDictionary sort = portfolioDictionary.GetDictionary("/Sort", null);
            if (sort != null)
            {
                this.sort = new PDFPortfolioSortInformation(sort);
            }
            PDFDictionary schema = portfolioDictionary.GetDictionary("/Schema", null);
            if (schema != null)
            {
                this.schema = new PDFPortfolioSchema(schema);
            }
        }

        #region Properties

        /// <summary>
        /// Gets the internal dictionary associated with this object.
        /// </summary>
        public PDFDictionary Dictionary
        {
            get { return this.collection; }
        }

        /// <summary>
        /// Gets or sets the portfolio's view mode.
        /// </summary>
        public PDFPortfolioViewMode ViewMode
        {
            get
            {
                PDFPortfolioViewMode mode = PDFPortfolioViewMode.Details;
                // /View defaults to /D when absent, and an unrecognised name also falls back to
                // Details.
                string viewmode = this.collection.GetName("/View", "/D");
                switch (viewmode)
                {
                    case "/D":
                        mode = PDFPortfolioViewMode.Details;
                        break;
                    case "/T":
                        mode = PDFPortfolioViewMode.Tile;
                        break;
                    case "/H":
                        mode = PDFPortfolioViewMode.Hidden;
                        break;
                }

                return mode;
            }
            set
            {
                // Writes the first letter of the enum name, e.g. Tile becomes /T. This round-trips
                // only while each member's name starts with the letter the getter expects.
                string viewmode = "/" + value.ToString().Substring(0, 1);
                this.collection["/View"] = new PDFName(viewmode);
            }
        }

        /// <summary>
        /// Gets or sets the portfolio's startup attachment that will be displayed inside
        /// the portfolio navigation user interface.
        /// This property can be null when not used.
        /// </summary>
        public PDFDocumentAttachment StartupDocument
        {
            // Held only in memory; this class writes nothing to the collection dictionary for it.
            get { return this.document; }
            set { this.document = value; }
        }

        /// <summary>
        /// Gets or sets the portfolio sort information, this determines how the file attachments
        /// will be sorted. This property can be null when is not used.
        /// </summary>
        public PDFPortfolioSortInformation SortInformation
        {
            get { return this.sort; }
            set
            {
                if (this.sort != value)
                {
                    this.sort = value;
                    if (this.sort != null)
                    {
                        this.collection["/Sort"] = this.sort.Dictionary;
                    }
                    else
                    {
                        this.collection.RemoveElement("/Sort");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the portfolio's schema, this determines which file attachment's
        /// extended data properties will be shown inside the portfolio navigation user interface.
        /// This property can be null when is not used.
        /// </summary>
        public PDFPortfolioSchema Schema
        {
            get { return this.schema; }
            set
            {
                if (this.schema != value)
                {
                    this.schema = value;
                    if (this.schema != null)
                    {
                        this.collection["/Schema"] = this.schema.Dictionary;
                    }
                    else
                    {
                        this.collection.RemoveElement("/Schema");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the portfolio's root folder (/Folders); its child folders hold the files
        /// whose Folder they are. This property can be null when folders are not used.
        /// </summary>
        public PDFPortfolioFolder RootFolder
        {
            get { return this.rootFolder; }
            set
            {
                this.rootFolder = value;
                if (value != null)
                {
                    this.collection["/Folders"] = value.FolderObject;
                }
                else
                {
                    this.collection.RemoveElement("/Folders");
                }
            }
        }

        #endregion
    }
}
