/*
 * Keeps a folder's child list in step with the PDF structure, where the parent's /Child points to
 * the first child and each child's /Next points to the following sibling. The constructor follows
 * that chain to load existing folders. Each override of insert, replace and remove first changes
 * the list, then sets the folder's Parent and rewrites the /Child and /Next links around the index
 * involved. SetSameLevelConnection links a folder to its neighbours in the list.
 * GetLastFolderObject walks the stored chain to find the sibling before a given folder.
 */
using System;
using System.Collections.Generic;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Portfolios
{
    /// <summary>
    /// Represents the portfolio's folder collection.
    /// </summary>
    public class PDFPortfolioFolderCollection :PDFCollection<PDFPortfolioFolder,PDFPortfolioFolder>
    {
        PDFDocument doc;

        internal PDFPortfolioFolderCollection(PDFPortfolioFolder parent)
            : base(parent)
        {
            int index = 0;
            // Follows /Child, then each /Next, so Items ends up in the same order as the chain in
            // the file.
            for (PDFCosObject child = parent.Dictionary.GetObject("/Child", null);
                child != null;
                child = child.Dictionary.GetObject("/Next", null))
            {
                PDFPortfolioFolder folder = new PDFPortfolioFolder(child);
                // Calls base.InsertItem directly, which skips the override, so the links read from
                // the file are kept as they are and not rewritten.
                base.InsertItem(index, folder);
                index++;
            }
        }

        internal PDFDocument Document
        {
            get { return doc; }
            set { doc = value; }
        }

        #region Protected Methods

        /// <summary>
        /// Inserts an element into the <see cref="PDFPortfolioFolderCollection"/> at the 
        /// specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which newItem should be inserted.</param>
        /// <param name="newItem">The <see cref="PDFPortfolioFolder"/> to insert. The value cannot 
        /// be null.</param>
        protected override void InsertItem(int index, PDFPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder", "Folder cannot be null");
            }
            base.InsertItem(index, newItem);
            // The Parent setter also writes /Parent into the child's dictionary.
            newItem.Parent = this.parent;
            // Runs after the base insert, so Items already holds newItem at index and Count
            // includes it.
            SetSameLevelConnection(index, newItem);
        }

        /// <summary>
        /// Replaces the <see cref="PDFPortfolioFolder"/> element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which newItem should be inserted.</param>
        /// <param name="newItem">The new value for the element at the specified index.
        /// The value cannot be null.</param>
        protected override void SetItem(int index, PDFPortfolioFolder newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("folder", "Folder cannot be null");
            }
            // Unlinks the old folder while the stored chain still holds it. Example with A, B, C
            // where B is replaced by X: A loses /Next and B loses /Next. SetSameLevelConnection
            // then treats index 1 as a middle slot and links A to X and X to C.
            PDFPortfolioFolder oldFolder = this.Items[index];
            PDFCosObject prevFolder = GetLastFolderObject(oldFolder.FolderObject);
            if (prevFolder != null)
            {
                prevFolder.Dictionary.RemoveElement("/Next");
            }
            oldFolder.Dictionary.RemoveElement("/Next");
            oldFolder.Parent = null;
            base.SetItem(index, newItem);
            newItem.Parent = this.parent;
            SetSameLevelConnection(index, newItem);
        }

        /// <summary>
        /// Removes the element at the specified index of the collection. 
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            PDFPortfolioFolder old = this.Items[index];
            base.RemoveItem(index);
            // Safe to do after base.RemoveItem because the walk uses the dictionaries, where old
            // is still linked. Example removing B from A, B, C: prev is A, next is C, so A's /Next
            // becomes C.
            PDFCosObject prevFolder = GetLastFolderObject(old.FolderObject);
            if (prevFolder != null)
            {
                prevFolder.Dictionary.RemoveElement("/Next");
            }
            PDFCosObject nextFolder = old.Dictionary.GetObject("/Next", null);
            if (prevFolder != null && nextFolder != null)
            {
                prevFolder.Dictionary["/Next"] = nextFolder;
            }
            old.Dictionary.RemoveElement("/Next");
            // Removing the first folder leaves nothing before it to relink. Instead /Child moves
            // to the new first item, or is dropped when the list is now empty.
            if (index == 0)
            {
                parent.Dictionary.RemoveElement("/Child");
                if (Count > 0)
                {
                    parent.Dictionary.AddObject("/Child", this.Items[0].FolderObject);
                }
            }
            old.Parent = null;
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            this.parent.Dictionary.RemoveElement("/Child");
            foreach (PDFPortfolioFolder folder in this.Items)
            {
                // Clearing each child's own collection recurses down the tree, so every /Child
                // below is dropped as well.
                folder.Folders.Clear();
            }
            base.ClearItems();
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Index 0 wins even when it is also the last index (Count 1). The new folder points to the
        /// old first folder and becomes /Child. At the end, it gets no /Next and its predecessor
        /// points to it. In the middle, it is linked both ways. Example: inserting X at 1 into A, C
        /// gives Count 3 and the links A to X and X to C.
        /// </summary>
        private void SetSameLevelConnection(int index, PDFPortfolioFolder newFolder)
        {
            if (index == 0)
            {
                if (Count > 1)
                {
                    newFolder.Dictionary["/Next"] = this.Items[1].FolderObject;
                }
                this.parent.Dictionary["/Child"] = newFolder.FolderObject;
            }
            else if (index == Count - 1)
            {
                newFolder.Dictionary.RemoveElement("/Next");
                if (Count > 1)
                {
                    this.Items[index - 1].Dictionary.AddObject("/Next", newFolder.FolderObject);
                }
            }
            else
            {
                this.Items[index - 1].Dictionary.AddObject("/Next", newFolder.FolderObject);
                newFolder.Dictionary.AddObject("/Next", this.Items[index + 1].FolderObject);
            }
        }

        private PDFCosObject GetLastFolderObject(PDFCosObject folder)
        {
            PDFCosObject prevFolder = null;
            folder.Dictionary.GetObject("/Parent", null);
            // Stops at folder and returns the sibling just before it. It returns null when folder
            // is the first child, and the last sibling when folder is not in the chain.
            for (PDFCosObject child = this.parent.Dictionary.GetObject("/Child", null);
                child != null && child != folder;
                child = child.Dictionary.GetObject("/Next", null))
            {
                prevFolder = child;
            }
            return prevFolder;
        }

        #endregion
    }
}
