using System;
using System.Globalization;
using System.Reflection;
using System.Text;

using GARSALIX.Components.PDF4NET.Cos;
using PDFReference = GARSALIX.Components.PDF4NET.Cos.PDFObjectReference;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Annotations;
using GARSALIX.Components.PDF4NET.Actions;


using GARSALIX.Components.PDF4NET.TemplatesInternal;

namespace GARSALIX.Components.PDF4NET
{
    /// <summary>
    /// Inherits <see cref="PDFGraphicsContainer"/>, represents the PDF document pages.
    /// </summary>
    public partial class PDFPage : PDFGraphicsContainer
    {
        #region Fields

        // Defines whether the page has been saved.
        private bool isPartial;

        /// <summary>
        /// The <c>PDFPage</c> class constructor.
        /// </summary>
        /// <param name="rawPage"><see cref="PDFCosObject"/> contained page object.</param>
        /// <param name="createPageCanvas"><c>bool</c> value defines whether page canvas object should be created.</param>
        internal PDFPage(PDFCosObject rawPage, bool createPageCanvas)
            : base(rawPage)
        {
            // Initializes new page object
            ParsePageDictionary(GraphicsContainerObject);

            // Page contents
            PDFArray contents = null;
            // Applications should treat a page for which the Contents entry is absent as empty.
            // If neither page nor content stream specifies values for a required entry, document is not conforming.
            if (GraphicsContainerObject.Dictionary.Contains(PDFName.Contents))
            {
                // A Contents value that is a single stream or a reference gives null here, not an
                // exception. The null case is converted to an array just below.
                contents = GraphicsContainerObject.Dictionary.GetValueAsArray(PDFName.Contents, null);
            }
            else
            {
                // A page with no Contents entry is empty. An empty array is stored so the canvas
                // streams below always have an array to join.
                contents = new PDFArray();
                GraphicsContainerObject.Dictionary.SetItem(PDFName.Contents, contents);
            }
            
            // Contents held a single stream or a reference rather than an array. It is wrapped in
            // a new array so the q/Q envelope and canvas stream can be inserted around it.
            if (contents == null)
            {
                contents = new PDFArray();
                // The original single content must stay first so the existing drawing runs before
                // anything appended later.
                PDFCosObject tObject = GraphicsContainerObject.Dictionary.GetValueAsPDFCosObject(PDFName.Contents, null);
                // raw data should be added as 1st object 
                if (tObject != null)
                {
                    contents.Add(tObject);
                }
                else
                {
                    // When the entry cannot be resolved to an object, the bare reference is kept
                    // so the link to the stream is not lost.
                    PDFReference tRef = GraphicsContainerObject.Dictionary[PDFName.Contents] as PDFReference;
                    if (tRef != null)
                    {
                        contents.Add(tRef);
                    }
                }

                // The wrapper array replaces the old entry. Later code reads Contents as an array
                // and relies on this.
                GraphicsContainerObject.Dictionary.SetItem(PDFName.Contents, contents);
            }

            // Without a canvas, the existing content is left unbracketed and nothing new is
            // appended. LayerCount then falls back to its stored field.
            if (createPageCanvas)
            {
                pageCanvas = new PDFCanvas(this);

                PDFCosObject startCanvasStream = new PDFCosObject();
                startCanvasStream.Dictionary.SetItem(PDFName.PDF4NET_Type, PDFName.PageEnvelope);
                //7/Conformance: Page Dictionary
                // The content of this page is enclosed within a graphics state bracket consisting
                // of a `q' operator at the beginning of the contents (or at the beginning of the
                // first contents stream in the case of multiple streams), and a matching `Q'
                // operator at the end. The enclosure is required to ensure that the original base
                // CTM for the page gets reset correctly before any new graphics state operators
                // are executed to draw the page, and after the old contents are finished. Without
                // this, content drawn by the application code leaks out into the unsaved state by
                // and may result in damage to existing page content.
                startCanvasStream.Stream = Encoding.ASCII.GetBytes(" q \n");
                // The opening q must be the very first stream, ahead of all original content, so
                // the saved graphics state is the page's base state.
                contents.Insert(0, startCanvasStream);

                PDFCosObject endCanvasStream = new PDFCosObject();
                endCanvasStream.Stream = Encoding.ASCII.GetBytes(" Q \n");
                // Order matters: the closing Q comes after the original streams and before the
                // canvas stream. New drawing then starts from the reset state, not from whatever
                // the old content left.
                contents.Add(endCanvasStream);

                // The canvas stream is appended last, so canvas drawing is painted on top of the
                // existing page content.
                contents.Add(((PDFBasicCanvas)pageCanvas).RawStream);
                // The canvas is clipped to the visible region: the crop box when present,
                // otherwise the media box. Every box and rotation setter repeats this same rule.
                pageCanvas.BoundingRectangle = (cropBox != null) ? cropBox.ToArray() : mediaBox.ToArray();
            }
            annotations = new PDFAnnotationCollection(this);
            // This marks the raw page as analysed, so the flag reflects that the dictionary has
            // been normalised here.
            rawPage.Dictionary.SetValueAsBoolean(PDFName.PDF4NET_Unanalysed, false);

        }
        

        /// <summary>
        /// Initializes a new <c>PDFPage</c> instance.
        /// </summary>
        public PDFPage() : base(new PDFCosObject())
        {
            // The canvas is created before the box is set, so the MediaBox setter below finds it
            // and updates its bounding rectangle.
            pageCanvas = new PDFCanvas(this);

            GraphicsContainerObject.Dictionary.SetItem(PDFName.Type, PDFName.Page);

            PDFArray contents = new PDFArray();
            GraphicsContainerObject.Dictionary.SetItem(PDFName.Contents, contents);
            // A new page's only content is the canvas stream. There is no existing content to
            // bracket, so no q/Q envelope is added.
            contents.Add(((PDFBasicCanvas)pageCanvas).RawStream);

            // The default is US Letter portrait, 612 x 792 points (8.5 x 11 inches at 72 points
            // per inch).
            MediaBox = new PDFRectangle(0, 0, 612, 792);
            // A new page never has a crop box yet, so this always uses the media box.
            pageCanvas.BoundingRectangle = (cropBox != null) ? cropBox.ToArray() : mediaBox.ToArray();

            annotations = new PDFAnnotationCollection(this);
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets the page object.
        /// </summary>
        internal PDFObject RawPage
        {
            get
            {
                return GraphicsContainerObject;
            }
        }

        /// <summary>
        /// Gets or sets whether the page has been partially saved when the page was created 
        /// using the <c>PDFPrintDocument</c> object and later added into a document.
        /// When parsing the page, this value is checked so that no content stream is 
        /// read out from the document.
        /// </summary>
        internal bool IsPartialSaved
        {
            get
            {
                return isPartial;
            }
            set
            {
                isPartial = value;
            }
        }

        /// <summary>
        /// Gets whether the view port is rotated.
        /// </summary>
        internal bool IsRotated
        {
            get
            {
                // Only 90 and 270 swap the page's displayed width and height. 0 and 180 keep the
                // media box orientation.
                PDFRotationMode rotationMode = Rotation;
                return ((rotationMode == PDFRotationMode.Rotate90Degrees)
                    || (rotationMode == PDFRotationMode.Rotate270Degrees));
            }
        }
		#endregion
        /// <summary>
        /// <value>Gets count of the page layers.</value>
        /// </summary>
        internal virtual int LayerCount
        {
            get
            {
                // With a canvas, the live layer list is the source. Pages parsed without a canvas
                // report the stored count instead.
                if (Canvas != null)
                {
                    return Canvas.Layers.Count;
                }
                else
                {
                    return layerCount;
                }
            }
        }
        int layerCount;
        #region Parse methods
        /// <summary>
        /// If necessary, corrects the page dictionary.
        /// </summary>
        /// <param name="rawPage"></param>
        private void ParsePageDictionary(PDFCosObject rawPage)
        {
            // If page doesn't contain the valid MediaBox 
            // then it is necessary to use default.

            // Media box
            PDFArray mediaBoxArray = rawPage.Dictionary.GetValueAsArray(PDFName.MediaBox, null);
            // 7.7.3.3 Page Boundaries 
            // MediaBox is required attribute except that it can be inherited.
            // MediaBox (rectangle, required; inheritable) 
            if (mediaBoxArray != null)
            {
                // The array found in the dictionary is wrapped directly, not copied. Later edits
                // to the rectangle change the page dictionary in place.
                mediaBox = new PDFRectangle(rawPage.Dictionary.GetValueAsArray(PDFName.MediaBox, null));
            }
            else
            {
                // Default value: US Letter portrait (8.5 x 11 inches or 612 x 792 points)
                MediaBox = new PDFRectangle(0, 0, 612, 792);
            }

            // Crop box
            PDFArray cropBoxArray = rawPage.Dictionary.GetValueAsArray(PDFName.CropBox, null);
            // CropBox (rectangle, optional; inheritable) 
            if (cropBoxArray != null)
            {
                // Only boxes present on the page itself are read; inherited boxes are not resolved
                // here. An absent crop box leaves the field null, and the media box is then used
                // for clipping.
                cropBox = new PDFRectangle(cropBoxArray);
            }

            // Art box
            PDFArray artBoxArray = rawPage.Dictionary.GetValueAsArray(PDFName.ArtBox, null);
            // ArtBox (rectangle, optional) 
            if (artBoxArray != null)
            {
                artBox = new PDFRectangle(artBoxArray);
            }

            // Trim box
            PDFArray trimBoxArray = rawPage.Dictionary.GetValueAsArray(PDFName.TrimBox, null);
            // TrimBox (rectangle, optional) 
            if (trimBoxArray != null)
            {
                trimBox = new PDFRectangle(trimBoxArray);
            }

            // Bleed box
            PDFArray bleedBoxArray = rawPage.Dictionary.GetValueAsArray(PDFName.BleedBox, null);
            // BleedBox (rectangle, optional) 
            if (bleedBoxArray != null)
            {
                bleedBox = new PDFRectangle(bleedBoxArray);
            }

            // Normalize rotation value
            int rotation = rawPage.Dictionary.GetValueAsInteger(PDFName.Rotate, 0);
            // A single addition of 360 is enough only for values from -359 to -1. For example, -90
            // becomes 270. Values below -360 stay negative.
            if (rotation < 0)
            {
                // Rotate is an integer that represents the number of degrees by which the page should be rotated
                // clockwise when it is displayed or printed. The value must be a multiple of 90.
                // Shall be nonnegative multiple of 90. 
                // The negative values are meaningless according to specification
                // but often appear in real PDF files.
                // So it is necessary to normalize these files to avoid exception at Rotation seter.
                rotation = 360 + rotation; // Use modular arithmetic.
                // The normalised value is written back, so later reads of Rotate see the
                // non-negative form.
                rawPage.Dictionary.SetValueAsInteger(PDFName.Rotate, rotation); // Normalize
            }

        }

        /// <summary>
        /// Sets specified event handler.
        /// </summary>
        /// <param name="name">Single action event name.</param>
        /// <param name="action">Effected PDF action.</param>
        private void SetSingleActionEventHandler(string name, PDFAction action)
        {
            if (action != null)
            {
                // Initialize AA entry if necessary.
                PDFDictionary aa = Dictionary.GetValueAsDictionary(PDFName.AA, null);
                // The AA dictionary is created only on first use, so pages without page events get
                // no empty AA entry.
                if (aa == null)
                {
                    aa = new PDFDictionary();
                    Dictionary.SetItem(PDFName.AA, aa);
                }
                // Set value.
                aa.SetItem(name, action.Dictionary);
            }
            else
            {
                // Remove entry corresponding to the specified name.
                PDFDictionary aa = Dictionary.GetValueAsDictionary(PDFName.AA, null);
                if (aa != null)
                {
                    // A null action removes only this event's entry. The other page events are
                    // kept.
                    aa.Remove(name);
                    // Remove empty AA entry.
                    if (aa.Count == 0)
                    {
                        // An AA dictionary with no entries left is dropped, so the page does not
                        // carry an empty dictionary.
                        Dictionary.Remove(PDFName.AA);
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Strips the resources this component added, both from the page Resources and from every
        /// annotation. Pages without a Resources entry skip only the page part.
        /// </summary>
        internal void RemovePdf4NetResources()
        {

            PDFDictionary resources = Dictionary.GetValueAsDictionary(PDFName.Resources, null);
            if (resources != null)
            {
                PageResourcesUtility.RemovePdf4NetResources(resources);
            }

            // Annotations carry their own resources, so they must be cleaned separately from the
            // page dictionary.
            for (int i = 0; i < annotations.Count; i++)
            {
                annotations[i].RemovePdf4NetResources();
            }

        }

        virtual internal PDFArray GetPageLayerEnvelopeLineStarts()
        {
            // These four envelope getters require a canvas. On a page built without one, Canvas is
            // null here.
            return Canvas.Layers.GetLayerEnvelopeLineStarts();
        }
        virtual internal PDFArray GetPageLayerEnvelopeLinesBefore()
        {
            return Canvas.Layers.GetLayerEnvelopeLinesBefore();
        }
        virtual internal PDFArray GetPageLayerEnvelopeLinesAfter()
        {
            return Canvas.Layers.GetLayerEnvelopeLinesAfter();
        }
        virtual internal PDFArray GetPageLayerEnvelopeLineEnds()
        {
            return Canvas.Layers.GetLayerEnvelopeLineEnds();
        }

        /// <summary>
        /// Wraps the existing content in q ... Q and then draws the evaluation text with the
        /// assembly version. This runs in the page's base graphics state, whatever the old content
        /// did.
        /// </summary>
        internal void PrepareOldPage()
        {
            // All four version parts are shown, in the form Major.Minor.Build.Revision.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            PDFCosObject titleStreamCosObject = new PDFCosObject();
            string appendName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}",
               version.Major,
               version.Minor,
               version.Build,
               version.Revision);
            // Text is placed relative to the visible region: the crop box if set, otherwise the
            // media box.
            double[] rect = MediaBox.ToArray();
            if (cropBox != null)
            {
                rect = cropBox.ToArray();
            }

            // The prefix stream holds only the q that opens the bracket around the existing
            // content.
            StringBuilder titleStreamString = new StringBuilder(255);
            titleStreamString.Append("q ");
            titleStreamCosObject.Stream = Encoding.ASCII.GetBytes(titleStreamString.ToString());
            PDFCosObject titleEndStreamCosObject = new PDFCosObject();

            titleStreamString = new StringBuilder(255);
            // The text is drawn twice, near the bottom-left corner (2 points in from LLX and LLY)
            // and 16 points below the top edge. The 16-point font fits inside the top margin. For
            // a 0,0,612,792 box, the positions are (2,2) and (2,776).
            titleStreamString.Append(
                   string.Format(CultureInfo.InvariantCulture,
                   " Q /DeviceRGB cs 1 w 1 0 0 sc BT 0 Tr /Helv 16 Tf 1 0 0 1 {0:0.#####} {1:0.#####} Tm (PDF4NET evaluation version {3}) Tj 1 0 0 1 {0:0.#####} {2:0.#####} Tm (PDF4NET evaluation version {3}) Tj ET",
                   rect[0] + 2,
                   rect[1] + 2,
                   rect[3] - 16,
                   appendName));

            titleEndStreamCosObject.Stream = Encoding.ASCII.GetBytes(
                     titleStreamString.ToString());

            // This relies on Contents already being an array, as the constructor guarantees for
            // parsed pages.
            PDFArray contents = Dictionary.GetValueAsArray(PDFName.Contents, null);

            //insert copypage title stream commands 
            contents.Insert(0, titleStreamCosObject);
            // The closing stream is appended after all content, so the text is drawn last and on
            // top.
            contents.Add(titleEndStreamCosObject);

            Dictionary.SetItem(PDFName.Contents, contents);

            // Set the Helvetica Font

            PDFDictionary resourcesDict = Dictionary.GetValueAsDictionary(PDFName.Resources, null);
            // Resources and Font dictionaries are created when absent, so the /Helv name used by
            // the text stream always resolves.
            if (resourcesDict == null)
            {
                resourcesDict = new PDFDictionary();
                Dictionary.SetItem(PDFName.Resources, resourcesDict);

            }

            PDFDictionary fonts = resourcesDict.GetValueAsDictionary(PDFName.Font, null);

            if (fonts == null)
            {
                fonts = new PDFDictionary();
                resourcesDict.SetItem(PDFName.Font, fonts);
            }

            PDFCosObject font = new PDFCosObject();

            font.Dictionary.SetItem(PDFName.Type, PDFName.Font);
            font.Dictionary.SetItem(PDFName.Subtype, PDFName.Type1);
            font.Dictionary.SetItem(PDFName.Encoding, PDFName.WinAnsiEncoding);
            font.Dictionary.SetItem(PDFName.BaseFont, PDFName.Helvetica);

            // The key must match the /Helv operand used in the Tf operator above. An existing
            // /Helv entry is overwritten.
            fonts.SetItem("/Helv", font);
        }

        #endregion

        #region Inherited methods

        /// <summary>
        /// Finds inherited resource dictionary.
        /// </summary>
        /// <param name="resDictName">Name of the resource dictionary.</param>
        /// <param name="currentObject">Current object.</param>
        /// <returns><see cref="PDFCosObject"/> that contains inhereted resource dictionary.</returns>
        internal override PDFCosObject GetInheritableResourceDictionary(PDFDictionary resDictName, PDFCosObject currentObject)
        {
            // The base lookup returns currentObject itself when nothing was found. That sameness
            // is the "not found" signal tested below.
            PDFCosObject result = base.GetInheritableResourceDictionary(resDictName, currentObject);
            if (result == currentObject)
            {
                // Additional check against the irregular parent dictionary.
                PDFDictionary parentDictionary = Dictionary.GetValueAsDictionary(PDFName.Parent, null);
                // Some files place resources on sibling pages under the same parent rather than on
                // the parent itself. Each sibling's Resources is tried in turn, and the search
                // stops at the first hit.
                if (parentDictionary != null)
                {
                    PDFArray kids = parentDictionary.GetValueAsArray(PDFName.Kids, null);
                    // Assumes the parent has a Kids array. Siblings that are not direct objects
                    // are skipped.
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PDFCosObject objKid = kids.GetValueAsPDFCosObject(i);
                        if (objKid != null)
                        {
                            resDictName = objKid.Dictionary.GetValueAsDictionary(PDFName.Resources, null);
                            result = base.GetInheritableResourceDictionary(resDictName, currentObject);
                            if (result != currentObject)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds inherited resource.
        /// </summary>
        /// <param name="resDictName">Name of the resource to find.</param>
        /// <param name="currentObject">Current object.</param>
        /// <returns><see cref="PDFCosObject"/> that represents resource object.</returns>
        internal override PDFCosObject GetInheritableResource(PDFDictionary resDictName, PDFCosObject currentObject)
        {
            PDFCosObject result = base.GetInheritableResource(resDictName, currentObject);
            // The base lookup returns currentObject itself when nothing was found. On a miss, the
            // sibling pages under the same parent are searched, the same way as for resource
            // dictionaries.
            if (result == currentObject)
            {
                // Additional check against the irregular parent dictionary.
                PDFDictionary parentDictionary = Dictionary.GetValueAsDictionary(PDFName.Parent, null);
                if (parentDictionary != null)
                {
                    PDFArray kids = parentDictionary.GetValueAsArray(PDFName.Kids, null);
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PDFCosObject objKid = kids.GetValueAsPDFCosObject(i);
                        if (objKid != null)
                        {
                            resDictName = objKid.Dictionary.GetValueAsDictionary(PDFName.Resources, null);
                            result = base.GetInheritableResource(resDictName, currentObject);
                            if (result != currentObject)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Transforms coordinates.
        /// </summary>
        /// <param name="llx">An horizontal coordinate (left).</param>
        /// <param name="lly">A vertical coordinate (bottom).</param>
        /// <param name="urx">An horizontal coordinate (right).</param>
        /// <param name="ury">A vertical coordinate (top).</param>
        /// <returns></returns>
        internal override double[] Transform(double llx, double lly, double urx, double ury)
        {
            DisplayRectangle dr = new DisplayRectangle(llx, lly, urx, ury);
            // Alignment depends on this page, so rotation and boxes affect the result.
            PDFRectangle result = PageResourcesUtility.Align(dr, this);
            return result.ToArray();
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets the document this page object belongs to.
        /// </summary>
        public PDFDocument Document
        {
            get
            {
                return document;
            }
            internal set
            {
                document = value;
            }
        }

        /// <summary>
        /// Gets the collection of page properties.
        /// </summary>
        public PDFDictionary Dictionary
        {
            get
            {
                return GraphicsContainerObject.Dictionary;
            }
        }

        /// <summary>
        /// Gets the collection of page annotations.
        /// </summary>
        public PDFAnnotationCollection Annotations
        {
            get
            {
                return this.annotations;
            }
        }

        /// <summary>
        /// Gets the page canvas.
        /// </summary>
        public PDFCanvas Canvas
        {
            get
            {
                return pageCanvas;
            }
        }

        /// <summary>
        /// Gets or sets the page media box.
        /// </summary>
        public PDFRectangle MediaBox
        {
            get
            {
                return mediaBox;
            }
            set
            {
                // The media box is required, so null is rejected, unlike the optional boxes.
                if (value == null)
                {
                    throw new ArgumentNullException ("MediaBox", "MediaBox cannot be null.");
                }

                // Set value only if it is different.
                if (mediaBox != value)
                {
                    mediaBox = value;
                    GraphicsContainerObject.Dictionary.SetItem(PDFName.MediaBox, mediaBox.RawRectangle);
                }

                // Update canvas bounding rectangle.
                if ((cropBox == null)
                    && (pageCanvas != null))
                {
                    pageCanvas.BoundingRectangle = mediaBox.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets or sets the page crop box.
        /// </summary>
        public PDFRectangle CropBox
        {
            get
            {
                return cropBox;
            }
            set
            {
                if (value == null)
                {
                    // Null removes the entry from the dictionary, so the page falls back to the
                    // media box.
                    Dictionary.Remove(PDFName.CropBox);
                    this.cropBox = value;
                }
                else if (cropBox != value)
                {
                    cropBox = value;
                    GraphicsContainerObject.Dictionary.SetItem(PDFName.CropBox, cropBox.RawRectangle);
                }

                // Update canvas bounding rectangle.
                if (pageCanvas != null)
                {
                    // Setting the same crop box instance again still refreshes the canvas bounds.
                    // Width and Height use this after changing the box in place.
                    pageCanvas.BoundingRectangle = (cropBox != null) ? cropBox.ToArray() : mediaBox.ToArray();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the page art box.
        /// Art box denotes extent of the page’s meaningful content 
        /// (including potential white space) as intended by the page’s creator.
        /// </summary>
        public PDFRectangle ArtBox
        {
            get
            {
                return artBox;
            }
            set
            {
                // Null removes the entry. A different instance replaces the stored array, and the
                // same instance does nothing.
                if (value == null)
                {
                    Dictionary.Remove(PDFName.ArtBox);
                    this.artBox = value;
                }
                else if (artBox != value)
                {
                    artBox = value;
                    GraphicsContainerObject.Dictionary.SetItem(PDFName.ArtBox, artBox.RawRectangle);
                }
            }
        }

        /// <summary>
        /// Gets or sets the page trim box.
        /// </summary>
        public PDFRectangle TrimBox
        {
            get
            {
                return trimBox;
            }
            set
            {
                if (value == null)
                {
                    Dictionary.Remove(PDFName.TrimBox);
                    this.trimBox = value;
                }
                else if (trimBox != value)
                {
                    trimBox = value;
                    GraphicsContainerObject.Dictionary.SetItem(PDFName.TrimBox, trimBox.RawRectangle);
                }

            }
        }

        /// <summary>
        /// Gets or sets the page bleed box.
        /// </summary>
        public PDFRectangle BleedBox
        {
            get
            {
                return bleedBox;
            }
            set
            {
                if (value == null)
                {
                    Dictionary.Remove(PDFName.BleedBox);
                    this.bleedBox = value;
                }
                else if (bleedBox != value)
                {
                    bleedBox = value;
                    GraphicsContainerObject.Dictionary.SetItem(PDFName.BleedBox, bleedBox.RawRectangle);
                }
            }
        }

        /// <summary>
        /// Gets or sets page width.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><c>Width</c> value is less than zero.</exception>
        public double Width
        {
            get
            {
                // Width is the displayed width, so at 90 or 270 degrees it reports the media box
                // height.
                if (IsRotated)
                {
                    return mediaBox.Height;
                }
                return mediaBox.Width;
            }
            set
            {
                // Rotation is read once so the media box and crop box are changed along the same
                // axis.
                bool isRotated = IsRotated;
                if (isRotated)
                {
                    // The rectangle setter throws on negative values, and the width is extended
                    // from the lower-left corner.
                    mediaBox.Height = value;
                }
                else
                {
                    mediaBox.Width = value;
                }

                // When a crop box exists, it gets the same size, so the visible region follows the
                // new size. Reassigning it refreshes the canvas.
                if (cropBox != null)
                {
                    if (isRotated)
                    {
                       cropBox.Height = value;
                    }
                    else
                    {
                       cropBox.Width = value;
                    }
                  
                    CropBox = cropBox;
                }
                else
                {
                    // Reassigning the same instance only refreshes the canvas bounds, because the
                    // dictionary already shares this array.
                    MediaBox = mediaBox;
                }
            }
        }

        /// <summary>
        /// Gets or sets page height.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><c>Height</c> value is less than zero.</exception>
        public double Height
        {
            get
            {
                if (IsRotated)
                {
                    return mediaBox.Width;
                }
                return mediaBox.Height;
            }
            set
            {
                // Rotation is read once so the media box and crop box are changed along the same
                // axis. At 90 or 270 degrees, the displayed height is the media box width.
                bool isRotated = IsRotated;
                if (isRotated)
                {
                    mediaBox.Width = value;
                }
                else
                {
                    mediaBox.Height = value;
                }
                
                if (cropBox != null)
                {
                    if (isRotated)
                    {
                      cropBox.Width = value;
                    }
                    else
                    {
                       cropBox.Height = value;
                    }
                  
                    CropBox = cropBox;
                }
                else
                {
                   MediaBox = mediaBox;
                }
            }
        }

        /// <summary>
        /// Gets or sets portrait or landscape page orientation.
        /// </summary>
        public PDFPageOrientation Orientation
        {
            get
            {
                // Orientation is derived only from rotation, not from the box shape. A wide,
                // unrotated page still reports Portrait.
                if (this.IsRotated)
                {
                    return PDFPageOrientation.Landscape;
                }
                else
                {
                    return PDFPageOrientation.Portrait;
                }
            }
            set
            {
                // Landscape is expressed as a 90-degree rotation, and Portrait resets rotation to
                // 0. The box sizes are not changed.
                if (value == PDFPageOrientation.Portrait)
                {
                    Rotation = PDFRotationMode.Rotate0Degrees;
                }
                else
                {
                    Rotation = PDFRotationMode.Rotate90Degrees;
                }
            }
        }

        /// <summary>
        /// Gets or sets page size.
        /// </summary>
        /// <remarks>
        /// It is provided for backward compatibility only.
        /// Use <see cref="PDFRectangle.Width"/> and <see cref="PDFRectangle.Height"/> instead.
        /// </remarks>

        [Obsolete("PageSize is obsolete. Please use MediaBox.Width and MediaBox.Height instead.")]
        public PDFPageSize Size
        {
            get
            {
                return this.pageSize;
            }
            set
            {
                // Sizes are in points. Width and Height go through the rotation-aware setters, so
                // on a rotated page they land on the swapped media box sides. Values not listed
                // change nothing except the stored field.
                pageSize = value;
                if (pageSize == PDFPageSize.A0)
                {
                    // Width is set before height. Each call grows the box from its lower-left
                    // corner.
                    this.Width = 2380;
                    this.Height = 3368;
                }
                if (pageSize == PDFPageSize.A1)
                {
                    this.Width = 1684;
                    this.Height = 2380;
                }
                if (pageSize == PDFPageSize.A2)
                {
                    this.Width = 1190;
                    this.Height = 1684;
                }
                if (pageSize == PDFPageSize.A3)
                {
                    this.Width = 842;
                    this.Height = 1190;
                }
                if (pageSize == PDFPageSize.A4)
                {
                    this.Width = 595;
                    this.Height = 842;
                }
                if (pageSize == PDFPageSize.A5)
                {
                    this.Width = 420;
                    this.Height = 595;
                }
                if (pageSize == PDFPageSize.B4)
                {
                    this.Width = 729;
                    this.Height = 1032;
                }
                if (pageSize == PDFPageSize.B5)
                {
                    this.Width = 516;
                    this.Height = 729;
                }
                if (pageSize == PDFPageSize.Letter)
                {
                    this.Width = 612;
                    this.Height = 792;
                }
                if (pageSize == PDFPageSize.Legal)
                {
                    this.Width = 612;
                    this.Height = 1008;
                }
                if (pageSize == PDFPageSize.Tabloid)
                {
                    this.Width = 792;
                    this.Height = 1224;
                }
                if (pageSize == PDFPageSize.Ledger)
                {
                    this.Width = 1224;
                    this.Height = 792;
                }
                if (pageSize == PDFPageSize.Statement)
                {
                    this.Width = 396;
                    this.Height = 612;
                }
                if (pageSize == PDFPageSize.Executive)
                {
                    this.Width = 540;
                    this.Height = 720;
                }
                if (pageSize == PDFPageSize.Folio)
                {
                    this.Width = 612;
                    this.Height = 936;
                }
                if (pageSize == PDFPageSize.Quarto)
                {
                    this.Width = 610;
                    this.Height = 780;
                }
                if (pageSize == PDFPageSize.Size10x14)
                {
                    this.Width = 720;
                    this.Height = 1008;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value defining how page content will be rotated.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Value is less than <see cref="PDFRotationMode.Rotate0Degrees"/>.</exception> 
        public PDFRotationMode Rotation
        {
            get
            {
                // Negative stored values are mapped the same way as during parsing, so -90 reads
                // as 270.
                int rotation = Dictionary.GetValueAsInteger(PDFName.Rotate, 0);
                // Treat negative values as modular arithmetic.
                if (rotation < 0)
                {
                    rotation += 360;
                }
                return (PDFRotationMode)rotation;
            }
            set
            {
                // An unchanged value skips the write, so no Rotate entry is added for a default 0
                // on a page without one.
                if (Rotation != value)
                {
                    // The enum value is stored as the integer degree count.
                    Dictionary.SetValueAsInteger(PDFName.Rotate, (int)value);

                    if (pageCanvas != null)
                    {
                        pageCanvas.BoundingRectangle = (cropBox != null) ? cropBox.ToArray() : mediaBox.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the byte count it takes to save the page.
        /// </summary>
        public long ByteCount
        {
            get
            {
                // The map is shared across the recursive count so an object reached by several
                // paths is counted once.
                System.Collections.Generic.Dictionary<PDFObject, bool> processedCosObjects = new System.Collections.Generic.Dictionary<PDFObject, bool>();
                long byteCount = Dictionary.GetByteCount(processedCosObjects);
                processedCosObjects.Clear();

                return byteCount;
            }
        }

        /// <summary>
        /// Gets or sets the action that will be performed right after when the page is open.
        /// </summary>
        public PDFAction OpenAction
        {
            get
            {
                return this.openAction;
            }
            set
            {
                this.openAction = value;
                // /O is the page-open event and /PC the page-close event in the page's AA
                // dictionary. A null action removes the entry.
                SetSingleActionEventHandler("/O", this.openAction);
            }
        }

        /// <summary>
        /// Gets or sets the action that will be performed when the page is closed.
        /// </summary>
        public PDFAction CloseAction
        {
            get
            {
                return this.closeAction;
            }
            set
            {
                this.closeAction = value;
                SetSingleActionEventHandler("/PC", this.closeAction);
            }
        }
        #endregion
        #region Fields
        /// <summary>
        /// The document this page belongs to.
        /// </summary>
        private PDFDocument document;

        /// <summary>
        /// Page annotations
        /// </summary>
        private PDFAnnotationCollection annotations;

        /// <summary>
        /// The page canvas.
        /// </summary>
        private PDFCanvas pageCanvas;

        /// <summary>
        /// Gets or sets page size.
        /// </summary>
        protected PDFPageSize pageSize;

        /// <summary>
        /// The rectangle defining the boundaries of the physical medium on which the page is intended to be displayed 
        /// or printed.
        /// </summary>
        private PDFRectangle mediaBox;
        
        /// <summary>
        /// The rectangle defining the visible region of default user space.
        /// </summary>
        private PDFRectangle cropBox;
        
        /// <summary>
        /// The rectangle defining the extent of the page’s meaningful content
        /// (including potential white space) as intended by the page’s creator.
        /// </summary>
        private PDFRectangle artBox;
        
        /// <summary>
        /// The rectangle defining the intended dimensions of the finished page after trimming.
        /// </summary>
        private PDFRectangle trimBox;

        /// <summary>
        /// The rectangle defining the region to which the page contents should be clipped in a production environment.
        /// </summary>
        private PDFRectangle bleedBox;

        /// <summary>
        /// Open action.
        /// </summary>
        protected PDFAction openAction;

        /// <summary>
        /// close action.
        /// </summary>
        protected PDFAction closeAction;
        #endregion
    }
    /// <summary>
    /// Represents the collection of <see cref="PDFPage"/> objects.
    /// </summary>
    public class PDFPageCollection : PDFCollection<PDFPage, PDFDocument>
    {
        #region Fields
        /// <summary>
        /// Represents a root page dictionary.
        /// </summary>
        private PDFCosObject pages;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new <c>PDFPageCollection</c> instance.
        /// </summary>
        /// <param name="document">Document object containing collection.</param>
        /// <param name="createPageCanvas">Indicates whether page canvases should be created.</param>
        internal PDFPageCollection(PDFDocument document, bool createPageCanvas)
            : base(document)
        {
            // The catalog must have a Pages object. Otherwise the file cannot be treated as a
            // document.
            pages = document.File.Parser.DocumentCatalog.Dictionary.GetValueAsPDFCosObject(PDFName.Pages, null);
            if (pages == null)
            {
                throw new ArgumentException("Invalid PDF file. The file has no pages.");
            }

            PDFArray kids = pages.Dictionary.GetValueAsArray(PDFName.Kids, null);
            // A page tree without Kids gets an empty array and a zero Count, so later inserts
            // always find an array.
            if (kids == null)
            {
                kids = new PDFArray();
                pages.Dictionary.SetItem(PDFName.Kids, kids);
                pages.Dictionary.SetValueAsInteger(PDFName.Count, 0);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Inserts page at the specified position in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem"/> should be inserted.</param>
        /// <param name="newItem">The <see cref="PDFPage"/> to insert.</param>
        protected override void InsertItem(int index, PDFPage newItem)
        {
            // The base list changes first, and then Kids is kept in step at the same index.
            base.InsertItem(index, newItem);
            PDFArray kids = pages.Dictionary.GetValueAsArray(PDFName.Kids, null);
            // A page whose object is already in Kids is not inserted a second time. In that case,
            // Parent, Count and Document are also left unchanged.
            if (kids.IndexOf(newItem.RawPage) == -1)
            {
                kids.Insert(index, newItem.RawPage);
                newItem.GraphicsContainerObject.Dictionary.SetItem(PDFName.Parent, pages);

                // Count is rewritten from the Kids length after every change, so it always matches
                // this flat list.
                pages.Dictionary.SetValueAsInteger(PDFName.Count, kids.Length);
                newItem.Document = parent;
            }
        }

        /// <summary>
        /// Replaces page with a new one at the specified position in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="newItem"/> should be replaced.</param>
        /// <param name="newItem">The new <see cref="PDFPage"/> to insert.</param>
        protected override void SetItem(int index, PDFPage newItem)
        {
            base.SetItem(index, newItem);
            PDFArray kids = pages.Dictionary.GetValueAsArray(PDFName.Kids, null);

            // The slot is overwritten, so the replaced page keeps its old Parent entry and
            // Document.
            kids[index] = newItem.RawPage;
            newItem.GraphicsContainerObject.Dictionary.SetItem(PDFName.Parent, pages);

            pages.Dictionary.SetValueAsInteger(PDFName.Count, kids.Length);
            newItem.Document = parent;
        }

        /// <summary>
        /// Removes page at the specified position.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove. </param>
        protected override void RemoveItem(int index)
        {
            // The page is detached from the document before the base removal, while the index
            // still refers to it.
            this[index].Document = null;
            base.RemoveItem(index);
            PDFArray kids = pages.Dictionary.GetValueAsArray(PDFName.Kids, null);

            // Assumes Kids entries are direct page objects at the same positions as the
            // collection.
            PDFCosObject page = kids.Get(index) as PDFCosObject;
            // Remove back reference.
            page.Dictionary.Remove(PDFName.Parent);

            // Remove link from "Kids" array.
            kids.RemoveAt(index);

            pages.Dictionary.SetValueAsInteger(PDFName.Count, kids.Length);
        }

        /// <summary>
        /// Removes all pages from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            PDFArray kids = pages.Dictionary.GetValueAsArray(PDFName.Kids, null);
            // Only Kids is emptied; the removed pages keep their Parent and Document values.
            kids.Clear();

            pages.Dictionary.SetValueAsInteger(PDFName.Count, 0);
        }
        #endregion
    }
}
