using System;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Actions;
using GARSALIX.Components.PDF4NET.Graphics;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Collection of bookmarks
    /// </summary>
    public class PDFBookmarkCollection : PDFCollection<PDFBookmark, PDFBookmark>
    {
        private PDFDocument document;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">Parent of the collection</param>
        internal PDFBookmarkCollection(PDFBookmark parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Gets or sets the document that contains this bookmark collection.
        /// </summary>
        internal PDFDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
            }
        }

        /// <summary>
        /// Insert item into the underlying collection
        /// </summary>
        /// <param name="index">Index position</param>
        /// <param name="newItem">Item . PDFCollection.Items[index]</param>
        protected override void InsertItem(int index, PDFBookmark newItem)
        {
            // The item is inserted into the list first, because SetLinks reads its neighbours by
            // index from the updated Items.
            if (newItem == null)
                throw new ArgumentNullException("bookmark", "Bookmark cannot be null");

            //first make sure that it's in the underlying collection
            base.InsertItem(index, newItem);

            //make sure it has the correct parent
            newItem.Parent = parent;

            //check to see if it needs a parent
            if (parent == null)
            {
                //this is an outline item so
                PDFCosObject parentObject = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFCosObject)null);
                // Top-level items point at the /Outlines dictionary. This requires Document to
                // have been set on a root collection.
                if (parentObject != null)
                    newItem.Dictionary["/Parent"] = parentObject;
            }

            //set the links
            SetLinks(index, newItem);

            //get the count for bookmarks
            PDFDictionary countDictionary = null;
            if (parent != null)
                countDictionary = parent.RawBookmark.Dictionary;
            else countDictionary = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFDictionary)null);

            // The magnitude grows by one while the sign, and so the open or closed state, is kept.
            // A 0 count becomes 1, so a first child leaves the parent open.
            int count = countDictionary.GetValue("/Count", 0);
            if (count >= 0)
                ++count;
            else --count;

            countDictionary.SetNumber("/Count", count);
        }

        /// <summary>
        /// Set item in the collection at specified position
        /// </summary>
        /// <param name="index">Index position</param>
        /// <param name="newItem">New item value</param>
        protected override void SetItem(int index, PDFBookmark newItem)
        {
            if (newItem == null)
                throw new ArgumentNullException("bookmark", "Bookmark cannot be null");

            // The replaced item is unlinked and detached before the new one takes its slot.
            // SetLinks then rewires its neighbours.
            PDFBookmark oldItem = Items[index];

            oldItem.RawBookmark.Dictionary.Remove("/Prev");
            oldItem.RawBookmark.Dictionary.Remove("/Next");

            oldItem.Parent = null;
            if (parent == null)
                oldItem.RawBookmark.Dictionary.Remove("/Parent");

            base.SetItem(index, newItem);
            
            newItem.Parent = parent;
            if (parent == null)
            {
                PDFCosObject parentObject = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFCosObject)null);
                if (parentObject != null)
                    newItem.Dictionary["/Parent"] = parentObject;
            }

            SetLinks(index, newItem);
        }

        /// <summary>
        /// Hook method used by the underlying implementation
        /// </summary>
        /// <param name="index">Item index that is about to be removed</param>
        protected override void RemoveItem(int index)
        {
            PDFBookmark itemToRemove = Items[index];

            // The item is removed from the list first. Index and Count below then refer to the
            // shortened list, so index == Count means the last item was removed.
            base.RemoveItem(index);

            //check to see if the previous item needs to be relinked
            PDFDictionary previous = itemToRemove.RawBookmark.Dictionary.GetValue("/Prev", (PDFDictionary)null);
            if (previous != null)
                previous.Remove("/Next");

            //check to see if the next item needs to be relinked
            PDFDictionary next = itemToRemove.RawBookmark.Dictionary.GetValue("/Next", (PDFDictionary)null);
            if (next != null)
                next.Remove("/Prev");

            // The /Next and /Prev removals above leave the neighbours unlinked. These writes then
            // join the neighbours to each other using the removed item's own links.
            if (previous != null && next != null)
            {
                previous.SetValue("/Next", itemToRemove.RawBookmark.Dictionary.GetValue("/Next"));
                next.SetValue("/Prev", itemToRemove.RawBookmark.Dictionary.GetValue("/Prev"));
            }
            itemToRemove.RawBookmark.Dictionary.Remove("/Prev");
            itemToRemove.RawBookmark.Dictionary.Remove("/Next");

            //get the count for bookmarks
            PDFDictionary countDictionary = null;
            if (parent != null)
                countDictionary = parent.RawBookmark.Dictionary;
            else countDictionary = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFDictionary)null);

            //delete First,Last
            if (index == 0)
            {
                countDictionary.Remove("/First");
                if (this.Count > 0)
                    countDictionary.SetValue("/First", Items[0].RawBookmark);
            }
            if (index == this.Count)
            {
                countDictionary.Remove("/Last");
                if (this.Count > 0)
                    countDictionary.SetValue("/Last", Items[this.Count - 1].RawBookmark);
            }

            // The magnitude shrinks by one and the sign is kept. A 0 count becomes +1.
            int count = countDictionary.GetValue("/Count", 0);
            if (count > 0)
                --count;
            else ++count;

            countDictionary.SetNumber("/Count", count);

            itemToRemove.Parent = null;
        }

        /// <summary>
        /// Clear all the children
        /// </summary>
        protected override void ClearItems()
        {
            //find the dictionary holding the links
            PDFDictionary firstLink = null;
            // All children are cleared recursively before the list is emptied, so every nested
            // /Count and link is reset.
            if (parent != null)
                firstLink = parent.RawBookmark.Dictionary;
            else
                firstLink = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFDictionary)null);
            
            //reset pointers
            firstLink.Remove("/First");
            firstLink.Remove("/Last");

            //reset count
            firstLink.SetNumber("/Count", 0);

            //clear children
            foreach(PDFBookmark item in this.Items)
            {
                item.Bookmarks.Clear();
            }
            base.ClearItems();            
        }

        /// <summary>
        /// Rewires /Prev and /Next around the item at index and updates /First and /Last on the
        /// parent. Neighbours have Modified reset so that relinking alone does not mark them as
        /// changed.
        /// </summary>
        private void SetLinks(int index, PDFBookmark newItem)
        {
            if (index == 0)
            {
                newItem.RawBookmark.Dictionary.Remove("/Prev");
                if (this.Count > 1)
                {
                    newItem.RawBookmark.Dictionary.SetValue("/Next", Items[1].RawBookmark);
                    Items[1].RawBookmark.Dictionary.SetValue("/Prev", newItem.RawBookmark);
                    Items[1].RawBookmark.Dictionary.Modified = false;
                }
                else newItem.RawBookmark.Dictionary.Remove("/Next");

                PDFDictionary countDictionary = null;
                if (parent != null)
                    countDictionary = parent.RawBookmark.Dictionary;
                else
                    countDictionary = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFDictionary)null);
                
                countDictionary.SetValue("/First", newItem.RawBookmark);
            }
            // When the list has a single item, both branches run: the item becomes /First and
            // /Last and has no links.
            if (index == this.Count - 1)
            {
                newItem.RawBookmark.Dictionary.Remove("/Next");
                if (this.Count > 1)
                {
                    newItem.RawBookmark.Dictionary.SetValue("/Prev", Items[index - 1].RawBookmark);
                    Items[index - 1].RawBookmark.Dictionary.SetValue("/Next", newItem.RawBookmark);
                    Items[index - 1].RawBookmark.Dictionary.Modified = false;
                }
                else newItem.RawBookmark.Dictionary.Remove("/Prev");

                
                PDFDictionary countDictionary = null;
                if (parent != null)
                    countDictionary = parent.RawBookmark.Dictionary;
                else
                    countDictionary = document.File.Parser.DocumentCatalog.Dictionary.GetValue("/Outlines", (PDFDictionary)null);

                countDictionary.SetValue("/Last", newItem.RawBookmark);
            }
            if (index > 0 && index < this.Count - 1)
            {
                newItem.RawBookmark.Dictionary.SetValue("/Prev", Items[index - 1].RawBookmark);
                Items[index - 1].RawBookmark.Dictionary.SetValue("/Next", newItem.RawBookmark);
                Items[index - 1].RawBookmark.Dictionary.Modified = false;
                newItem.RawBookmark.Dictionary.SetValue("/Next", Items[index + 1].RawBookmark);
                Items[index + 1].RawBookmark.Dictionary.SetValue("/Prev", newItem.RawBookmark);
                Items[index + 1].RawBookmark.Dictionary.Modified = false;
            }
        }


		/// <summary>
		/// Adds a bookmark to the collection.
		/// </summary>
		/// <param name="title">The text associated with the bookmark.</param>
		/// <param name="bookmarkColor">The color used to draw the bookmark.</param>
		/// <param name="expanded">Specifies if the sub-bookmarks are visible or not. Note that this setting will affect the children only, not the bookmark that we are adding.</param>
		/// <param name="displayStyle">Specifies the display style of the bookmark.</param>
		/// <param name="destinationPage">The destination page for this bookmark.</param>
		/// <param name="topDestination">The top Y coordinate for the destination page.</param>
		/// <returns>The created bookmark.</returns>
		public PDFBookmark Add( System.String title, PDFRgbColor bookmarkColor, System.Boolean expanded, PDFBookmarkDisplayStyle displayStyle, PDFPage destinationPage, System.Double topDestination )
		{
			PDFBookmark bookmark = new PDFBookmark();
			bookmark.Title = title;
			bookmark.Color = bookmarkColor;
			// Expanded is set while the bookmark has no children, so /Count is 0, and negating 0
			// leaves it expanded either way.
			bookmark.Expanded = expanded;
			bookmark.DisplayStyle = displayStyle;

			PDFGoToAction goToAction = new PDFGoToAction();
			goToAction.Destination = new PDFPageDestination();
			goToAction.Destination.Page = destinationPage;
			goToAction.Destination.Top = topDestination;

			bookmark.Action = goToAction;

			base.Add( bookmark );

			return bookmark;
		}
    }
}
