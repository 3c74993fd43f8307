/*
 * Holds one indirect PDF object, made of a dictionary of entries and an optional byte stream, and
 * carries out its part of a save. A save runs in stages that share per-session markers.
 * AssignObjects (or AssignCatalogObjects or UnLink) numbers this object and everything reachable
 * from its dictionary. Save then writes each object's body and records where it starts, and
 * SaveXref turns those start positions into cross-reference rows or entries. Each stage walks
 * nested dictionaries and arrays recursively and checks the session ID so that an object reached
 * twice, or through a cycle, is handled once. /Parent links are taken out of the dictionary during
 * these walks and put back afterwards.
 */
using GARSALIX.Components.PDF4NET;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Cos object in the PDF.
    /// Note: this object can also have a stream associated with it.
	/// </summary>
	/// <remarks>
	/// <para>COS objects are the fundemental units of an Acrobat PDF files.</para>
	/// <para>COS objects consists of dictionaries and streams.</para>
	/// <para>For more information on these objects see ISO32000</para>
	/// </remarks>
	public partial class PDFCosObject : PDFObject
	{
        /// <summary>
        /// Byte position in the destination stream where Save last wrote this object's "N 0 obj"
        /// header. SaveXref and the partial-flush xref entry both read it, and it stays 0 until the
        /// object is first written.
        /// </summary>
        long m_offset;
        bool m_isDisposed = false;

        /// <summary>
        /// ID of the last save session whose numbering pass reached this object. AssignObjects
        /// compares it with session.SessionID so each object is numbered at most once per session,
        /// which also ends cycles.
        /// </summary>
        private int m_saveSessionID = 0;
        private bool m_modified = false;

        private PDFDictionary m_dictionary = null;
        private long m_sequenceNumber = 0;
        /// <summary>
        /// Nonzero when the object came from an existing file. In an incremental update a modified
        /// object is renumbered only while this or m_objectID is still 0.
        /// </summary>
        private long m_sourceObjectID = 0;
        /// <summary>
        /// Number written in the "N 0 obj" header and used as the xref key. A value of 0 means the
        /// object has no number yet, and ResetObjectNumber relies on that.
        /// </summary>
        private long m_objectID = 0;
        /// <summary>
        /// Raw, unencoded stream bytes. When this is null, Save writes no stream section and sets
        /// no /Length.
        /// </summary>
        private MemoryStream m_stream = null;

        /// <summary>
        /// Constructs a new instance of the <see cref="PDFCosObject"/> class.
        /// </summary>
        public PDFCosObject()
            : this(new PDFDictionary())
        { 
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="PDFCosObject"/> class.
        /// </summary>
        /// <param name="dictionary">The &lt;&lt; dictionary &gt;&gt; that will be associated with this object.</param>
        public PDFCosObject(PDFDictionary dictionary)
        {
            this.Dictionary = dictionary;
            // A newly built object counts as changed, so an incremental update both numbers it and
            // writes it.
            m_modified = true;
            m_sourceObjectID = 0;
        }

		#region Properties
        //
        //  Properties
        //

        internal long ObjectOffset
        {
            get { return m_offset; }
        }

        internal int SaveSessionID
        {
            get { return m_saveSessionID; }
            set { m_saveSessionID = value; }
        }

        internal bool Modified
        {
            // Either flag is enough, so a change made only inside the dictionary still marks the
            // object as modified. The setter sets or clears both flags together.
            get { return m_modified || m_dictionary.Modified; }
            set { m_modified = value; this.Dictionary.Modified = value; }
        }

		/// <summary>
		/// The dictionary associated with this object.
        /// This dictionary stores all the properties of this object.
		/// </summary>
		public PDFDictionary Dictionary
		{
            get { return m_dictionary; }
            internal set { m_dictionary = value; }
		}

		/// <summary>
		/// The sequence number associated with this object.
		/// </summary>
		internal long SequenceNumber
		{
			get	{ return m_sequenceNumber; }
            set { m_sequenceNumber = value; }
		}

        /// <summary>
        /// The value of the source object id associated with this object.
        /// This is the object id that this object came from.
        /// </summary>
        internal long SourceObjectID
        {
            get { return m_sourceObjectID; }
            set { m_sourceObjectID = value; }
        }

        
		/// <summary>
        /// The value of the object id associated with this object. This gives
        /// the unique identifier (for this document) that can be used to reference
        /// this object.
		/// </summary>
		public long ObjectID
		{
            get { return m_objectID; }
            internal set { m_objectID = value; }
		}

        /// <summary>
        /// Gives out the MemoryStream itself rather than the copy that Stream makes, so writes
        /// through it change the object's stream directly.
        /// </summary>
        internal MemoryStream InternalStream
        {
            get { return m_stream; }
            set { m_stream = value; }
        }

        /// <summary>
        /// Optional array of bytes associated with this object.
        /// When the object is saved, the /Length key of the dictionary is set to the number of bytes in the stream.
        /// </summary>
        public byte[] Stream
        {
            get
            {
                if (this.m_stream == null)
                    return null;

                // ToArray returns a new array on each call, so editing the returned bytes does not
                // change the object; assign Stream again to store the edits.
                return this.m_stream.ToArray();
            }
            set
            {
                if (value != null)
                {
                    // The bytes are copied into a fresh MemoryStream, so later changes to the
                    // caller's array do not reach this object.
                    this.m_stream = new MemoryStream();
                    this.m_stream.Write(value, 0, value.Length);
                }
                else
                    this.m_stream = null;
            }
        }

        /// <summary>
        /// Returns the <see cref="Stream"/> decoded with the filters given by the /Filter key.
        /// </summary>
        public byte[] DecodedStream
        {
            get
            {
                string filter = this.m_dictionary["/Filter", String.Empty];
                // Decoding starts from the raw bytes returned by Stream, using whatever /Filter
                // holds as a string.
                return PDFUtilities.DecodeStream(this.Stream, filter);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="PDFCosObject"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="PDFObject"/>.</returns>
        public override string ToString()
        {
            // This is display text only. The stream bytes are replaced by a placeholder, and the
            // second number printed is SequenceNumber, whereas Save always writes 0 in that place.
            string stream = (this.Stream == null ? "" : "stream\r\n<stream data here>\r\nendstream\r\n");
            string message = String.Format(CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\n{3}endobj", 
                this.m_objectID, this.m_sequenceNumber, this.m_dictionary, stream);
            return message;
        }

        /// <summary>
        /// Numbers this object for the session, then walks its dictionary and returns the next free
        /// number. When unLink is false nothing happens and objectID comes back unchanged. Unlike
        /// AssignObjects, an object already stamped with this session keeps its number but still
        /// has its children walked again. Example: unLink is true, the session is new and objectID
        /// is 10, so this object becomes 10 and the walk continues from 11.
        /// </summary>
        internal long UnLink(PDFSaveSession session, long objectID, bool unLink)
        {

            Debug.Assert(session != null);
            if (!unLink)
                return objectID;

            bool bypassPartialFlush = (m_saveSessionID == session.SessionID);

            m_saveSessionID = session.SessionID;

            if (!bypassPartialFlush)
            {
                this.m_objectID = objectID;
                objectID++;
            }
            
            // /Parent is lifted out while the children are walked so the walk cannot climb back up
            // to the parent through it. It is put back afterwards.
            PDFCosObject parent = this.Dictionary["/Parent", (PDFCosObject)null];
            this.Dictionary.Remove("/Parent");

            objectID = this.AssignObjects(m_dictionary, session, objectID);

            if (parent != null)
                this.Dictionary["/Parent"] = parent;

            return objectID;
        }

        /// <summary>
        /// Gives this object the next number when the save needs one, recurses into its dictionary,
        /// and returns the next unused number. Example: in a full save with objectID 5 and one new
        /// child object, this object takes 5, the child takes 6, and 7 is returned.
        /// </summary>
        internal long AssignObjects(PDFSaveSession session, long objectID)
        {
            Debug.Assert(session != null);
            Debug.Assert(session.AssignedObjects != null);

            // The object was already visited in this session, so it keeps its number and the walk
            // stops here, which also ends cycles.
            if (session.SessionID == m_saveSessionID)
                return objectID;

            m_saveSessionID = session.SessionID;

            // && binds tighter than ||. A full save numbers every object it reaches. An
            // incremental update numbers an object only if it is modified and lacks a source
            // number or a current number, so unchanged objects from the original file keep theirs.
            if (Modified && session.IsIncrementalUpdate && (m_sourceObjectID == 0 || m_objectID == 0) ||
                !session.IsIncrementalUpdate)
            {
                m_objectID = objectID;
                objectID++;

                if (!session.IsIncrementalUpdate)
                {
                    // Only a full save records the numbered object in the session's
                    // AssignedObjects table.
                    session.AssignedObjects[this] = true;
                }
            }

            PDFCosObject parent = this.Dictionary["/Parent", (PDFCosObject)null];
            PDFCosObject prev = this.Dictionary["/Prev", (PDFCosObject)null];

            // The dictionary's Modified flag is saved before the temporary removal and restored
            // after each reinsertion, so the flag ends as it began.
            bool modified = this.Dictionary.Modified;

            this.Dictionary.Remove("/Parent");

            objectID = AssignObjects(m_dictionary, session, objectID);

            if (parent != null)
            {
                this.Dictionary["/Parent"] = parent;
                this.Dictionary.Modified = modified;
            }

            if (prev != null)
            {
                this.Dictionary["/Prev"] = prev;
                this.Dictionary.Modified = modified;
            }

            return objectID;
        }

        /// <summary>
        /// Numbers a catalog's pages before its other entries. First each object in the /Kids array
        /// of /Pages is numbered, then every other catalog entry except /Pages, in key order. The
        /// catalog must hold /Pages with a /Kids array; if either is missing, the dereference
        /// throws NullReferenceException. Kids that are not indirect objects are skipped.
        /// </summary>
        internal long AssignCatalogObjects(PDFSaveSession session, long objectID)
        {
            PDFCosObject pages = this.Dictionary["/Pages", (PDFCosObject)null];
            PDFArray kids = pages.Dictionary["/Kids", (PDFArray) null];
            for(int i = 0; i < kids.Length; i++)
            {
                PDFCosObject kid = kids.GetItem(i) as PDFCosObject;
                if (kid != null)
                    objectID = kid.AssignObjects(session, objectID);
            }

            // Each remaining value is handled like the general dictionary walk: an indirect object
            // is numbered, while a dictionary or array is walked in place.
            foreach (string key in this.Dictionary.Keys)
            {
                if (key == "/Pages")
                    continue;

                PDFCosObject cos = this.Dictionary[key, (PDFCosObject)null];
                if (cos != null)
                {
                    objectID = cos.AssignObjects(session, objectID);
                    continue;
                }

                PDFDictionary subDictonary = this.Dictionary[key, (PDFDictionary)null];
                if (subDictonary != null)
                {
                    objectID = AssignObjects(subDictonary, session, objectID);
                    continue;
                }

                PDFArray array = this.Dictionary[key, (PDFArray)null];
                if (array != null)
                {
                    objectID = AssignObjects(array, session, objectID);
                }
            }

            return objectID;
        }

        
        /// <summary>
        /// Walks one dictionary. Each value is tried first as an indirect object, numbered through
        /// its own AssignObjects, and then as a nested dictionary or array, which is walked in
        /// place. Other values such as names and numbers are skipped. The running number is passed
        /// through every call and returned, so numbers follow key order.
        /// </summary>
        internal virtual long AssignObjects(PDFDictionary dictionary, PDFSaveSession session, long objectID)
        {
            foreach (string key in dictionary.Keys)
            {
                PDFCosObject cos = dictionary[key, (PDFCosObject)null];
                if (cos != null)
                {
                    objectID = cos.AssignObjects(session, objectID);
                    continue;
                }

                PDFDictionary subDictonary = dictionary[key, (PDFDictionary)null];
                if (subDictonary != null)
                {
                    objectID = AssignObjects(subDictonary, session, objectID);
                    continue;
                }

                PDFArray array = dictionary[key, (PDFArray)null];
                if (array != null)
                {
                    objectID = AssignObjects(array, session, objectID);
                }
            }

            return objectID;
        }

        /// <summary>
        /// Array counterpart of the dictionary walk. Items are visited in index order, so numbers
        /// follow their position in the array.
        /// </summary>
        internal long AssignObjects(PDFArray array, PDFSaveSession session, long objectID)
        {
            for (int i = 0; i < array.Length; i++)
            {
                PDFCosObject cos = array.GetItem(i) as PDFCosObject;
                if (cos != null)
                {
                    objectID = cos.AssignObjects(session, objectID);
                    continue;
                }

                PDFDictionary dictionary = array.GetItem(i) as PDFDictionary;
                if (dictionary != null)
                {
                    objectID = AssignObjects(dictionary, session, objectID);
                    continue;
                }

                PDFArray subArray = array.GetItem(i) as PDFArray;
                if (subArray != null)
                {
                    objectID = AssignObjects(subArray, session, objectID);
                    continue;
                }
            }

            return objectID;
        
		}

        /// <summary>
        /// Clears this object's number, marks it modified, and clears the numbers of everything
        /// reachable from its dictionary. An object already at 0 returns at once. Because the
        /// number is zeroed before recursing, a path that loops back to this object stops there.
        /// /Parent is not removed in this walk, so the reset also follows parent links.
        /// </summary>
        internal void ResetObjectNumber()
        {
            if ( m_objectID == 0)
                return;

            m_objectID = 0;

            this.m_modified = true;

            this.ResetObjectNumbers(this.m_dictionary);

        }

        /// <summary>
        /// Dictionary walk for the reset. Indirect objects reset themselves, and nested
        /// dictionaries and arrays are searched for more objects.
        /// </summary>
        internal void ResetObjectNumbers(PDFDictionary dictionary)
        {
            foreach (string key in dictionary.Keys)
            {

                PDFCosObject cos = dictionary[key, (PDFCosObject)null];
                if (cos != null)
                {
                    cos.ResetObjectNumber();
                    continue;
                }

                PDFDictionary subDictonary = dictionary[key, (PDFDictionary)null];
                if (subDictonary != null)
                {
                    this.ResetObjectNumbers(subDictonary);
                    continue;
                }

                PDFArray array = dictionary[key, (PDFArray)null];
                if (array != null)
                {
                    this.ResetObjectNumbers(array);
                }
            }
        }

        /// <summary>
        /// Array counterpart of the reset walk, visiting items in index order.
        /// </summary>
        internal void ResetObjectNumbers(PDFArray array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                PDFCosObject cos = array.GetItem(i) as PDFCosObject;
                if (cos != null)
                {
                    cos.ResetObjectNumber();
                    continue;
                }

                PDFDictionary subDictonary = array.GetItem(i) as PDFDictionary;
                if (subDictonary != null)
                {
                    this.ResetObjectNumbers(subDictonary);
                    continue;
                }

                PDFArray subArray = array.GetItem(i) as PDFArray;
                if (subArray != null)
                {
                    this.ResetObjectNumbers(subArray);
                    continue;
                }
            }
        }

        /// <summary>
        /// Rough byte count for this object: the dictionary's estimate, a fixed 16 bytes, and the
        /// raw stream length. processedObjects records each visited object, so a shared or cyclic
        /// object is counted once and a repeat visit adds 0. Example: a dictionary estimated at 120
        /// bytes with a 500-byte stream gives 636.
        /// </summary>
        internal override long EstimateSize(Dictionary<PDFObject, bool> processedObjects)
		{
            long fileSize = 0;

			if (processedObjects.ContainsKey(this) == false)
			{
                processedObjects[this] = true;

                fileSize = this.m_dictionary.EstimateSize(processedObjects);

                fileSize += 16;


                if (m_stream != null)
                {
                    fileSize += m_stream.Length;
                }
            }

            return fileSize;
		}

        /// <summary>
        /// Writes this object at most once per session, as checked by IsObjectSaved, and then saves
        /// the objects its dictionary reaches. A full save writes every object. An incremental
        /// update writes only modified ones and leaves unchanged objects where they already are in
        /// the file.
        /// </summary>
        internal override void Save(PDFSaveSession session, PDFSecurityManager securityManager, long originalObjectNumber)
		{
			Debug.Assert(session != null);
			Debug.Assert(session.DestinationStream != null);

            if (this.IsObjectSaved(session.SessionID))
                return;

			base.Save(session, securityManager, originalObjectNumber);

            byte[] streamBuffer;

            if (this.Modified || !session.IsIncrementalUpdate)
            {
                streamBuffer = null;
                MemoryStream stream = this.m_stream;
                if (stream != null)
                {
                    // The stream is encrypted with this object's number and generation 0 first, so
                    // /Length gives the encrypted byte count actually written. /Length must be set
                    // here, before the dictionary is saved below.
                    streamBuffer = PDFUtilities.EncryptData(securityManager, (int)m_objectID, 0, stream.ToArray());

                    this.m_dictionary.SetInteger("/Length", streamBuffer.Length);
                }

                // Object data
                this.m_offset = session.DestinationStream.Position;
                // m_offset, taken just above, points at the first byte of the header. The
                // generation number is always written as 0.
                long savedObjectID = m_objectID;
                this.WriteValueToStream(session.DestinationStream, String.Format(CultureInfo.InvariantCulture, "{0} 0 obj\n", savedObjectID));

                this.m_dictionary.Save(session, securityManager, this.m_objectID);

                // Layout: "N 0 obj\n", the dictionary, then "\nstream\n" with the bytes and
                // "\nendstream" if there is a stream, and finally "\nendobj\n".
                if (streamBuffer != null)
                {
                    this.WriteValueToStream(session.DestinationStream, "\nstream\n");
                    session.DestinationStream.Write(streamBuffer, 0, streamBuffer.Length);
                    this.WriteValueToStream(session.DestinationStream, "\nendstream");
                }

                this.WriteValueToStream(session.DestinationStream, "\nendobj\n");
            }

            // With partial flush, the offset goes into the session's xref map now, keyed by object
            // number.
            if (session.IsPartialFlush)
            {
                session.Xref[ObjectID] = m_offset;
            }

            // /Parent and /Prev are taken out while the referenced objects are saved, so this
            // object's save does not go on to write the objects they point to. Both are restored
            // afterwards together with the dictionary's Modified flag.
            PDFCosObject parent = this.Dictionary["/Parent", (PDFCosObject) null];
            PDFCosObject prev = this.Dictionary["/Prev", (PDFCosObject) null];

            bool modified = this.Dictionary.Modified;

            this.Dictionary.Remove("/Parent");
            this.Dictionary.Remove("/Prev");

            SaveObjects(m_dictionary, session, securityManager);

            if (parent != null)
            {
                this.Dictionary["/Parent"] = parent;
                this.Dictionary.Modified = modified;
            }

            if (prev != null)
            {
                this.Dictionary["/Prev"] = prev;
                this.Dictionary.Modified = modified;
            }
        }

        /// <summary>
        /// Saves each indirect object found in the dictionary and descends into nested dictionaries
        /// and arrays. Objects found here get originalObjectNumber 0, while the array version
        /// passes -1.
        /// </summary>
        internal virtual void SaveObjects(PDFDictionary dictionary, PDFSaveSession session, PDFSecurityManager securityManager)
        {
            string type = dictionary["/Type", ""];

            foreach (string key in dictionary.Keys)
            {
                PDFCosObject cos = dictionary[key, (PDFCosObject)null];
                if (cos != null)
                {
                    cos.Save(session, securityManager, 0);
                    continue;
                }

                PDFDictionary subDictonary = dictionary[key, (PDFDictionary)null];
                if (subDictonary != null)
                {
                    this.SaveObjects(subDictonary, session, securityManager);
                    continue;
                }

                PDFArray array = dictionary[key, (PDFArray)null];
                if (array != null)
                {
                    this.SaveObjects(array, session, securityManager);
                }
            }
        }

        internal virtual void CollectObjects(PDFDictionary dictionary, PDFSaveSession session, PDFSecurityManager securityManager)
        {
            string type = dictionary["/Type", ""];

            List<PDFObject> stack = new List<PDFObject>();
            stack.Add(dictionary);

            while (stack.Count > 0)
            {
                PDFDictionary pdfDictionary = stack[0] as PDFDictionary;
                if (pdfDictionary != null)
                {
                    foreach (string k in pdfDictionary.Keys)
                    {
                        PDFCosObject cos = pdfDictionary[k, (PDFCosObject)null];
                        if (cos != null)
                        {
                            stack.Add(cos);
                            continue;
                        }

                        PDFDictionary subDictonary = pdfDictionary[k, (PDFDictionary)null];
                        if (subDictonary != null)
                        {
                            stack.Add(subDictonary);
                            continue;
                        }

                        PDFArray array = pdfDictionary[k, (PDFArray)null];
                        if (array != null)
                        {
                            stack.Add(array);
                        }
                    }
                }

                PDFArray pdfArray = stack[0] as PDFArray;
                if (pdfArray != null)
                {
                    for (int i = 0; i < pdfArray.Length; i++)
                    {
                        PDFCosObject cos = pdfArray[i] as PDFCosObject;
                        if (cos != null)
                        {
                            stack.Add(cos);
                            continue;
                        }

                        PDFDictionary subDictonary = pdfArray[i] as PDFDictionary;
                        if (subDictonary != null)
                        {
                            stack.Add(subDictonary);
                            continue;
                        }

                        PDFArray subArray = pdfArray[i] as PDFArray;
                        if (subArray != null)
                        {
                            stack.Add(subArray);
                            continue;
                        }
                    }
                }

                stack.RemoveAt(0);
            }
        }

        /// <summary>
        /// Items are saved in index order, so for objects not written earlier, the array's order
        /// decides their order in the output.
        /// </summary>
        internal void SaveObjects(PDFArray array, PDFSaveSession session, PDFSecurityManager securityManager)
        {
            for (int i = 0; i < array.Length; i++)
            {
                PDFCosObject cos = array.GetItem(i) as PDFCosObject;
                if (cos != null)
                {
                    cos.Save(session, securityManager, -1);
                    continue;
                }

                PDFDictionary subDictonary = array.GetItem(i) as PDFDictionary;
                if (subDictonary != null)
                {
                    this.SaveObjects(subDictonary, session, securityManager);
                    continue;
                }

                PDFArray subArray = array.GetItem(i) as PDFArray;
                if (subArray != null)
                {
                    this.SaveObjects(subArray, session, securityManager);
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes this object's xref data at most once per session. A full save writes a 20-byte
        /// row straight to the destination stream; for example, offset 1234 gives "0000001234 00000
        /// n \n". An incremental update stores the offset in session.Xref instead and then recurses
        /// into the dictionary. A full save writes only this object's row and does not recurse from
        /// here.
        /// </summary>
        internal override void SaveXref(PDFSaveSession session)
        {
            Debug.Assert(session != null);

            if (this.IsXrefSaved(session.SessionID))
                return;

            base.SaveXref(session);

            if (this.Modified || !session.IsIncrementalUpdate)
            {
                if (session.IsIncrementalUpdate)
                {
                    session.Xref[ObjectID] = m_offset;
                }
                else
                {
                    // Xref row
                    string strOffset = string.Format("{0:0000000000} 00000 n \n", m_offset);
                    this.WriteValueToStream(session.DestinationStream, strOffset);
                }
            }

            // Only /Parent is lifted out here; /Prev is still followed.
            if (session.IsIncrementalUpdate)
            {
                PDFCosObject parent = this.Dictionary["/Parent", (PDFCosObject) null];
                bool modified = this.Dictionary.Modified;
                this.Dictionary.Remove("/Parent");

                SaveXref(m_dictionary, session);

                if (parent != null)
                {
                    this.Dictionary["/Parent"] = parent;
                    this.Dictionary.Modified = modified;
                }
            }
        }

        /// <summary>
        /// Dictionary walk for xref output. Indirect objects emit their own entries, and nested
        /// dictionaries and arrays are searched for more.
        /// </summary>
        internal virtual void SaveXref(PDFDictionary dictionary, PDFSaveSession session)
        {
            string type = dictionary["/Type", ""];

            foreach (string key in dictionary.Keys)
            {
                PDFCosObject cos = dictionary[key, (PDFCosObject)null];
                if (cos != null)
                {
                    cos.SaveXref(session);
                    continue;
                }

                PDFDictionary subDictonary = dictionary[key, (PDFDictionary)null];
                if (subDictonary != null)
                {
                    this.SaveXref(subDictonary, session);
                    continue;
                }

                PDFArray array = dictionary[key, (PDFArray)null];
                if (array != null)
                {
                    this.SaveXref(array, session);
                }
            }
        }

        /// <summary>
        /// Array counterpart of the xref walk, visiting items in index order.
        /// </summary>
        internal void SaveXref(PDFArray array, PDFSaveSession session)
        {
            for (int i = 0; i < array.Length; i++)
            {
                PDFCosObject cos = array.GetItem(i) as PDFCosObject;
                if (cos != null)
                {
                    cos.SaveXref(session);
                    continue;
                }

                PDFDictionary subDictonary = array.GetItem(i) as PDFDictionary;
                if (subDictonary != null)
                {
                    this.SaveXref(subDictonary, session);
                    continue;
                }

                PDFArray subArray = array.GetItem(i) as PDFArray;
                if (subArray != null)
                {
                    this.SaveXref(subArray, session);
                    continue;
                }
            }
        }

        #endregion Methods

        #region IDisposable Members
        /// <summary>
        /// Closes this object and releases all underlying resources.
        /// </summary>
        internal override void Close()
        { 
			// Repeat calls return at once. The first call closes and drops the stream, then closes
			// the dictionary.
			if(m_isDisposed)
                return;
            
			m_isDisposed = true;
			if(this.m_stream!=null)
			{
				// Close stream if exist
				this.m_stream.Close();
                this.m_stream = null;
			}
			this.m_dictionary.Close();
        }

        /// <summary>
        /// The new clone is put into cloningCache before its dictionary is cloned. A reference back
        /// to this object inside the graph therefore resolves to the same clone, and cycles end.
        /// The stream bytes pass through Stream's getter and setter, so the clone gets its own
        /// buffer. The clone keeps the constructor defaults: object number 0 and modified.
        /// </summary>
        protected internal override PDFObject CloneObject(Hashtable cloningCache)
        {
            PDFObject o = null;
            if (cloningCache[this] != null)
            {
                o = cloningCache[this] as PDFObject;
            }
            else
            {
                PDFCosObject cosObject = new PDFCosObject();
                cloningCache[this] = cosObject;

                cosObject.Dictionary = this.Dictionary.CloneObject(cloningCache) as PDFDictionary;
                cosObject.Stream = this.Stream;
                o = cosObject;
            }

            return o;
        }

        /// <summary>
        /// Works like CloneObject, except that the dictionary is cloned through CloneDictionary,
        /// which receives noCloneKeys.
        /// </summary>
        protected internal PDFCosObject CloneCosObject(Hashtable cloningCache, string[] noCloneKeys)
        {
            PDFCosObject o = null;
            if (cloningCache[this] != null)
            {
                o = cloningCache[this] as PDFCosObject;
            }
            else
            {
                PDFCosObject cosObject = new PDFCosObject();
                cloningCache[this] = cosObject;

                cosObject.Dictionary = this.Dictionary.CloneDictionary(cloningCache, noCloneKeys);
                cosObject.Stream = this.Stream;
                o = cosObject;
            }
            return o;
        }

        /// <summary>
        /// Compares content rather than identity. The other object must be a PDFCosObject whose
        /// dictionary logically matches this one and whose stream bytes are equal. Object numbers
        /// and offsets are not compared.
        /// </summary>
        protected internal override bool IsLogicalMatch(PDFObject objectToMatch)
        {
            PDFCosObject cos = objectToMatch as PDFCosObject;
            if (cos == null)
                return false;

            if (!this.Dictionary.IsLogicalMatch(cos.Dictionary))
                return false;

            return PDFUtilities.AreArraysEqual(this.Stream, cos.Stream);
        }

        #endregion IDisposable Members
    }
}
