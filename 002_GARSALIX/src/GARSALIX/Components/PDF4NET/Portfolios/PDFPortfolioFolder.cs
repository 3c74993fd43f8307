using System;
using System.Collections.Generic;
using System.Text;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics.Shapes;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents a folder in a PDF portfolio.
    /// </summary>
    public class PDFPortfolioFolder
    {
        /// <summary>
        /// Backing COS object; every property below reads and writes its dictionary directly, so
        /// the wrapper holds no state of its own except the cached parent, attributes and image.
        /// </summary>
        PDFCosObject folder;
        PDFPortfolioFolder parent;
        PDFPortfolioFolderCollection children;
        PDFPortfolioAttributes attributes;
        PDFImage image;

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="PDFPortfolioFolder"/> instance.
        /// </summary>
        public PDFPortfolioFolder()
            : this(new PDFCosObject())
        {
            folder.Dictionary.AddName("/Type", "/Folder");
            // Both dates are stamped only for folders created in code; folders loaded through the
            // internal constructor keep whatever dates the file holds.
            CreationDate = DateTime.Now;
            ModifyDate = DateTime.Now;
        }

        /// <summary>
        /// Creates a new <see cref="PDFPortfolioFolder"/> instance with the specified name.
        /// </summary>
        /// <param name="name">The folder name.</param>
        public PDFPortfolioFolder(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// Used when loading: the child collection is built at once from this object's /Child and
        /// /Next chain, so the whole subtree is wrapped recursively.
        /// </summary>
        internal PDFPortfolioFolder(PDFCosObject folderObject)
        {
            folder = folderObject;
            children = new PDFPortfolioFolderCollection(this);
        } 

        #endregion

        #region Properties

        /// <summary>
        /// Represents the <see cref="PDFCosObject"/> used to store this object, when
        /// a new instance is created it will be associated with an empty dictionary.
        /// The <see cref="PDFPortfolioFolder"/> is read from this object.
        /// </summary>
        internal PDFCosObject FolderObject
        {
            get { return folder; }
            set { folder = value; }
        }

        /// <summary>
        /// Returns -1 when no /ID is stored, which GetMaxID treats as "no ID yet".
        /// </summary>
        internal int ID
        {
            get { return Dictionary.GetInt("/ID", -1); }
            set { Dictionary.AddInt("/ID", value); }
        }

        /// <summary>
        /// Gets the internal dictionary associated with this object.
        /// </summary>
        public PDFDictionary Dictionary
        {
            get { return FolderObject.Dictionary; }
        }

        /// <summary>
        /// Gets or sets the folder's name.
        /// </summary>
        public string Name
        {
            get { return folder.Dictionary.GetString("/Name", ""); }
            set
            {
                // An empty name is rejected like null, so a folder that has a name always has a
                // non-empty one.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Name", "Folder name cannot be null or empty");
                }
                folder.Dictionary.SetString("/Name", value);
            }
        }

        /// <summary>
        /// Gets or sets the folder's description.
        /// This property is empty when there is no description set.
        /// </summary>
        public string Description
        {
            get { return folder.Dictionary.GetString("/Desc", ""); }
            set
            {
                // Null removes the key while an empty string is stored, so the getter cannot tell
                // "no description" from an empty one.
                if (value != null)
                {
                    folder.Dictionary.SetString("/Desc", value);
                }
                else
                {
                    folder.Dictionary.RemoveElement("/Desc");
                }
            }
        }

        /// <summary>
        /// Gets or sets the folder's creation date.
        /// This property has no a value set when is DateTime.MinValue.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                DateTime date = DateTime.MinValue;
                string strDate = folder.Dictionary.GetString("/CreationDate", "");
                if (strDate != "")
                {
                    // An empty string means "not set" and maps to DateTime.MinValue rather than
                    // being parsed.
                    date = Utils.Local.DatetimeFromPDFString(strDate);
                }
                return date;
            }
            set
            {
                folder.Dictionary.SetString("/CreationDate", value);
            }
        }

        /// <summary>
        /// Gets or sets the folder's modification date.
        /// This property has no a value set when is DateTime.MinValue.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                DateTime date = DateTime.MinValue;
                string strDate = folder.Dictionary.GetString("/ModDate", "");
                if (strDate != "")
                {
                    date = Utils.Local.DatetimeFromPDFString(strDate);
                }
                return date;
            }
            set
            {
                folder.Dictionary.SetString("/ModDate", value);
            }
        }

        /// <summary>
        /// Gets or sets the folder's parent.
        /// This property will be null for the root folder.
        /// </summary>
        public PDFPortfolioFolder Parent
        {
            get { return this.parent; }
            internal set
            {
                // Writes /Parent only on a real change; setting null removes the back reference so
                // a detached folder no longer points into the tree.
                if (value != this.parent)
                {
                    this.parent = value;
                    if (this.parent != null)
                    {
                        folder.Dictionary.AddElement("/Parent", this.parent.FolderObject);
                    }
                    else
                    {
                        folder.Dictionary.RemoveElement("/Parent");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the folder's child folder collection.
        /// </summary>
        public PDFPortfolioFolderCollection Folders
        {
            get { return children; }
        }

        /// <summary>
        /// Gets or sets the folder's attributes where custom data can be set via the
        /// <see cref="PDFPortfolioAttributes"/> class.
        /// This property is null when is not set.
        /// </summary>
        public PDFPortfolioAttributes PortfolioAttributes
        {
            get { return this.attributes; }
            set
            {
                // Reference comparison: assigning the same instance again does nothing, and
                // assigning another instance replaces the /CI entry.
                if (this.attributes != value)
                {
                    this.attributes = value;
                    if (this.attributes != null)
                    {
                        this.Dictionary["/CI"] = this.attributes.Dictionary;
                    }
                    else
                    {
                        this.Dictionary.RemoveElement("/CI");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the folder's image, this image is shown when the portfolio's view
        /// mode is Tile. This property is null when is not set.
        /// </summary>
        public PDFImage Image
        {
            get { return this.image; }
            set
            {
                if (this.image != value)
                {
                    this.image = value;
                    if (this.image != null)
                    {
                        this.Dictionary["/Thumb"] = this.image.ImageObject;
                    }
                    else
                    {
                        this.Dictionary.RemoveElement("/Thumb");
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Depth-first maximum of /ID over this folder and all descendants; a tree with no IDs
        /// yields -1.
        /// </summary>
        internal int GetMaxID()
        {
            int maxID = -1;
            if (maxID < this.ID)
            {
                maxID = this.ID;
            }
            for (int i = 0; i < this.children.Count; i++)
            {
                int id = this.children[i].GetMaxID();
                if (maxID < id)
                {
                    maxID = id;
                }
            }
            return maxID;
        }

        /// <summary>
        /// Numbers folders in pre-order; e.g. starting at 1 with a root that has two leaf children
        /// gives 1, 2, 3 and leaves id at 4.
        /// </summary>
        internal void SetFolderID(ref int id)
        {
            this.ID = id;
            id++;
            for (int i = 0; i < this.children.Count; i++)
            {
                this.children[i].SetFolderID(ref id);
            }
        }

        /// <summary>
        /// Depth-first search by /ID; returns the first match in pre-order, or null when no folder
        /// carries that ID.
        /// </summary>
        internal PDFPortfolioFolder GetFolderWithCosObject(int id)
        {
            PDFPortfolioFolder folder = null;
            if (this.ID == id)
            {
                folder = this;
            }
            else
            {
                for (int i = 0; i < this.children.Count; i++)
                {
                    folder = this.children[i].GetFolderWithCosObject(id);
                    if (folder != null)
                    {
                        break;
                    }
                }
            }
            return folder;
        }

        #endregion
    }
}
