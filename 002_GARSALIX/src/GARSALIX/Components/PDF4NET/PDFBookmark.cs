using System;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Actions;
using GARSALIX.Components.PDF4NET.Graphics;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Class is used to define a bookmark within the PDF file.
    /// </summary>
    public class PDFBookmark
    {
        /// <summary>
        /// The object representing this bookmark within the PDF file.
        /// </summary>
        private PDFCosObject _rawBookmark;

        /// <summary>
        /// The parent of this bookmark
        /// </summary>
        private PDFBookmark _parent = null;

        /// <summary>
        /// The children of this bookmark.
        /// </summary>
        private PDFBookmarkCollection _bookmarks;

        private PDFAction _action;
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PDFBookmark() : this(new PDFCosObject())
        {
            // /Count is set to 0 so that a new bookmark counts as expanded, because Expanded is
            // Count >= 0.
            _rawBookmark.Dictionary.SetNumber("/Count", 0);
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rawBookmark">The object representing this bookmark within the PDF file.</param>
        internal PDFBookmark(PDFCosObject rawBookmark)
        {
            _bookmarks = new PDFBookmarkCollection( this );
            _rawBookmark = rawBookmark;
        }


        /// <summary>
        /// Gets or sets the object representing this bookmark within the PDF file.
        /// </summary>
        internal PDFCosObject RawBookmark
        {
            get
            {
                return _rawBookmark;
            }
            set
            {
                _rawBookmark = value;
            }
        }

        /// <summary>
        /// Gets the dictionary related to this bookmark.
        /// </summary>
        public PDFDictionary Dictionary
        {
            get
            {
                return this.RawBookmark.Dictionary;
            }
        }

        /// <summary>
        /// Gets or sets the title of the bookmark.
        /// </summary>
        public string Title
        {
            get
            {
                return _rawBookmark.Dictionary.GetValue("/Title", "");
            }
            set
            {
                // Assigning null removes the title. The getter then returns an empty string.
                if (value == null)
                {
                    _rawBookmark.Dictionary.Remove("/Title");
                }
                else _rawBookmark.Dictionary.SetString( "/Title", value );
            }
        }


        /// <summary>
        /// Gets or sets the parent of the bookmark.
        /// </summary>
        public PDFBookmark Parent
        {
            get
            {
                return _parent;
            }
            internal set
            {
                // Comparing by reference avoids rewriting /Parent when the same parent is assigned
                // again.
                if ((object)value != (object)_parent)
                {
                    _parent = value;

                    if (_parent != null)
                    {
                        _rawBookmark.Dictionary.SetCosObject("/Parent", _parent.RawBookmark);
                    }
                    else _rawBookmark.Dictionary.Remove("/Parent");
                }
            }
        }


        /// <summary>
        /// Gets the collection of bookmarks on the next level.
        /// Note that the child bookmarks are visible only if the Expanded property of this one is set to true.
        /// </summary>
        public PDFBookmarkCollection Bookmarks
        {
            get
            {
                return _bookmarks;
            }
        }


        /// <summary>
        /// Gets or sets the color used to display this bookmark
        /// </summary>
        public PDFRgbColor Color
        {
            get
            {
                PDFArray colorArray = _rawBookmark.Dictionary.GetValue("/C", (PDFArray)null);
                if (colorArray != null)
                {
                    // The stored components run from 0 to 1 and are scaled with rounding. For
                    // example, 0.5 gives 128. An array shorter than three entries makes the
                    // indexing throw.
                    double[] color = colorArray.ToArray();
                    return new PDFRgbColor((byte)(255 * color[0] + .5), (byte)(255 * color[1] + .5), (byte)(255 * color[2] + .5));
                }
                else return new PDFRgbColor(0, 0, 0);
            }
            set
            {
                double[] color = new double[] { value.R / 255.0, value.G / 255.0, value.B / 255.0 };
                PDFArray colorArray = new PDFArray(color);
                _rawBookmark.Dictionary.SetArray( "/C", colorArray );
            }
        }


        /// <summary>
        /// Gets or sets the bookmark's display style
        /// </summary>
        public PDFBookmarkDisplayStyle DisplayStyle
        {
            get
            {
                // Values above 3 read back as the default style 0.
                int style = _rawBookmark.Dictionary.GetValue("/F", 0);
                if (style > 3)
                    style = 0;
                return (PDFBookmarkDisplayStyle)style;
            }
            set
            {
                // Writes only when the value changes, so an unset /F stays absent while the style
                // is the default.
                if (value != this.DisplayStyle)
                {
                    int style = (int)value;
                    if (style < 0 || style > 3)
                        style = 0;

                    _rawBookmark.Dictionary.SetNumber( "/F", style);
                }
            }
        }


        /// <summary>
        /// Gets or sets the action to be performed when this bookmark is clicked.
        /// </summary>
        public PDFAction Action
        {
            get
            {
                return _action;
            }
            set
            {
                if ((object)_action != (object)value)
                {
                    _action = value;

                    if (_action == null)
                    {
                        _rawBookmark.Dictionary.Remove( "/A");
                    }
                    else
                    {
                        _rawBookmark.Dictionary.SetDictionary( "/A", _action.Dictionary);
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets the value whether this node is expanded
        /// </summary>
        public bool Expanded
        {
            // A zero count counts as expanded, so collapsing a bookmark with no children leaves it
            // at 0 and expanded.
            get
            {
                return (this.Count >= 0);
            }
            set
            {
                // The sign of /Count encodes whether the item is open, so negating it toggles the
                // state while keeping the magnitude.
                if (value != this.Expanded)
                    this.Count = -this.Count;
            }
        }


        /// <summary>
        /// Positive when the bookmark is open and its children are visible,
        /// negative when it is closed.
        /// </summary>
        internal int Count
        {
            get
            {
                return _rawBookmark.Dictionary.GetValue("/Count", 0);
            }
            set
            {
                if (value != this.Count)
                    _rawBookmark.Dictionary.SetNumber( "/Count", value);
            }
        }
    }
}
