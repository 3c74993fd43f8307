using System;
using System.IO;
using System.IO.Compression;

namespace GARSALIX.Components.PDF4NET.Filters
{
    /// <summary>
    /// zlib (RFC 1950) compressing stream for /FlateDecode: a two-byte header, the deflate data
    /// from System.IO.Compression and the Adler-32 checksum of the input. Finish
    /// finishes the data; the underlying stream stays open.
    /// </summary>
    internal class ZlibOutputStream : Stream
    {
        private Stream output;
        private DeflateStream deflate;
        private uint adlerA = 1;
        private uint adlerB = 0;
        private bool finished;

        internal ZlibOutputStream(Stream output, DeflaterSettings deflater)
        {
            this.output = output;
            // CMF 0x78: deflate with a 32K window; FLG chosen so that CMF*256+FLG is a multiple of 31.
            output.WriteByte(0x78);
            output.WriteByte(deflater.HeaderFlags);
            this.deflate = new DeflateStream(output, deflater.Level, true);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                adlerA = (adlerA + buffer[i]) % 65521;
                adlerB = (adlerB + adlerA) % 65521;
            }
            deflate.Write(buffer, offset, count);
        }

        /// <summary>
        /// Ends the deflate data and writes the checksum.
        /// </summary>
        internal void Finish()
        {
            if (finished)
                return;
            finished = true;
            deflate.Close();
            uint adler = (adlerB << 16) | adlerA;
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
        }

        public override void Flush()
        {
            deflate.Flush();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
