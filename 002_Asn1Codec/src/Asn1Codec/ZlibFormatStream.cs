/*
 * Wraps the output of CompressedOutputStream with a header and a trailer. WriteHeader emits a
 * fixed two-byte header. Each Write passes data to the base class, then feeds the same bytes to an
 * Adler32Checksum2, and WriteTrailer emits that checksum's bytes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using execmodel;

using EvdeFen.Functions;

namespace Asn1Codec
{
    internal sealed class ZlibFormatStream : CompressedOutputStream
    {
        private static byte[] Header;
        /// <summary>
        /// Each instance creates its own checksum in both constructors, so the trailer covers only
        /// the data written through this instance's Write.
        /// </summary>
        private DATETIME2FROMPARTS.ValueBox checksum;

        public ZlibFormatStream(OutputStream output) : base(output)
        {
            Checksum adler = new Adler32Checksum2();
            checksum.Value = adler as Adler32Checksum2;
        }

        public ZlibFormatStream(OutputStream output, bool final) : base(output)
        {
            Checksum adler = new Adler32Checksum2();
            checksum.Value = adler as Adler32Checksum2;
            SetFinal(final);
        }

        public override void Write(byte[] data, int offset, int count)
        {
            base.Write(data, offset, count);
            checksum.Value.Update(data, offset, count);
        }

        protected internal override void WriteHeader()
        {
            Writer.WriteThrough(Header, 0, 2);
        }

        protected internal override void WriteTrailer()
        {
            Array bytes = checksum.Value.GetBytes();
            Writer.WriteThrough(bytes as byte[], 0, (bytes as byte[]).Length);
        }

        /// <summary>
        /// Builds the two-byte Header once, shared by all instances, before the class is first
        /// used.
        /// </summary>
        static ZlibFormatStream()
        {
            Array bytes = new byte[2];
            ((byte[])bytes)[0] = (byte)120;
            ((byte[])bytes)[1] = (byte)156;
            Header = bytes as byte[];
        }
    }
}
