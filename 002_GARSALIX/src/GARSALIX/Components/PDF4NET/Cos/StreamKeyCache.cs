using System.Collections;
using GARSALIX.Components.PDF4NET.Cos;

namespace GARSALIX.Components.PDF4NET.Cos
{
    /// <summary>
    /// Stores encoded keys
    /// Serves as cache for already decoded byte array that are used
    /// by stream to decode its content.
    /// </summary>
    internal class StreamKeyCache
    {
        /// <summary>
        /// Keys used by stream
        /// </summary>
        private Hashtable _keys;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StreamKeyCache()
        {
            // Keys are looked up by security handler name. An unknown name returns null from the
            // indexer rather than throwing.
            _keys = new Hashtable();
        }

        /// <summary>
        /// Keys used by stream, collection of byte[]
        /// </summary>
        public Hashtable Keys
        {
            get
            {
                return _keys;
            }
        }

        /// <summary>
        /// Returns key by name
        /// </summary>
        /// <param name="name">Name of the security handler</param>
        /// <returns>Decoded key</returns>
        public byte[] this[string name]
        {
            get
            {
                return (byte[])_keys[name];
            }
            set
            {
                _keys[name] = value;
            }
        }

    }
}
