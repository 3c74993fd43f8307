using System;
using System.Collections.Generic;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Compares dictionary keys (names stored as bytes) by content.
    /// </summary>
    internal class DictionaryKeyComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] x, byte[] y)
        {
            return PDFUtilities.ArraysEqual(x, y);
        }

        public int GetHashCode(byte[] key)
        {
            int hash = 17;
            foreach (byte b in key)
                hash = hash * 31 + b;
            return hash;
        }
    }

    /// <summary>
    /// Thrown when a Cos object is given a value it cannot hold.
    /// </summary>
    public class InvalidPDFValueException : ArgumentException
    {
        public InvalidPDFValueException(string message)
            : base(message)
        {
        }
    }
}
