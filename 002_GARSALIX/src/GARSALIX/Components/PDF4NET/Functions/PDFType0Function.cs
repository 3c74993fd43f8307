using System;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Functions 
{
	/// <summary>
    /// Defines a sampled PDF function.
	/// </summary>
    public class PDFType0Function : PDFFunction
	{
        internal PDFType0Function(PDFCosObject rawFunction) : base(rawFunction)
		{
		}

        /// <summary>
        /// Initializes a instance of the <see cref="PDFType0Function"/> class.
        /// </summary>
        public PDFType0Function()
		{
			// Marks the dictionary as function type 0. Every other setting lives as a dictionary
			// entry, and the sample bytes live in the stream.
			RawFunction.Dictionary.SetNumber("/FunctionType", 0);
		}

        /// <summary>
        /// Initializes an instance of the <see cref="PDFType0Function"/> class.
        /// </summary>
        /// <param name="size">Number of samples in each input dimension.</param>
        /// <param name="bitsPerSample">Number of bits representing each sample. (If the function has multiple output values, each one occupies BitsPerSample bits.)</param>
        /// <param name="interpolationMode">Order of interpolation between samples.</param>
        /// <param name="encode">Array of 2m numbers specifying the linear mapping of sample values into the domain of the function’s sample table.<br/>
        ///  <b>Optional, default value: [ 0 (Size0 − 1) 0 (Size1 − 1) ...].</b></param>
        /// <param name="decode">Array of 2n numbers specifying the linear mapping of sample values into the range appropriate for the function’s output values.
        /// <b>Optional, default value: same as the value of Range.</b></param>
        /// <param name="samples">Stream of samples defining the function. Samples are values of n output dimensions, each of which is represented by BitsPerSample bits.</param>
        public PDFType0Function(int[] size, int bitsPerSample, InterpolationMode interpolationMode, double[] encode, double[] decode, byte[] samples)
			: this()
		{
			// The Size and Samples setters throw on null, but the Encode and Decode setters accept
			// null and remove their entry.
			this.Size = size;
			this.BitsPerSample = bitsPerSample;
			this.InterpolationMode = interpolationMode;
			this.Encode = encode;
			this.Decode = decode;
			this.Samples = samples;
		}

		/// <summary>
		/// Stream of samples defining the function. Samples are values of n output dimensions, each of which is represented by BitsPerSample bits.
		/// </summary>
		public byte[] Samples 
		{
			get 
			{
				return RawFunction.Stream;
			}
			set 
			{
				if( value == null )
				{
					throw new ArgumentNullException( "Samples", "Samples cannot be null." );
				}
				RawFunction.Stream = value;
			}
		}

		/// <summary>
		/// Number of samples in each input dimension.
		/// </summary>
		/// <remarks><b>Required.</b></remarks>
		public int[] Size 
		{
			get 
			{
				int[] size = null;
				PDFArray rawSize = RawFunction.Dictionary.GetValue("/Size", (PDFArray)null);

				if( rawSize != null )
				{
					size = rawSize.ToIntArray();
				}
				return size;
			}
			set 
			{
				if( value == null )
				{
					throw new ArgumentNullException( "Size", "Size cannot be null." );
				}
				RawFunction.Dictionary.SetArray( "/Size", new PDFArray( value ));
			}
		}

		/// <summary>
		/// Array of 2m numbers specifying the linear mapping of sample values into the domain of the function’s sample table.
		/// </summary>
		/// <remarks><b>Optional</b>, default value: [ 0 (Size0 − 1) 0 (Size1 − 1) ...].</remarks>
		public double[] Encode 
		{
			get 
			{
				double[] encode = null;
				PDFArray rawEncode = RawFunction.Dictionary.GetValue("/Encode", (PDFArray)null);

				if( rawEncode != null )
				{
					encode = rawEncode.ToArray();
				}
				return encode;
			}
			set 
			{
				if( value != null )
				{
					RawFunction.Dictionary.SetArray( "/Encode", new PDFArray( value ));
				}
				else
				{
					RawFunction.Dictionary.Remove( "/Encode" );
				}
			}
		}
		
		/// <summary>
		/// Array of 2n numbers specifying the linear mapping of sample values into the range appropriate for the function’s output values.
		/// </summary>
		/// <remarks><b>Optional</b>, default value: same as the value of Range.</remarks>
		public double[] Decode 
		{
			get 
			{
				double[] decode = null;
				PDFArray rawDecode = RawFunction.Dictionary.GetValue("/Decode", (PDFArray)null);

				if( rawDecode != null )
				{
					decode = rawDecode.ToArray();
				}
				return decode;
			}
			set 
			{
				if( value != null )
				{
					RawFunction.Dictionary.SetArray( "/Decode", new PDFArray( value ));
				}
				else
				{
					RawFunction.Dictionary.Remove( "/Decode" );
				}
			}
		}

        /// <summary>
        /// Number of bits representing each sample.
        /// (If the function has multiple output values, each one occupies BitsPerSample bits.)
        /// </summary>
        /// <remarks><b>Required.</b></remarks>
        public int BitsPerSample
		{
			get 
			{
				return RawFunction.Dictionary.GetValue( "/BitsPerSample", 0 );
			}
			set
			{
				RawFunction.Dictionary.SetNumber( "/BitsPerSample", value );
			}
		}

        /// <summary>
        /// Order of interpolation between samples.
        /// </summary>
        /// <remarks><b>Optional</b>, default value: 1.</remarks>
        public InterpolationMode InterpolationMode
		{
			get 
			{
				return (InterpolationMode)RawFunction.Dictionary.GetValue( "/Order", 1 );
			}
			set
			{
				RawFunction.Dictionary.SetNumber( "/Order", (int)value );
			}
		}

		// transform this point using the function, according to the specifics
		// of this function type (0)
		internal override double[] Evaluate( double[] args)
		{
			// Domain and Range hold min/max pairs, so a Domain of length 4 means two inputs.
			int domainCount = this.Domain.Length / 2;
			int rangeCount = this.Range.Length / 2;
			
			double[] e = new double[domainCount]; // encoded arg
			double[] p = new double[rangeCount]; // intermediate result
			double[] r = new double[rangeCount]; // result

			double[] encode = this.Encode;
			// Without /Encode this builds the default [0, Size0-1, 0, Size1-1, ...]. The even
			// slots stay 0 from array initialisation, so Size {5,3} gives {0,4,0,2}.
			if( encode == null )
			{
				encode = new double[ 2*domainCount ];
				for( int i = 0; i < domainCount; ++i )
				{
					encode[ 2*i+1 ] = Size[ i ] - 1;
				}
			}
			double[] decode = this.Decode;
			if( decode == null )
			{
				// Without /Decode the Range pairs are used as decode pairs.
				decode = this.Range;
			}
			
			// 1. Clip x to Domain
            for (int i = 0; i < domainCount; i++)
            { 
                // The caller's args array is changed in place, so the caller sees the clipped
                // values afterwards.
                args[i] = Math.Min(Math.Max(args[i], this.Domain[2 * i]), this.Domain[2 * i + 1]);

                e[i] = Interpolate( args[i], Domain[ 2*i ], Domain[ 2*i+1 ], encode[ 2*i ], encode[ 2*i+1 ] );
                // Clamps the encoded value into the table's index range 0..Size[i]-1.
                e[i] = Math.Min( Math.Max( e[i], 0 ), Size[ i ] - 1 );
            }

			// index is a bit offset into the sample stream. Each dimension's stride is the output
			// count times the sizes of the earlier dimensions. With rangeCount 3, Size {4,5},
			// rounded e {2,1} and 8 bits: 3*2*8 + 12*1*8 = 144.
			int index = 0;
			int odd = rangeCount; // space used to store a sample "row"
			for( int i = 0; i< domainCount; ++i )
			{
				if( i == 0 )
				{
					odd = rangeCount;
				}
				else
				{
					odd *= Size[ i - 1 ];
				}
				index += odd * (int)Math.Round( e[i] ) * BitsPerSample;
			}
			int[] size = Size;

            for (int i = 0; i < rangeCount; ++i)
			{
				// The weight passed to ReadSample is the input value when there is one input or
				// when input and output counts match. Otherwise it is 1.
				double s0 = 1;
				int msize = 2;
                if (domainCount == 1)
                {
                    s0 = args[0];
                    msize = size[0];
                }
                else
                    // domainCount == rangeCount
                    if (domainCount == rangeCount)
                {
                    s0 = args[i];
                    msize = size[i];
                }

                // ReadSample advances index by BitsPerSample, so each output reads the next sample
                // in the row.
                p[i] = ReadSample(ref index, s0, msize);
				// apply decode to interpolated b
				p[i] = this.Interpolate( p[i], 0, (1<<BitsPerSample ) - 1, decode[ 2*i ], decode[ 2*i+1 ] );
				// apply range
				r[i] = Math.Min(Math.Max(p[i], this.Range[2*i]), this.Range[2*i+1]);
			}

			return r;
		}

		// convert a value of one 1D space to another space using passed parameters
		private double Interpolate( double rv, double sl, double sh, double dl, double dh )
		{
			// Linear map from [sl,sh] to [dl,dh]. For example, 0.5 in [0,1] maps to 5 in [0,10].
			// If sl equals sh, the double division yields an infinite or NaN slope.
			double m = (dh - dl)/(sh - sl);
			double c = dh - m*sh;
			
			return ( m*rv + c );
		}

        // read a single sample value with BitsPerSample length
		// b - weight
		// s - number of samples
		private uint ReadSample(ref int index,  double weight, int sizeOfSample)
		{
			uint sample = 0;

			int bitsPerSample = this.BitsPerSample;
			byte[] buffer = RawFunction.DecodedStream;
			string bits = "";
			byte temp = 0;
			
			// bytePos is one-based. bitPos is the bit offset inside the first byte, counted from
			// the high bit.
			int bytePos = index / 8 + 1;
			int bitPos = index - ( bytePos - 1 ) * 8;

			// 8-bit samples read exactly one byte, high bit first. A byte past the end of the
			// buffer reads as 0.
			if( bitsPerSample == 8 ) // quick fix for bits == 8
			{
				for( int i = 0; i < bitsPerSample / 8; ++i )
				{
					if( bytePos + i -1 < buffer.Length )
					{
						temp = buffer[ bytePos + i - 1 ];
					}
					else
					{
						temp = 0;
					}
					
					if( (temp & 0x80) == 0x80 )
					{
						sample += 128;
					}
					
					if( (temp & 0x40) == 0x40 )
					{
						sample += 64;
					}
				
					if( (temp & 0x20) == 0x20 )
					{
						sample += 32;
					}
				
					if( (temp & 0x10) == 0x10 )
					{
						sample += 16;
					}
				
					if( (temp & 0x08) == 0x08 )
					{
						sample += 8;
					}
				
					if( (temp & 0x04) == 0x04 )
					{
						sample += 4;
					}
				
					if( (temp & 0x02) == 0x02 )
					{
						sample += 2;
					}
				
					if( (temp & 0x01) == 0x01 )
					{
						sample += 1;
					}
				}
			}
			else
			{
				// For other widths, bitsPerSample/8+1 bytes are expanded into '0'/'1' characters,
				// and bitsPerSample bits are then read from bitPos, most significant first. For
				// example, 4 bits at bitPos 4 of 0xAB give 11.
				for( int i = 0; i <= bitsPerSample / 8; ++i )
				{
					if( bytePos + i - 1 < buffer.Length )
					{
						temp = buffer[ bytePos + i - 1 ];
					}
					else
					{
						temp = 0;
					}
					
					bits += ( temp & 0x80 ) == 0x80 ? "1" : "0";
					bits += ( temp & 0x40 ) == 0x40 ? "1" : "0";
					bits += ( temp & 0x20 ) == 0x20 ? "1" : "0";
					bits += ( temp & 0x10 ) == 0x10 ? "1" : "0";
					bits += ( temp & 0x08 ) == 0x08 ? "1" : "0";
					bits += ( temp & 0x04 ) == 0x04 ? "1" : "0";
					bits += ( temp & 0x02 ) == 0x02 ? "1" : "0";
					bits += ( temp & 0x01 ) == 0x01 ? "1" : "0";
				}

				uint mask = (uint)(1 << ( bitsPerSample - 1 ));
				
				for( int i = bitPos; i < bitPos + bitsPerSample; ++i)
				{
					if( bits[ i ] == '1' )
					{
						sample += mask;
					}
					mask >>= 1;
				}
			}
			
			// If sizeOfSample exceeds half of 2^bitsPerSample (more than 128 for 8 bits), the
			// weight is ignored and the raw sample is kept.
			if( sizeOfSample > ( 1 << bitsPerSample ) / 2 )
			{
				weight = 1;
			}
			index += bitsPerSample;
			// Adding 0.5 rounds to the nearest integer before truncation to uint.
			return (uint)( sample * weight + 0.5 );
        }
    }
}
