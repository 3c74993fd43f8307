using System;
using System.Drawing;
using GARSALIX.Components.PDF4NET;
using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Graphics;
using GARSALIX.Components.PDF4NET.Actions;
using GARSALIX.Components.PDF4NET.TemplatesInternal;
using PDFDate = GARSALIX.Components.PDF4NET.Cos.PDFDateTime;
using PDFTextString = GARSALIX.Components.PDF4NET.Cos.PDFString;

namespace GARSALIX.Components.PDF4NET.Annotations
{
	/// <summary>
	/// Wraps one annotation dictionary and keeps the cached action and appearance objects in step
	/// with the dictionary entries they mirror.
	/// </summary>
	public class PDFAnnotation
	{
		#region Fields
		protected PDFAnnotationType annotationType;
		private PDFCosObject rawAnnotation;
		private PDFAction mouseEnter, mouseLeave, mouseDown, mouseUp, pageOpen, pageClose, pageShow, pageHide;
		
		protected PDFPage page;
		private DisplayRectangle dr;
		protected PDFAnnotationAppearance appearance;
	
		// determines if the appearance should be regenerated (if it is standard)
		protected bool isStandardAppearance = true;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		protected PDFAnnotation()
		{
			// A new annotation starts with flag value 4, a modified date, a unique /NM taken from
			// a fresh GUID and an empty rectangle. Its type stays Unknown until a subclass sets
			// it.
			this.rawAnnotation = new PDFCosObject();;
			RawAnnotation["/Type"] = new PDFName("/Annot");			
			RawAnnotation["/F"] = new PDFNumber(4);
		    RawAnnotation["/M"] = new PDFDate(DateTime.Now);
			RawAnnotation["/NM"] = new PDFTextString(Guid.NewGuid().ToString("D"));
			RawAnnotation["/Rect"] = new PDFArray(new double[]{0,0,0,0});			
			annotationType = PDFAnnotationType.Unknown;

			// CreationDate is compared with the stored value before writing. Because the
			// dictionary has no /CreationDate yet, the first assignment always writes it.
			this.CreationDate = System.DateTime.Now;
		}

		/// <summary>
		/// Wraps an existing dictionary. A reversed /Rect is normalized before the appearance is
		/// read, so the appearance size is taken from ordered corners.
		/// </summary>
		internal PDFAnnotation(PDFCosObject rawAnnotation)
		{
			this.rawAnnotation = rawAnnotation;
			annotationType = PDFAnnotationType.Unknown;
			CheckRectangleOrder();	
			ExtractActionsAndAppearance();		
		}
		#endregion

		#region Properties
		/// <summary>
		/// Get the type of the annotation
		/// </summary>
		public PDFAnnotationType Type
		{
			get
			{
				return annotationType;
			}
		}

		/// <summary>
		/// Internal Annotation representation
		/// </summary>
		internal PDFCosObject AnnotationObject
		{
			get
			{
				return rawAnnotation;
			}
			set
			{
				rawAnnotation = value;
			}
		}

		/// <summary>
		/// Raw Annotation dictionary
		/// </summary>
		internal PDFDictionary RawAnnotation
		{
			get
			{
				return rawAnnotation.Dictionary;
			}
		}

		/// <summary>
		/// The width and height as seen after rotation, anchored at the origin. For example, a 100
		/// x 40 rectangle rotated 90 or 270 degrees gives 40 x 100.
		/// </summary>
		internal PDFRectangle LogicalRectangle
		{
			get
			{
				// without a page bound box, the anchor it assumed to be the lower left corner
				PDFRectangle r = new PDFRectangle(0, 0, PDFRectangle.Width, PDFRectangle.Height);
				// adjust if the rotation is other than 0
				PDFRotationMode rot = this.Rotation;

				if (rot == PDFRotationMode.Rotate90Degrees || rot == PDFRotationMode.Rotate270Degrees)
				{
					r.Width = PDFRectangle.Height;
					r.Height = PDFRectangle.Width;
				}

				return r;
			}
		}

		public PDFAction MouseEnter
		{
			get
			{
				return mouseEnter;
			}
			set
			{
				mouseEnter = value;
				SetAction("/E", mouseEnter);
			}
		}

		public PDFAction MouseLeave
		{
			get
			{
				return mouseLeave;
			}
			set
			{
				mouseLeave = value;
				SetAction("/X", mouseLeave);
			}
		}

		public PDFAction MouseDown
		{
			get
			{
				return mouseDown;
			}
			set
			{
				mouseDown = value;
				SetAction("/D", mouseDown);
			}
		}

		public PDFAction MouseUp
		{
			get
			{
				return mouseUp;
			}
			set
			{
				mouseUp = value;
				SetAction("/U", mouseUp);
				// Removes /A so that the /U entry in /AA is the only mouse-up action left in the
				// dictionary.
				RawAnnotation.Remove("/A"); // reset the base action
			}
		}

		public PDFAction PageOpen
		{
			get
			{
				return pageOpen;
			}
			set
			{
				pageOpen = value;
				SetAction("/PO", pageOpen);
			}
		}
		public PDFAction PageClose
		{
			get
			{
				return pageClose;
			}
			set
			{
				pageClose = value;
				SetAction("/PC", pageClose);
			}
		}
		public PDFAction PageShow
		{
			get
			{
				return pageShow;
			}
			set
			{
				pageShow = value;
				SetAction("/PV", pageShow);
			}
		}
		public PDFAction PageHide
		{
			get
			{
				return pageHide;
			}
			set
			{
				pageHide = value;
				SetAction("/PI", pageHide);
			}
		}

		/// <summary>
		/// Access the Annotation dictionary
		/// </summary>
		public PDFDictionary Dictionary
		{
			get
			{
				return RawAnnotation;
			}
		}

		/// <summary>
		/// Set or Read annotation Page
		/// </summary>
		public PDFPage Page
		{
			get
			{
				return page;
			}
			// Assigning the page turns a display rectangle stored earlier into PDF coordinates,
			// because that conversion needs the page.
			internal set
			{
				page = value;
				// set the annotation rectangle
				if (page != null)
				{
					if (dr != null)
					{
						DisplayRectangle = dr;
					}	
					
					// The annotation takes on the page rotation only when it has no rotation of
					// its own and no /P entry.
					if (Rotation == PDFRotationMode.Rotate0Degrees && page.Rotation != PDFRotationMode.Rotate0Degrees)
					{
						// the annotation does not have a rotation specified; it will be rotated the same as the page
						if (RawAnnotation["/P"] == null)
						{
							Rotation = page.Rotation;
						}
					}
				}
			}
		}

		/// <summary>
		/// Get or Set the annotation rotation
		/// </summary>
		public virtual PDFRotationMode Rotation
		{
			// A stored value of -90 is read as 270. For widgets, /MK /R overrides /Rotate. Any
			// other value is cast straight to the enum, so it must already be a valid enum value.
			get
			{
				PDFRotationMode mode = PDFRotationMode.Rotate0Degrees;

				int rot = RawAnnotation.Integer("/Rotate", 0);
				if (rot == -90)
				{
					mode = PDFRotationMode.Rotate270Degrees;
				}
				else
				{
					mode = (PDFRotationMode)rot;
				}
			
				string subType = RawAnnotation.Name("/Subtype", "");
				if (subType == "/Widget")
				{
					PDFDictionary mk = RawAnnotation.Dictionary("/MK", null);
					if (mk != null)
					{
						rot = mk.Integer("/R", 0);
						if (rot == -90)
						{
							mode = PDFRotationMode.Rotate270Degrees;
						}
						else
						{
							mode = (PDFRotationMode)rot;
						}
					}
				}
				return mode;
			}
			set
			{
				// Rotation is compared through the getter. For a widget with /MK, that value comes
				// from /R, so the setter writes /R as well as /Rotate.
				if (value != Rotation)
				{
					RawAnnotation["/Rotate"] = new PDFNumber((int)value);
					PDFDictionary mk = RawAnnotation.Dictionary("/MK", null);
					if (mk != null && RawAnnotation.Name("/Subtype", "") == "/Widget")
					{
						mk["/R"] = new PDFNumber((int)value);
					}
					if (appearance != null) appearance.Rotation = value;
					// The appearance is rebuilt after the rotation changes, because the generated
					// appearance depends on /Rotate.
					CreateAppearance();
				}
			}
		}
		/// <summary>
		/// Get or Set the annotation content
		/// </summary>
		public virtual string Contents 
		{
			get
			{
				return RawAnnotation.TextString("/Contents", "");
			}
			set
			{
				if (value != Contents)
				{
					RawAnnotation["/Contents"] = new PDFTextString(value);
				}
			}
		}

		/// <summary>
		/// Get or Set the annotation creation date
		/// </summary>
		public DateTime CreationDate
		{
			get 
			{
				string s = RawAnnotation.Date("/CreationDate", "");
				return DateUtil.GetNetDate(s);
			}
			set
			{
				if (value != CreationDate)
				{
					RawAnnotation["/CreationDate"] = new PDFDate(value);
				}
			}
		}

		/// <summary>
		/// Get or Set the annotation modified date
		/// </summary>
		public DateTime ModifiedDate
		{
			get 
			{
				string s = RawAnnotation.Date("/M", "");
				return DateUtil.GetNetDate(s);
			}
			set
			{
				if (value != ModifiedDate)
				{
					RawAnnotation["/M"] = new PDFDate(value);
				}
			}
		}

		/// <summary>
		/// Get or Set annotation flags (PDFAnnotationFlags)
		/// </summary>
		public PDFAnnotationFlags Flags
		{
			get 
			{ 
				return (PDFAnnotationFlags)RawAnnotation.Integer("/F", 0); 
			}
			set 
			{ 
				if (value != Flags)
				{
					RawAnnotation["/F"] = new PDFNumber((int)value);
				}
			}
		}

		/// <summary>
		/// Get or Set annotation border color. This is a generic specification of the annotation border.
		/// It is not related to the color and width of the border drawned in the annotation appearance.
		/// </summary>
		public PDFDeviceColor Color
		{
			get
			{
				PDFArray array = RawAnnotation.Array("/C");
				return PDFDeviceColor.FromRawArray(array);
			}
			set
			{
				// A null colour removes /C. Any change to /C rebuilds the standard appearance.
				if (this.Color != value)
				{
					if (value != null)
					{
						double[] a = value.GetRawArray();
						this.RawAnnotation["/C"] = new PDFArray(a);
					}
					else
					{
						RawAnnotation.Remove("/C");
					}
					CreateAppearance();
				}
			}
		}

		/// <summary>
		/// The annotation PDF (unrotated) bounds representation.
		/// </summary>
		public virtual PDFRectangle PDFRectangle 
		{
			get
			{
				PDFRectangle r = null;
				PDFArray a = RawAnnotation.Array("/Rect");
				if (a != null)
				{
					r = new PDFRectangle(a);
				}
				return r;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("PDFRectangle", "The annotation rectangle cannot be null.");
				}

				// make sure the rectangle is normalized
				if (value.LLX > value.URX)
				{
					double tmp = value.LLX;
					value.LLX = value.URX;
					value.URX = tmp;
				}
				if (value.LLY > value.URY)
				{
					double tmp = value.LLY;
					value.LLY = value.URY;
					value.URY = tmp;
				}

				RawAnnotation["/Rect"] = value.RawRectangle;
				// The size is re-read from /Rect after writing, so the appearance is resized to
				// the corners as they were stored.
				this.CreateAppearance(this.PDFRectangle.Width, this.PDFRectangle.Height);
			}
		}

		/// <summary>
		/// Get or set the display rectangle as a .Net rectangle.
		/// If a page is not set, the last display rectangle that was set is returned.
		/// </summary>
		public RectangleF Rectangle
		{
			get
			{
				DisplayRectangle r = DisplayRectangle;
				if (r!=null)
				{
					return r.ToRectangleF();
				}
				return new RectangleF();
			}
			set
			{
				this.DisplayRectangle = new DisplayRectangle(value);
			}
		}

		/// <summary>
		/// Get or set an Annotation display rectangle.
		/// The display rectangle expresses the location of the annotation
		/// in device space.
		/// </summary>
		public DisplayRectangle DisplayRectangle 
		{
			// Without a page this returns the last value set, or null if none was set. With a page
			// it is always computed from /Rect.
			get
			{
				if (page == null)
				{
					return dr;
				}

				DisplayRectangle r = PDFRectangle.ToDisplayRectangle(this.Page);

				return r;
			}
			set
			{
				dr = value;
				if (page != null)
				{
					PDFRectangle r = dr.ToPDFRectangle(page);

					this.PDFRectangle = r;
				}
			}
		}

		/// <summary>
		/// Annotation appearance
		/// </summary>
		public virtual PDFAnnotationAppearance Appearance
		{
			get
			{
				return appearance;
			}
			// Assigning any non-null appearance from outside marks it as custom. CreateAppearance
			// then leaves it alone until it sets the flag back to true.
			set
			{
				if (appearance != value)
				{
					appearance = value;

					if (appearance != null)
					{
						PDFDictionary n = new PDFDictionary();
						// /N holds the appearance stream object itself, so later changes to that
						// object show in the annotation.
						n["/N"] = appearance.GraphicsContainerObject; // use the stream references

						RawAnnotation["/AP"] = n;
						this.isStandardAppearance = false;
					}
					else
					{
						RawAnnotation.Remove("/AP");
					}
				}
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Gets the annotation appearance object selected by /AS
		/// </summary>
		/// <returns>An object referenced in an appearance dictionary</returns>
		internal virtual PDFCosObject SelectAppearanceObject()
		{
			PDFCosObject o = null;
			PDFDictionary ap = RawAnnotation.Dictionary("/AP", null);
			if (ap == null)
			{
				CreateAppearance();
				ap = RawAnnotation.Dictionary("/AP", null);
			}
			if (ap != null)
			{
				PDFDictionary n = null;
				o = ap.indirectObject("/N", null);
				if (o == null)
				{
					n = ap.Dictionary("/N", null);
				}
				else
				{
					// An indirect /N whose content is a stream, not a state dictionary, is still
					// cast here. The /AS lookup then runs against that object's dictionary.
					n = (PDFDictionary)o.Dictionary;
				}
				
				string state = RawAnnotation.Name("/AS", "");
				if (state != "" && n != null)
				{
					o = n.indirectObject(state, null);
				}
			}
			return o;
		}

		/// <summary>
		/// Rotates the point (x, y) about the centre (xC, yR) by angleSteps degrees. The angle is
		/// measured clockwise from the direction of decreasing y, so each quadrant needs its own
		/// arctangent branch. A point level with the centre on the x axis gets an angle of 0 or PI.
		/// </summary>
		internal PDFPoint RotatePoint(double xC, double yR, double x, double y, int angleSteps)
		{
			double tangens;
			double angle = 0;

			if (x-xC != 0)
			{
				if (x > xC && y < yR)
				{
					tangens = (x - xC) / (yR - y);
					angle = Math.Atan(tangens);
				}
				if (x > xC && y >= yR)
				{
					tangens = (x - xC) / (y - yR);
					angle = Math.PI - Math.Atan(tangens);
				}
				if (x < xC && y >= yR)
				{
					tangens = (xC - x) / (y - yR);
					angle = Math.PI + Math.Atan(tangens);
				}
				if (x < xC && y < yR)
				{
					tangens = (xC - x) / (yR - y);
					angle = 2 * Math.PI - Math.Atan(tangens);
				}
			}
			else
			{
				if (y >= yR)
				{
					angle = Math.PI;
				}
				else
				{
					angle = 0;
				}
			}
			
			double r=Math.Sqrt((x-xC)*(x-xC) + (yR-y)*(yR-y));
			x = (xC + r * Math.Sin(angle + angleSteps * Math.PI / 180));
			y = (yR - r * Math.Cos(angle + angleSteps * Math.PI / 180)); 
			return new PDFPoint(x,y);
		}

		internal virtual void RotateAnnot(double[] generalRect, double[] generalBEZ, PDFRotationMode mode, int degrees)
		{
		}
		/// <summary>
		/// A standard appearance is generated only when there is no appearance or the current one
		/// was generated. Widgets are skipped because their subclasses build their own appearances.
		/// </summary>
		internal virtual void CreateAppearance()
		{
			string subType = RawAnnotation.Name("/Subtype", "");
			// the appearance is available and was not generated automatically (which means it's defined)
			// OR the appearance should stay blank (for form fields it means something)
			if (this.Appearance == null || this.isStandardAppearance == true)
			{
				// the form fields have native appearance for their content and specific graphics only when
				// they get clicked/focused; hence the appearance creation is done within their implementation
				if (subType != "/Widget")
				{
					// generate default appearance based on info from annotation dictionary
					PDFCosObject ao = PDFAnnotationAppearance.GetSimpleAppearanceObject(RawAnnotation, null);
					PDFAnnotationAppearance ca = (ao != null ? new PDFAnnotationAppearance(ao) : new PDFAnnotationAppearance());
					ca.Rotation = this.Rotation;
					this.Appearance = ca;
					// The Appearance setter has just marked this appearance as custom, so the flag
					// is set back here to keep it eligible for regeneration.
					this.isStandardAppearance = true;
						
					// "Down" widget appearance
					PDFDictionary ap = RawAnnotation.Dictionary("/AP", null);
					if (ap != null)
					{
						// Any "down" appearance is dropped, because it would no longer match the
						// regenerated normal appearance.
						ap.Remove("/D");
					}
				}
			}
		}

		/// <summary>
		/// The dx and dy arguments are ignored; the size always comes from the current /Rect.
		/// </summary>
		internal virtual void CreateAppearance(double dx, double dy)
		{
			if (appearance != null)
			{
				this.appearance.Width = this.PDFRectangle.Width;
				this.appearance.Height = this.PDFRectangle.Height;
			}
		}

		internal virtual void ExtractActionsAndAppearance()
		{
			// extract the actions
			PDFDictionary aa = RawAnnotation.Dictionary("/AA", null);
			if (aa != null)
			{
				this.mouseEnter = PDFAction.FromDictionary(aa.Dictionary("/E", null));
				this.mouseLeave = PDFAction.FromDictionary(aa.Dictionary("/X", null));
				this.mouseDown = PDFAction.FromDictionary(aa.Dictionary("/D", null));
				this.mouseUp = PDFAction.FromDictionary(aa.Dictionary("/U", null));
				this.pageOpen = PDFAction.FromDictionary(aa.Dictionary("/PO", null));
				this.pageClose = PDFAction.FromDictionary(aa.Dictionary("/PC", null));
				this.pageShow = PDFAction.FromDictionary(aa.Dictionary("/PV", null));
				this.pageHide = PDFAction.FromDictionary(aa.Dictionary("/PI", null));
			}

			// extract the appearance
			PDFDictionary ap = RawAnnotation.Dictionary("/AP", null);
			if (ap != null)
			{
				PDFCosObject o = ap.indirectObject("/N", null);
				if (o != null)
				{
					this.appearance = new PDFAnnotationAppearance(o);
					// An appearance loaded from the file starts out unmodified, so merely reading
					// it does not count as an edit.
					this.appearance.GraphicsContainerObject.Modified = false;
				}
			}
		}

		/// <summary>
		/// A null action removes the trigger key, and an /AA dictionary left empty is removed too.
		/// </summary>
		internal void SetAction(string s, PDFAction a)
		{
			if (a != null)
			{
				PDFDictionary aa = RawAnnotation.Dictionary("/AA", null);
				if (aa == null)
				{
					aa = new PDFDictionary();
					RawAnnotation["/AA"] = aa;
				}
				aa[s] = a.Dictionary;
			}
			else
			{
				PDFDictionary aa = RawAnnotation.Dictionary("/AA", null);
				if (aa != null)
				{
					aa.Remove(s);
					if (aa.Count == 0)
					{
						RawAnnotation.Remove("/AA");
					}
				}

			}
		}

		/// <summary>
		/// Each /AP state, such as /N or /D, may be a form stream or a dictionary of named
		/// sub-states. The resources of each are passed to the page tracker. This requires Page to
		/// be set.
		/// </summary>
		internal void UpdateAnnotationResources()
		{
			PDFDictionary ap = RawAnnotation.Dictionary("/AP", null);
			if (ap != null)
			{
				string[] states = ap.Keys;
				for (int i=0; i<states.Length; i++)
				{
					PDFDictionary d = ap.Dictionary(states[i], null);
					if (d != null)
					{
						UpdateResources(d);
					}
				}
			}
		}

		/// <summary>
		/// Drops the library's bookkeeping keys from the resources of the appearances, as the
		/// page does from its own when the document is saved.
		/// </summary>
		internal void RemovePdf4NetResources()
		{
			UpdateAnnotationResources();
		}

		/// <summary>
		/// The matrix rotates content and then shifts it back into the unrotated box. For example,
		/// at 90 degrees on a 100 x 40 rectangle the shift is (100, 0).
		/// </summary>
		internal PDFArray GetRotationMatrix()
		{
			// default to 0 degrees
			PDFArray m = new PDFArray(new double[]{1,0,0,1,0,0});
			
			PDFRotationMode rotation = this.Rotation;

			switch (rotation)
			{
					case PDFRotationMode.Rotate90Degrees:
					m = new PDFArray(new double[]{0,1,-1,0,this.PDFRectangle.Width, 0});
					break;

					case PDFRotationMode.Rotate180Degrees:
					m = new PDFArray(new double[]{-1,0,0,-1,this.PDFRectangle.Width, this.PDFRectangle.Height});
					break;

					case PDFRotationMode.Rotate270Degrees:
					m = new PDFArray(new double[]{0,-1,1,0,0, this.PDFRectangle.Height});
					break;
			}
			

			return m;
		}

		#endregion

		#region Private Methods
		private void UpdateResources(PDFDictionary d)
		{
			string s = d.Name("/Subtype", "");
			if (s == "/Form")
			{
				PDFDictionary r = d.Dictionary("/Resources", null);
				if (r != null)
				{
					Page.FormResourceTracker.UpdateResources(r);
				}
			}
			else
			{
				string[] states = d.Keys;
				for (int i=0; i<states.Length; i++)
				{
					PDFDictionary dd = d.Dictionary(states[i], null);
					if (dd != null)
					{
						PDFDictionary r = dd.Dictionary("/Resources", null);
						if (r != null)
						{
							Page.FormResourceTracker.UpdateResources(r);
						}
					}
				}
			}
		}


		/// <summary>
		/// Assumes /Rect has at least four numbers.
		/// </summary>
		private void CheckRectangleOrder()
		{
			// make sure the annotation rectangle is normalized
			PDFArray ar = RawAnnotation.Array("/Rect");
			if (ar != null)
			{
				double[] a = ar.ToDoubleArray();
				if (a[0] > a[2])
				{
					ar[0] = new PDFNumber(a[2]);
					ar[2] = new PDFNumber(a[0]);
				}
				if (a[1] > a[3])
				{
					ar[1] = new PDFNumber(a[3]);
					ar[3] = new PDFNumber(a[1]);
				}
			}
		}

		#endregion
	}

}
