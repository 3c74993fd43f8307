using System;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Functions 
{
	/// <summary>
	/// Defines a PostScript calculator function.
	/// </summary>
	public class PDFType4Function : PDFFunction
	{
		
		internal PDFType4Function( PDFCosObject rawFunction ) : base( rawFunction )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PDFType4Function"/> class.
		/// </summary>
		public PDFType4Function()
		{
			RawFunction.Dictionary.SetNumber( "/FunctionType", 4 );
		}

		/// <summary>
		/// Initializes a new instance of the PDFType4Function class with the specified stream of PostScript operators.
		/// </summary>
		/// <param name="code">Stream of PostScript operators.</param>
		public PDFType4Function(byte[] code) :this()
		{
			// this() has already set /FunctionType. The Stream setter throws on null code.
			this.Stream = code;
			RawFunction.Dictionary.SetNumber( "/FunctionType", 4 );
		}

		/// <summary>
		/// Gets or sets a stream of PostScript operators.
		/// </summary>
		public byte[] Stream
		{
			get 
			{
				return RawFunction.Stream;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "Stream", "Stream cannot be null." );
				}
				RawFunction.Stream = value;
			}
		}
	}
}
