/*
 * Applies the same line-start dot doubling as the file reader to bytes pulled from another
 * StreamAdapter. state holds the read offset in K, the buffered count in m and the at-line-start
 * flag in H, starting at 0, 0 and true. innerStream supplies the raw bytes and is closed by Close.
 */
namespace Asn1Codec
{
    internal sealed class DotStuffedStreamReader : StreamAdapter
    {
        private const byte Dot = 46;
        private const byte LineFeed = 10;

        private byte[] buffer;
        internal StreamAdapter innerStream;
        private JZ.DotState state;

        internal DotStuffedStreamReader(StreamAdapter n)
        {
            this.state = new JZ.DotState();
            this.buffer = new byte[0];
            int o = 0;
            state.K = o;
            int v = 0;
            state.m = v;
            bool z = true;
            state.H = z;
            this.innerStream = n;
        }

        public override int ReadByte()
        {
            byte[] n;
            n = new byte[1];
            int o;
            // A single-byte read gives -1 only when ReadBlock does; otherwise the byte is returned
            // as a value from 0 to 255.
            o = ((this.ReadBlock(n, 0, 1) == -1) ? -1 : (n[0] & 255));
            return o;
        }
        public override int ReadBlock(byte[] n, int o, int v)
        {
            byte[] z;
            int ac, ad, af;
            // The inner stream is read only when v exceeds m; the m leftover bytes starting at K
            // move to the front of a new v-byte buffer, and the inner stream fills the remainder.
            bool an = v <= this.state.m;
            if (!an)
            {
                z = this.buffer;
                this.buffer = new byte[v];
                ArrayCopier2.CopyArray(z, this.state.K, this.buffer, 0, this.state.m);
                ac = this.innerStream.ReadBlock(this.buffer, this.state.m, v - this.state.m);
                an = !(ac == -1);
                if (!an)
                {
                    an = !(this.state.m == 0);
                    if (!an)
                    {
                        // -1 is returned only when the inner stream has ended and nothing is
                        // buffered.
                        return -1;
                    }
                }
                else
                {
                    this.state.m = this.state.m + ac;
                }
                this.state.K = 0;
            }
            ad = 0;
            af = this.state.K + this.state.m;
            while (ad < v && this.state.K < af)
            {
                an = !(this.buffer[this.state.K] == 46);
                if (!an)
                {
                    an = !this.state.H;
                    if (!an)
                    {
                        // The dot is written without advancing K, so the next pass copies the
                        // original dot with H false; a leading "." thus becomes "..", and a dot
                        // split across two calls is still emitted exactly twice.
                        n[o + ad++] = 46;
                        this.state.H = false;
                        continue;
                    }
                }
                this.state.H = this.buffer[this.state.K] == 10;
                n[o + ad++] = this.buffer[this.state.K++];
            }
            // m keeps the count of unconsumed bytes, which are served first on the next call.
            this.state.m = af - this.state.K;
            return ad;
        }

        public override void Close()
        {
            this.innerStream.Close();
        }
    }
}
