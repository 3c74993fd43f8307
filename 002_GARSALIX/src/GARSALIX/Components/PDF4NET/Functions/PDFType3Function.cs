using System;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Functions 
{
	/// <summary>
	/// Defines a stitching function.
	/// </summary>
	public class PDFType3Function : PDFFunction 
	{
		protected PDFFunctionCollection functions;
		protected float[] bounds;

		internal PDFType3Function( PDFCosObject rawFunction ) : base( rawFunction )
		{
			// An empty /Functions array is created when missing, so the collection is always
			// backed by an array stored in the dictionary.
			PDFArray rawFunctions = RawFunction.Dictionary.GetValue( "/Functions", (PDFArray)null );
			if( rawFunctions == null )
			{
				rawFunctions = new PDFArray();
				RawFunction.Dictionary.SetArray( "/Functions", rawFunctions );
			}
			functions = new PDFFunctionCollection( rawFunctions );
		}

		/// <summary>
		/// Initializes a instance of the <see cref="PDFType3Function"/> class.
		/// </summary>
		public PDFType3Function()
		{
			PDFArray rawFunctions = new PDFArray();
			RawFunction.Dictionary.SetArray( "/Functions", rawFunctions );
			// The collection wraps the same array that is stored under /Functions, so functions
			// added to it are written into the dictionary.
			functions = new PDFFunctionCollection( rawFunctions );

			RawFunction.Dictionary.SetNumber( "/FunctionType", 3 );
		}

		/// <summary>
		/// An array of 1-input functions that shall constitute the stitching function. 
		/// The output dimensionality of all functions shall be the same, and compatible with the value of Range if Range is present.
		/// </summary>
		public PDFFunctionCollection Functions
		{
			get 
			{
				return functions;
			}	
		}

		/// <summary>
		/// An array of numbers in increasing order that shall be within the function’s domain, defining the
		/// boundaries of the subdomains. There shall be one more element in the Functions array than 
		/// there are numbers in this array. 
		/// </summary>
		/// <remarks>If k is the size of the Functions array, subdomain i is defined as follows:
		/// [Bounds(i-1), Bounds(i)] if i = 0
		/// [Bounds(i-1), Bounds(i)] if 0 &lt; i &lt; k
		/// [Bounds(i-1), Domain(i)[1] if i = k
		/// </remarks>
		public double[] Bounds
		{
			// With k functions there are k-1 bounds. The setter rejects null, so /Bounds can be
			// replaced but not removed.
			get
			{
				double[] bounds = null;
				PDFArray rawBounds = RawFunction.Dictionary.GetValue( "/Bounds", (PDFArray)null );

				if( rawBounds != null )
				{
					bounds = rawBounds.ToArray();
				}
				return bounds;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "Bounds", "Bounds cannot be null." );
				}
				RawFunction.Dictionary.SetArray( "/Bounds", new PDFArray( value ));
			}

		}

		/// <summary>
		/// An array of 2xk numbers specifying the linear mapping of the stitching function’s input value to
		/// the domain of the 1-input functions, where k is the size of the Functions array.
		/// </summary>
		public double[] Encode
		{
			get 
			{
				double[] encode = null;
				PDFArray rawEncode = RawFunction.Dictionary.GetValue( "/Encode", (PDFArray)null );

				if( rawEncode != null )
				{
					encode = rawEncode.ToArray();
				}
				return encode;
			}
			set 
			{
				// Unlike Encode on sampled functions, null is rejected here rather than removing
				// the entry.
				if( value == null )
				{
					throw new ArgumentNullException( "Encode", "Encode cannot be null." );
				}
				RawFunction.Dictionary.SetArray( "/Encode", new PDFArray( value ));
			}
		}
	}
}
