using System.IO;
using System.Collections.Generic;

using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
	/// <summary>
	/// Save session information.
	/// </summary>
    internal class PDFSaveSession
	{
        /// <summary>
        /// Holds the mutable state of a single save pass. Xref and VisitedObjects start null and
        /// must be assigned before use. AssignedObjects starts empty.
        /// </summary>
        private int _sessionID;
        private System.IO.Stream _destinationStream;
        private bool _isIncrementalUpdate;
        private bool _isPartialFlush;
        private PDFDocumentSaveFormat _saveFormat;
        private Dictionary<long, long> _xref;
        private Dictionary<PDFCosObject, bool> _visitedObjects;
        private Dictionary<PDFCosObject, bool> _assignedObjects;
        /// <summary>
        /// Starts at 0, so the first object ID handed out depends on how callers increment this
        /// value.
        /// </summary>
        private long _lastAssignedObjectID;

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="sessionID">Session unique identifier.</param>
        /// <param name="destinationStream">Destination document storage.</param>
        /// <param name="isIncrementalUpdate">Indicate whether incremental update should be performed while saving the document.</param>
		internal PDFSaveSession( int sessionID, Stream destinationStream, bool isIncrementalUpdate )
		{
			_sessionID = sessionID;
            _destinationStream = destinationStream;
			_isIncrementalUpdate = isIncrementalUpdate;
            _saveFormat = PDFDocumentSaveFormat.Regular;
            _assignedObjects = new Dictionary<PDFCosObject, bool>();
		}


		/// <summary>
		/// Gets or sets session identifier.
		/// </summary>
		internal int SessionID
		{
			get
			{
				return _sessionID;
			}
			set
			{
				_sessionID = value;
			}
		}


		/// <summary>
		/// Gets or sets destination stream for the save operation.
		/// </summary>
		internal Stream DestinationStream
		{
			get
			{
                return _destinationStream;
			}
			set
			{
                _destinationStream = value;
			}
		}


		/// <summary>
		/// Indicates whether incremental update is performed while saving.
		/// </summary>
		internal bool IsIncrementalUpdate
		{
			get
			{
				return _isIncrementalUpdate;
			}
			set
			{
				_isIncrementalUpdate = value;
			}
		}


		/// <summary>
		/// Indicates whether the document save operation is partial flush or not.
		/// </summary>
		internal bool IsPartialFlush
		{
			get
			{
				return _isPartialFlush;
			}
			set
			{
				_isPartialFlush = value;
			}
		}


		/// <summary>
		/// Gets or sets the document save format.
		/// </summary>
		internal PDFDocumentSaveFormat SaveFormat
		{
			get
			{
				return _saveFormat;
			}
			set
			{
				_saveFormat = value;
			}
		}

        /// <summary>
        /// Gets or sets object positions pairs.
        /// Key is the object ID and value is position within the file.
        /// </summary>
        internal Dictionary<long, long> Xref
        {
            get
            {
                return _xref;
            }
            set
            {
                _xref = value;
            }
        }


        /// <summary>
        /// Gets or sets set of visited objects.
        /// </summary>
        internal Dictionary<PDFCosObject, bool> VisitedObjects
        {
            get
            {
                return _visitedObjects;
            }
            set
            {
                _visitedObjects = value;
            }
        }


        /// <summary>
        /// Gets the objects that have been already assigned with ID.
        /// </summary>
        internal Dictionary<PDFCosObject, bool> AssignedObjects
        {
            get
            {
                return _assignedObjects;
            }
            set
            {
                _assignedObjects = value;
            }
        }


        /// <summary>
        /// Gets or sets the last assigned object ID.
        /// </summary>
        internal long LastAssignedObjectID
        {
            get
            {
                return _lastAssignedObjectID;
            }
            set
            {
                _lastAssignedObjectID = value;
            }
        }
    }
}
