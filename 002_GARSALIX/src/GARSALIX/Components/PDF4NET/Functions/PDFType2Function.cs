using System;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Functions 
{
	/// <summary> 
	/// Defines an exponential interpolation function.
	/// </summary>
	public class PDFType2Function : PDFFunction
	{
        internal PDFType2Function(PDFCosObject rawFunction)
            : base(rawFunction)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="PDFType2Function"/> class.
        /// </summary>
        public PDFType2Function()
        {
            RawFunction.Dictionary.SetNumber("/FunctionType", 2);
        }

        /// <summary>
        /// One input over [0,1], four outputs in [0,1], exponent 1 and C0 all zeros. C1 is not set
        /// here.
        /// </summary>
        internal PDFType2Function(bool cmykInit)
            : this()
        {
            double[] domain = new double[2];
			domain[0] = 0;
			domain[1] = 1;
			
            this.Domain = domain;
			this.Range = new double[]{0,1,0,1,0,1,0,1};
			this.Exponent = 1;
            double[] c0 = new double[4];
			C0 = c0;
            
			RawFunction.Dictionary.SetNumber("/FunctionType", 2);
        }

        /// <summary>
        /// Initializes an instance of the <see cref="PDFType2Function"/> class.
        /// </summary>
        /// <param name="c0">Function results when x = 0.</param>
        /// <param name="c1">Function results when x = 1.</param>
        /// <param name="exponent">The interpolation exponent.</param>
        public PDFType2Function(double[] c0, double[] c1, int exponent)
        {
            // This constructor sets neither Domain nor Range; evaluation then takes the output
            // count from C0.
            this.C0 = c0;
            this.C1 = c1;
            this.Exponent = exponent;
            RawFunction.Dictionary.SetNumber("/FunctionType", 2);
        }

		/// <summary>
		/// Array of C0 numbers defining the function results when x = 0.
		/// </summary>
		public double[] C0 
		{
			get 
			{
				double[] c0 = null;
				PDFArray array = RawFunction.Dictionary.GetValue( "/C0", (PDFArray)null );
				
				if( array != null )
				{
					c0 = array.ToArray();
				}
				return c0;
			}
			set 
			{
				if( value != null )
				{
					RawFunction.Dictionary.SetArray( "/C0", new PDFArray( value ));
				}
				else
				{
					RawFunction.Dictionary.Remove( "/C0" );
				}
			}
		}
		
		/// <summary>
		/// Array of C1 numbers defining the function results when x = 1.
		/// </summary>
		public double[] C1 
		{
			get 
			{
				double[] c1 = null;
				PDFArray array = RawFunction.Dictionary.GetValue( "/C1", (PDFArray)null );
				
				if( array != null )
				{
					c1 = array.ToArray();
				}
				return c1;
			}
			set 
			{
				if( value != null )
				{
					RawFunction.Dictionary.SetArray( "/C1", new PDFArray( value ));
				}
				else
				{
					RawFunction.Dictionary.Remove( "/C1" );
				}
			}
		}

        /// <summary>
        /// Gets or sets the interpolation exponent.
        /// C(x) = C0 + x^Exponent * (C1 - C0):0 ≤ x ≤ 1.
        /// </summary>
        public double Exponent
		{
			get 
			{
				// A missing /N reads as 0.
				return RawFunction.Dictionary.GetValue( "/N", 0d );
			}
			set 
			{
				RawFunction.Dictionary.SetNumber( "/N", value );
			}
		}
         
		// transform this point using the function, according to the specifics
		// of this function type (2)
		internal override double[] Evaluate( double[] args)
		{
			// The output count comes from Range, else from C0, so C0 and C1 need at least that many
			// entries. Only args[0] is used and it is not clipped to Domain. With C0 {0}, C1 {1},
			// exponent 2 and x 0.5, the result is 0.25.
			int noc = this.Range != null ? this.Range.Length / 2 : this.C0.Length; //this number of elements in "Range" or in "c0", "c1" arrays

			double[] c0 = this.C0 ?? new double[ noc ];
			double[] c1 = this.C1;
			if( c1 == null )
			{
				c1 = new double[ noc ];
				for (int i = 0; i < noc; i++) c1[i] = 1;
			}
			double e = this.Exponent;

			double[] color = new double[ noc ];
            for (int i = 0; i < noc; i++)
            {
                color[i] = c0[i] + (double)Math.Pow( args[0], e ) * ( c1[i] - c0[i] );
            }
			return color;
		}
    }
}
