using System;
using System.Text;
using GARSALIX.Components.PDF4NET.Functions;
using Xunit;

namespace GARSALIX.Tests
{
    /// <summary>
    /// Each function type evaluated at sample points against values worked out by hand from the
    /// PDF definitions (ISO 32000-1, 7.10).
    /// </summary>
    public class FunctionTests
    {
        private static void Near(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.True(Math.Abs(expected[i] - actual[i]) < 1e-9, "output " + i + ": expected " + expected[i] + ", got " + actual[i]);
        }

        [Fact]
        public void ExponentialFunctionInterpolatesAsPdfDefines()
        {
            // y = C0 + x^N (C1 - C0); without Range the outputs are as many as C0 holds
            PDFType2Function function = new PDFType2Function(new double[] { 0, 0.2, 1 }, new double[] { 1, 0.8, 0 }, 2);
            Near(new double[] { 0, 0.2, 1 }, function.Evaluate(new double[] { 0 }));
            Near(new[] { 0.25, 0.35, 0.75 }, function.Evaluate(new double[] { 0.5 }));
            Near(new double[] { 1, 0.8, 0 }, function.Evaluate(new double[] { 1 }));
            Assert.Equal(2, function.RawFunction.Dictionary.GetValue("/FunctionType", 0));
        }

        [Fact]
        public void SampledFunctionReadsTheSampleOfEachCornerFirstInputFastest()
        {
            // 2 x 2 samples, one output: the first input varies fastest in the table
            PDFType0Function eightBits = new PDFType0Function(new[] { 2, 2 }, 8, InterpolationMode.Linear, null, null,
                new byte[] { 0, 51, 102, 255 }) { Domain = new double[] { 0, 1, 0, 1 }, Range = new double[] { 0, 1 } };
            Near(new[] { 0.0 }, eightBits.Evaluate(new double[] { 0, 0 }));
            Near(new[] { 0.2 }, eightBits.Evaluate(new double[] { 1, 0 }));
            Near(new[] { 0.4 }, eightBits.Evaluate(new double[] { 0, 1 }));
            // inputs outside Domain are clipped to it
            Near(new[] { 1.0 }, eightBits.Evaluate(new double[] { 3, 2 }));

            // 4-bit samples 1, 5, 10, 15 packed two a byte, decoded onto [0, 3]
            PDFType0Function fourBits = new PDFType0Function(new[] { 2, 2 }, 4, InterpolationMode.Linear, null, new double[] { 0, 3 },
                new byte[] { 0x15, 0xAF }) { Domain = new double[] { 0, 1, 0, 1 }, Range = new double[] { 0, 3 } };
            Near(new[] { 0.2 }, fourBits.Evaluate(new double[] { 0, 0 }));
            Near(new[] { 1.0 }, fourBits.Evaluate(new double[] { 1, 0 }));
            Near(new[] { 2.0 }, fourBits.Evaluate(new double[] { 0, 1 }));
            Near(new[] { 3.0 }, fourBits.Evaluate(new double[] { 1, 1 }));
        }

        [Fact]
        public void StitchingFunctionMapsEachSubdomainOntoItsFunction()
        {
            // [0, 0.5) rises 0 to 1, [0.5, 1] falls 1 to 0; a bound belongs to the subdomain above it
            PDFType3Function function = new PDFType3Function { Domain = new double[] { 0, 1 }, Bounds = new[] { 0.5 }, Encode = new double[] { 0, 1, 0, 1 } };
            function.Functions.Add(new PDFType2Function(new double[] { 0 }, new double[] { 1 }, 1));
            function.Functions.Add(new PDFType2Function(new double[] { 1 }, new double[] { 0 }, 1));
            Near(new[] { 0.0 }, function.Evaluate(new double[] { 0 }));
            Near(new[] { 0.5 }, function.Evaluate(new double[] { 0.25 }));
            Near(new[] { 1.0 }, function.Evaluate(new double[] { 0.5 }));
            Near(new[] { 0.5 }, function.Evaluate(new double[] { 0.75 }));
            Near(new[] { 0.0 }, function.Evaluate(new double[] { 1 }));
            Near(new[] { 0.0 }, function.Evaluate(new double[] { 1.5 }));
            Assert.Equal(2, function.RawFunction.Dictionary.GetValue("/Functions", (GARSALIX.Components.PDF4NET.Cos.PDFArray)null).Length);

            // Encode reversed: the first subdomain runs its function backwards
            function.Encode = new double[] { 1, 0, 0, 1 };
            Near(new[] { 0.75 }, function.Evaluate(new double[] { 0.125 }));
        }

        private static double[] Calculate(string program, double[] domain, double[] range, params double[] inputs)
        {
            PDFType4Function function = new PDFType4Function(Encoding.ASCII.GetBytes(program)) { Domain = domain, Range = range };
            return function.Evaluate(inputs);
        }

        [Fact]
        public void CalculatorFunctionRunsItsProgramOnTheInputs()
        {
            // x y -> x*y, x+y, clipped to Range
            double[] domain = { 0, 1, 0, 1 };
            double[] range = { 0, 1, 0, 1.5 };
            Near(new[] { 0.4, 1.3 }, Calculate("{ 2 copy mul 3 1 roll add }", domain, range, 0.5, 0.8));
            Near(new double[] { 1, 1.5 }, Calculate("{ 2 copy mul 3 1 roll add }", domain, range, 1, 1));
            // inputs are clipped to Domain before the program runs
            Near(new double[] { 0, 1 }, Calculate("{ 2 copy mul 3 1 roll add }", domain, range, -1, 1));
            // exch, index, pop, sub, div, neg, abs
            Near(new[] { 0.25, 0.5 }, Calculate("{ exch 1 index sub abs exch 2 div exch pop 0.5 mul neg neg dup 2 mul }", domain, range, 0.5, 1));
        }

        [Fact]
        public void CalculatorFunctionBranchesAndUsesDegreesAndPostScriptRounding()
        {
            double[] unit = { 0, 1 };
            double[] wide = { -10, 10 };
            // a tent: x if x <= 0.5, else 1 - x
            Near(new[] { 0.2 }, Calculate("{ dup 0.5 gt { 1 exch sub } if }", unit, unit, 0.2));
            Near(new[] { 0.2 }, Calculate("{ dup 0.5 gt { 1 exch sub } if }", unit, unit, 0.8));
            Near(new[] { 2.0 }, Calculate("{ 0.5 lt 0.25 0.5 gt and not { 2 } { 3 } ifelse }", unit, wide, 0.7));
            // sin and atan in degrees, atan giving 0..360
            Near(new double[] { 1, 315 }, Calculate("{ 360 mul sin -1 1 atan }", unit, new double[] { -1, 1, 0, 360 }, 0.25));
            // round takes .5 up, truncate and cvi go toward 0, idiv and mod are integer
            Near(new double[] { -2, -2, 3, 1 }, Calculate("{ pop -2.5 round -2.7 truncate 7 2 idiv 7 2 mod }", unit, new double[] { -10, 10, -10, 10, -10, 10, -10, 10 }, 0));
            Assert.Throws<FormatException>(() => Calculate("{ 1 frobnicate }", unit, unit, 0));
        }
    }
}
