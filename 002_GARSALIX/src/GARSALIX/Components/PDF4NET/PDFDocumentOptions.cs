namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Indicates the options that should be used while loading a PDF document from a stream, file etc.
    /// </summary>
    public class PDFDocumentLoadOptions
    {
        /// <summary>
        /// Initializes a new instance of the PDFDocumentLoadOptions class.
        /// </summary>
        /// <remarks>
        /// The default document load options are equivalent to calling the constructor with load set to true.
        /// </remarks>
        public PDFDocumentLoadOptions()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PDFDocumentLoadOptions class.
        /// </summary>
        /// <param name="load">
        /// Sets the initial value of the page content, bookmarks, threads, destinations, JavaScript,
        /// attachments and structure tree load options.
        /// </param>
        public PDFDocumentLoadOptions(bool load)
        {
            // The single flag drives only these seven load options; the remaining defaults below
            // are fixed regardless of it.
            m_LoadBookmarks = load;
            m_LoadThreads = load;
            m_LoadDestinations = load;
            m_LoadJavaScript = load;
            m_LoadDocumentAttachments = load;
            m_LoadStructureTree = load;
            m_LoadPageContent = load;

            // The byte password starts null; the Unicode password is left at its default and is
            // independent of this field.
            m_Password = null;
            // Page canvases, form fields and repair default to on, cyclic bookmark checking to
            // off, even when load is false.
            m_CreatePageCanvas = true;
            m_checkCyclicBookmarks = false;
            m_tryRepairDamagedFiles = true;
            m_loadFormFields = true;
        }

        /// <summary>
        /// Initializes a new instance of the PDFDocumentLoadOptions class.
        /// </summary>
        /// <param name="password">The password used to load a password protected PDF document.
        /// This can be the user password or the owner password.</param>
        public PDFDocumentLoadOptions(byte[] password)
            : this()
        {
            // Runs after the default constructor, so all load options are true and only the
            // password differs.
            m_Password = password;
        }

        /// <summary>
        /// Gets or sets the password, as an array of bytes, used to load a password protected PDF document.
        /// </summary>
        /// <remarks>
        /// This can be the user password or the owner password.
        /// </remarks>
        public byte[] Password
        {
            // The array is stored and returned as given, so later changes to it by the caller are
            // seen here.
            get { return m_Password; }
            set { m_Password = value; }
        }

        /// <summary>
        /// Gets or sets the password, as a Unicode string, used to load a password protected PDF document.
        /// </summary>
        /// <remarks>
        /// This can be the user password or the owner password.
        /// </remarks>
        public string UnicodePassword
        {
            // Kept separately from Password; neither setter clears or converts the other.
            get { return m_unicodePassword; }
            set { m_unicodePassword = value; }
        }

        /// <summary>
        /// Specifies if the form fields from the PDF document will be loaded. By default this option is set to true.
        /// </summary>
        public bool LoadFormFields
        {
            get { return m_loadFormFields; }
            set { m_loadFormFields = value; }
        }

        /// <summary>
        /// Set to true if you want to check for cyclic bookmarks.
        /// </summary>
        /// <remarks>
        /// By default this is set to false.
        /// </remarks>        
        public bool CheckCyclicBookmarks
        {
            get { return m_checkCyclicBookmarks; }
            // Off by default, so cyclic bookmark checking happens only when the caller asks for
            // it.
            set { m_checkCyclicBookmarks = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether page canvases are created. By default this option is set to true.
        /// </summary>
        public bool CreatePageCanvas
        {
            get { return m_CreatePageCanvas; }
            set { m_CreatePageCanvas = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the pages content.
        /// </summary>
        public bool LoadPageContent
        {
            get { return m_LoadPageContent; }
            // The default for this and the other per-part load flags comes from the constructor's
            // load argument.
            set { m_LoadPageContent = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the documents bookmarks.
        /// </summary>
        public bool LoadBookmarks
        {
            get { return m_LoadBookmarks; }
            set { m_LoadBookmarks = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the documents threads.
        /// </summary>
        public bool LoadThreads
        {
            get { return m_LoadThreads; }
            set { m_LoadThreads = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the documents destinations.
        /// </summary>
        public bool LoadDestinations
        {
            get { return m_LoadDestinations; }
            set { m_LoadDestinations = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the documents JavaScripts.
        /// </summary>
        public bool LoadJavaScript
        {
            get { return m_LoadJavaScript; }
            set { m_LoadJavaScript = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the documents attached resources.
        /// </summary>
        public bool LoadDocumentAttachments
        {
            get { return m_LoadDocumentAttachments; }
            set { m_LoadDocumentAttachments = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates your preference about loading the documents embedded Tagged PDF structure tree.
        /// </summary>
        public bool LoadStructureTree
        {
            get { return m_LoadStructureTree; }
            set { m_LoadStructureTree = value; }
        }

        /// <summary>
        /// Set this to true to attempt to repair damaged PDF files.
        /// </summary>
        public bool TryRepairDamagedFiles
        {
            get { return m_tryRepairDamagedFiles; }
            // True by default from both constructors.
            set { m_tryRepairDamagedFiles = value; }
        }

        private byte[] m_Password;
        private string m_unicodePassword;
        private bool m_loadFormFields;

        private bool m_LoadBookmarks;
        private bool m_LoadThreads;
        private bool m_LoadDestinations;
        private bool m_LoadJavaScript;
        private bool m_LoadDocumentAttachments;
        private bool m_LoadStructureTree;
        private bool m_LoadPageContent;

        private bool m_checkCyclicBookmarks;
        private bool m_CreatePageCanvas;
        private bool m_tryRepairDamagedFiles;
    }

    /// <summary>
    /// Indicates the options that should be used while saving a PDF document to a stream, file etc.
    /// </summary>
    public class PDFDocumentSaveOptions
    {
        /// <summary>
        /// Initializes a new instance of the PDFDocumentSaveOptions class.
        /// </summary>
        public PDFDocumentSaveOptions()
        {
            // Interactive signatures are left at the field default of false here.
            m_FastWebView = false;
            m_IncrementalUpdate = false;
            SaveFormat = PDFDocumentSaveFormat.Regular;
        }

        /// <summary>
        /// Copies fast web view, incremental update and interactive signatures only; SaveFormat
        /// keeps its field default instead of the source value.
        /// </summary>
        internal PDFDocumentSaveOptions(PDFDocumentSaveOptions dso)
        {
            m_FastWebView = dso.FastWebView;
            m_IncrementalUpdate = dso.IncrementalUpdate;
            m_AllowInteractiveSignatures = dso.AllowInteractiveSignatures;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document is saved for fast web view.
        /// </summary>
        public bool FastWebView
        {
            get { return m_FastWebView; }
            set { m_FastWebView = value; }
        }

        /// <summary>
        /// Used to specify that a document is updated incrementally.
        /// </summary>
        public bool IncrementalUpdate
        {
            get { return m_IncrementalUpdate; }
            // When true, the file structure writer emits only modified objects and grouped xref
            // sections rather than a full table.
            set { m_IncrementalUpdate = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the PDF file format in which the document will be saved.
        /// The default SaveFormat is PDFDocumentSaveFormat.Regular;
        /// </summary>
        public PDFDocumentSaveFormat SaveFormat
        {
            get { return m_saveFormat; }
            // Defaults to Regular from the public constructor.
            set { m_saveFormat = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether interactive signatures are allowed.
        /// </summary>
        public bool AllowInteractiveSignatures
        {
            get { return m_AllowInteractiveSignatures; }
            set { m_AllowInteractiveSignatures = value; }
        }

        private bool m_FastWebView;
        private bool m_IncrementalUpdate;

        private PDFDocumentSaveFormat m_saveFormat;
        private bool m_AllowInteractiveSignatures;
    }
}
