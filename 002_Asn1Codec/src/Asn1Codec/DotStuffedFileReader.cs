/*
 * Reads a file opened read-only and doubles every '.' that begins a line, so a line starting with
 * "." comes out starting with "..". Bytes that do not fit into one request stay in the inherited
 * buffer, and atLineStart carries the line position from one call to the next.
 */
using System;

namespace Asn1Codec
{
    internal sealed class DotStuffedFileReader : StreamFile
    {
        private const byte Dot = 46;
        private const byte LineFeed = 10;

        private int bufferedCount;
        private bool atLineStart;

        internal DotStuffedFileReader(String k)
            : base(k, "r")
        {
            this.buffer = new byte[0];
            this.bufferOffset = 0;
            this.bufferedCount = 0;
            this.atLineStart = true;
        }

        public override int ReadInto(byte[] k, int n, int o)
        {
            byte[] p;
            int q, s, t;

            // The file is read only when the caller asks for more than is already buffered; the
            // leftover bytes move to the front of a new buffer of exactly o bytes, and the file
            // fills the rest.
            bool x = o <= this.bufferedCount;
            if (!x)
            {
                p = this.buffer;
                this.buffer = new byte[o];

                ArrayCopier2.CopyArray(p, this.bufferOffset, this.buffer, 0, this.bufferedCount);

                q = base.ReadInto(this.buffer, this.bufferedCount, o - this.bufferedCount);

                x = !(q == -1);
                if (!x)
                {
                    x = !(this.bufferedCount == 0);
                    if (!x)
                    {
                        // End of stream is reported only once no buffered bytes remain, so
                        // leftovers are always drained first.
                        return -1;
                    }
                }
                else
                {
                    this.bufferedCount = this.bufferedCount + q;
                }
                this.bufferOffset = 0;
            }
            s = 0;
            t = this.bufferOffset + this.bufferedCount;
            while (s < o && this.bufferOffset < t)
            {
                x = !(this.buffer[this.bufferOffset] == 46);
                if (!x)
                {
                    x = !this.atLineStart;
                    if (!x)
                    {
                        // The extra dot is written without advancing bufferOffset, so the next
                        // pass copies the original dot with atLineStart false and does not double
                        // it again; ".x" becomes "..x", and if the request fills right after the
                        // extra dot, the original one is emitted on the next call.
                        k[n + s++] = 46;
                        this.atLineStart = false;
                        continue;
                    }
                }
                this.atLineStart = this.buffer[this.bufferOffset] == 10;
                k[n + s++] = this.buffer[this.bufferOffset++];
            }
            // The bytes not consumed because k filled up stay counted for the next call.
            this.bufferedCount = t - this.bufferOffset;
            return s;
        }
    }
}
