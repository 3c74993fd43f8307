using System;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Functions
{
    /// <summary>
    /// Order of interpolation between the samples of a sampled (type 0) function (/Order).
    /// </summary>
    public enum InterpolationMode
    {
        Linear = 1,
        Cubic = 3
    }

    /// <summary>
    /// A PDF function: a dictionary (types 2 and 3) or a stream (types 0 and 4) that maps m input
    /// values in Domain to n output values in Range.
    /// </summary>
    public abstract class PDFFunction
    {
        private PDFCosObject rawFunction;

        protected PDFFunction()
            : this(new PDFCosObject())
        {
        }

        internal PDFFunction(PDFCosObject rawFunction)
        {
            this.rawFunction = rawFunction;
        }

        internal PDFCosObject RawFunction
        {
            get { return rawFunction; }
        }

        /// <summary>
        /// 2m numbers: the lower and upper bound of each input.
        /// </summary>
        public double[] Domain
        {
            get { return GetNumbers("/Domain"); }
            set { SetNumbers("/Domain", value); }
        }

        /// <summary>
        /// 2n numbers: the lower and upper bound of each output. Required for types 0 and 4.
        /// </summary>
        public double[] Range
        {
            get { return GetNumbers("/Range"); }
            set { SetNumbers("/Range", value); }
        }

        /// <summary>
        /// Evaluates the function at args. The sampled and exponential functions override this;
        /// here the stitching (type 3) and PostScript calculator (type 4) functions are evaluated
        /// as PDF defines them, each output clipped to Range where Range is given.
        /// </summary>
        internal virtual double[] Evaluate(double[] args)
        {
            double[] result;
            PDFType3Function stitching = this as PDFType3Function;
            if (stitching != null)
                result = Stitch(stitching, args[0]);
            else if (this is PDFType4Function)
                result = PostScriptCalculator.Run(rawFunction.DecodedStream, ClipToDomain(args), Range.Length / 2);
            else
                throw new NotSupportedException("Function type " + rawFunction.Dictionary.GetValue("/FunctionType", -1) + " cannot be evaluated.");
            double[] range = Range;
            for (int i = 0; range != null && i < result.Length && 2 * i + 1 < range.Length; i++)
                result[i] = Math.Min(Math.Max(result[i], range[2 * i]), range[2 * i + 1]);
            return result;
        }

        /// <summary>
        /// The input clipped to Domain, then the subdomain k it falls in (bounds belong to the
        /// subdomain above them, the upper end of Domain to the last), mapped by Encode onto
        /// the input of function k.
        /// </summary>
        private static double[] Stitch(PDFType3Function function, double x)
        {
            double[] domain = function.Domain;
            double[] bounds = function.Bounds ?? new double[0];
            double[] encode = function.Encode;
            x = Math.Min(Math.Max(x, domain[0]), domain[1]);
            int k = 0;
            while (k < bounds.Length && x >= bounds[k])
                k++;
            double low = k == 0 ? domain[0] : bounds[k - 1];
            double high = k == bounds.Length ? domain[1] : bounds[k];
            double mapped = high == low ? encode[2 * k]
                : encode[2 * k] + (x - low) * (encode[2 * k + 1] - encode[2 * k]) / (high - low);
            return function.Functions[k].Evaluate(new double[] { mapped });
        }

        private double[] ClipToDomain(double[] args)
        {
            double[] domain = Domain;
            double[] clipped = new double[domain.Length / 2];
            for (int i = 0; i < clipped.Length; i++)
                clipped[i] = Math.Min(Math.Max(args[i], domain[2 * i]), domain[2 * i + 1]);
            return clipped;
        }

        private double[] GetNumbers(string key)
        {
            PDFArray array = rawFunction.Dictionary.GetValue(key, (PDFArray)null);
            return array != null ? array.ToArray() : null;
        }

        private void SetNumbers(string key, double[] value)
        {
            if (value != null)
                rawFunction.Dictionary.SetArray(key, new PDFArray(value));
            else
                rawFunction.Dictionary.Remove(key);
        }
    }

    /// <summary>
    /// The functions of a stitching function, kept in step with its /Functions array.
    /// </summary>
    public class PDFFunctionCollection : PDFCollection<PDFFunction, PDFArray>
    {
        internal PDFFunctionCollection(PDFArray rawFunctions)
            : base(rawFunctions)
        {
        }

        protected override void InsertItem(int index, PDFFunction item)
        {
            base.InsertItem(index, item);
            parent.Insert(index, item.RawFunction);
        }

        protected override void SetItem(int index, PDFFunction item)
        {
            base.SetItem(index, item);
            parent.RemoveAt(index);
            parent.Insert(index, item.RawFunction);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            parent.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            parent.Clear();
        }
    }
}
