/*
 * Writes a document catalog by handing each value in the catalog dictionary to the save steps,
 * with the /Pages entry always taken first. GetKeysWithPagesFirst builds the key order, and
 * AssignObjects, SaveObjects and SaveXref each walk that order the same way. Each value is handled
 * as an indirect object, a nested dictionary or an array, tested in that order. AssignObjects
 * passes a running offset from entry to entry and returns the final value.
 */
using System;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Catalog object whose referenced objects are processed with the /Pages entry first.
    /// </summary>
    internal class PDFCatalogObject : PDFCosObject
    {
        internal PDFCatalogObject()
        {
        }

        internal PDFCatalogObject(PDFDictionary dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Moves /Pages to the front by swapping it with the first key, so the other keys do not
        /// keep their relative order. For example, ["/Type", "/Outlines", "/Pages"] becomes
        /// ["/Pages", "/Outlines", "/Type"]. Keys returns a new array on each read, so the swap
        /// never changes the dictionary.
        /// </summary>
        private static string[] GetKeysWithPagesFirst(PDFDictionary dictionary)
        {
            string[] keys = dictionary.Keys;
            int pagesIndex = Array.IndexOf(keys, "/Pages");
            // An index of 0 means /Pages is already first, and -1 means it is absent; both leave
            // the keys as they are.
            if(pagesIndex > 0)
            {
                string firstKey = keys[0];
                keys[0] = "/Pages";
                keys[pagesIndex] = firstKey;
            }

            return keys;
        }

        internal override long AssignObjects(PDFDictionary dictionary, PDFSaveSession writer, long offset)
        {
            string[] keys = GetKeysWithPagesFirst(dictionary);

            foreach(string key in keys)
            {
                // The indirect-object check comes first. The dictionary overload below also
                // resolves an indirect object to its dictionary, so only direct dictionaries reach
                // that branch.
                PDFCosObject cosObject = dictionary.GetValue(key, (PDFCosObject) null);
                if(cosObject != null)
                {
                    // The offset returned by each child becomes the starting offset for the next
                    // key.
                    offset = cosObject.AssignObjects(writer, offset);
                    continue;
                }

                PDFDictionary childDictionary = dictionary.GetValue(key, (PDFDictionary) null);
                if(childDictionary != null)
                {
                    // Nested dictionaries go back through this override, so /Pages is moved to the
                    // front at every level.
                    offset = this.AssignObjects(childDictionary, writer, offset);
                    continue;
                }

                PDFArray array = dictionary.GetValue(key, (PDFArray) null);
                if(array != null)
                    offset = this.AssignObjects(array, writer, offset);
            }

            return offset;
        }

        internal override void SaveObjects(PDFDictionary dictionary, PDFSaveSession writer, PDFSecurityManager securityManager)
        {
            dictionary.GetValue("/Type", "");
            string[] keys = GetKeysWithPagesFirst(dictionary);

            foreach(string key in keys)
            {
                PDFCosObject cosObject = dictionary.GetValue(key, (PDFCosObject) null);
                if(cosObject != null)
                {
                    // Indirect objects are saved with a parent object id of 0.
                    cosObject.Save(writer, securityManager, 0);
                    continue;
                }

                PDFDictionary childDictionary = dictionary.GetValue(key, (PDFDictionary) null);
                if(childDictionary != null)
                {
                    this.SaveObjects(childDictionary, writer, securityManager);
                    continue;
                }

                PDFArray array = dictionary.GetValue(key, (PDFArray) null);
                if(array != null)
                    this.SaveObjects(array, writer, securityManager);
            }
        }

        internal override void SaveXref(PDFDictionary dictionary, PDFSaveSession writer)
        {
            dictionary.GetValue("/Type", "");
            string[] keys = GetKeysWithPagesFirst(dictionary);

            foreach(string key in keys)
            {
                PDFCosObject cosObject = dictionary.GetValue(key, (PDFCosObject) null);
                if(cosObject != null)
                {
                    cosObject.SaveXref(writer);
                    continue;
                }

                PDFDictionary childDictionary = dictionary.GetValue(key, (PDFDictionary) null);
                if(childDictionary != null)
                {
                    // Nested dictionaries are walked in the same Pages-first order as in the other
                    // two passes.
                    this.SaveXref(childDictionary, writer);
                    continue;
                }

                PDFArray array = dictionary.GetValue(key, (PDFArray) null);
                if(array != null)
                    this.SaveXref(array, writer);
            }
        }
    }
}
