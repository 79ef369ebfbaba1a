/*
 * Decodes a zlib-wrapped deflate stream. Unless the header is marked as already consumed, the
 * first Read checks the header before inflating. Each block of inflated bytes updates a running
 * Adler-32, and VerifyTrailer compares the footer with it. The constructor, ReadZlibHeader and
 * SetHeaderRead share the header flag.
 */
namespace Asn1Codec {
    internal sealed partial class ZlibInputStream : InflaterStream {
        private Adler32Checksum2 checksum;
        /// <summary>
        /// Header-consumed flag: while false, the next Read parses the header first.
        /// </summary>
        private execmodel.Debug.AssertState headerState;

        public ZlibInputStream(OutputStream d) : this(d, true) { }

        /// <summary>
        /// With expectHeader false the two zlib header bytes are taken as already read. The
        /// Adler-32 of the inflated bytes is checked against the trailer.
        /// </summary>
        public ZlibInputStream(OutputStream d, bool expectHeader) : base(d) {
            checksum = new Adler32Checksum2();
            headerState = new execmodel.Debug.AssertState();
            headerState.IsEnabled = !expectHeader;
        }

        public void ReadZlibHeader() {
            int d = InputStream.ReadByte();
            int p;
            bool t = !(d == -1);
            if (!t) {
                throw new System.IO.IOException("The ZLIB header is invalid.");
            }

            p = InputStream.ReadByte();
            t = !(p == -1);
            if (!t) {
                throw new System.IO.IOException("The ZLIB header is invalid.");
            }

            // The low nibble of the first byte is the method, and 8 is deflate, so 0x78 passes.
            t = (d & 15) == 8;
            if (!t) {
                throw new System.IO.IOException(
                    "Unsupported compression algorithm, or stream is not in zlib format.");
            }

            // Capping at 127 keeps the high nibble at 7 or below, which is a window of at most 32
            // KB.
            t = d <= 127;
            if (!t) {
                throw new System.IO.IOException("Unsupported LZ77 window size.");
            }

            t = !((p & 32) == 32);
            if (!t) {
                throw new System.IO.IOException("Dictionaries are not supported.");
            }

            // Read as a big-endian number, both bytes must be a multiple of 31; 0x789C is 30876,
            // which is 31 × 996.
            t = ((d << 8) + p) % 31 == 0;
            if (!t) {
                throw new System.IO.IOException("FCHECK value is incorrect.");
            }

            InputPosition += 2L;
            ZlibInputStream x = this;
            bool w = true;
            x.headerState.IsEnabled = w;
        }

        public void SetHeaderRead(bool d) {
            ZlibInputStream t = this;
            bool p = d;
            t.headerState.IsEnabled = p;
        }

        public override int Read(byte[] d, int p, int t) {
            int w, x;
            bool z = headerState.IsEnabled;
            if (!z) {
                this.ReadZlibHeader();
            }

            w = base.Read(d, p, t);
            z = w <= 0;
            if (!z) {
                // Only positive counts are checksummed, so end-of-stream reads leave the Adler-32
                // unchanged.
                this.checksum.Update(d, p, w);
            }
            x = w;
            return x;
        }

        protected internal override void VerifyTrailer() {
            object d = base.ReadFooter(trailerLength);
            object p = (byte[]) d;
            object t = this.checksum.GetBytes();
            // Each footer byte must equal the checksum byte at the same index.
            for (int w = 0; w < (p as byte[]).Length; w++) {
                bool x = (p as byte[])[w] == ((byte[]) t)[w];
                if (!x) {
                    throw new MimeCodecException(127, "The Adler-32 checksum is incorrect.");
                }
            }
        }

        private static int trailerLength = 4;
    }
}
