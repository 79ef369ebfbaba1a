/*
 * Decompresses data read from a wrapped stream. a() fills the byte buffer n from wrappedInput and
 * hands it to the decoder h, and cY pulls decoded bytes back out of h, refilling whenever h.D()
 * asks for more input. When a checksum object M exists, every decoded chunk is fed into it, and bF
 * compares its result with the expected value b before closing. S counts the bytes taken from the
 * wrapped stream, including those consumed by C, r and B, which read header and footer bytes
 * directly from wrappedInput.
 */
using System;

namespace kwo170n
{
    internal class FvC : StreamWrapperBase, FSS
    {
        protected internal bool T;
        protected internal FLk h;
        protected internal byte[] n;
        protected internal int E;
        protected internal long S;

        protected internal Rjp M;
        internal int b;
        protected internal bool q;
        protected internal StreamWrapperBase wrappedInput;
        internal bool jla;
        internal string F;

        public void P(bool value)
        {
            q = value;
        }
        /// <summary>
        /// Uses a new FLk decoder and a 4096-byte input buffer, with no checksum.
        /// </summary>
        public FvC(StreamWrapperBase input)
        {
            this.S = 0;
            this.M = null;
            this.b = 0;
            this.u = new byte[1];
            q = false;
            x = false;
            base.b = false;
            wrappedInput = input;
            h = new FLk();
            this.E = 0;
            n = new byte[4096];
            this.T = false;
        }

        public FvC(StreamWrapperBase input, FLk decoder, int bufferSize)
        {
            this.S = 0;
            this.M = null;
            this.b = 0;
            this.u = new byte[1];
            q = false;
            x = false;
            base.b = false;
            wrappedInput = input;
            h = decoder;
            this.E = 0;
            n = new byte[bufferSize];
            b = 0;
            this.T = false;
        }

        /// <summary>
        /// The checksum object is created only when checkCrc is set; b then holds the expected
        /// value, and bF skips the comparison when that value is zero.
        /// </summary>
        public FvC(StreamWrapperBase input, FLk decoder, int bufferSize, int expectedCrc, bool checkCrc)
        {
            this.S = 0;
            this.M = null;
            this.b = 0;
            this.u = new byte[1];
            q = false;
            x = false;
            base.b = false;
            wrappedInput = input;
            h = decoder;
            this.E = 0;
            n = new byte[bufferSize];
            if (checkCrc)
            {
                this.M = new RjT();
                b = expectedCrc;
            }
            this.T = false;
        }

        /// <summary>
        /// Returns 1 while h.f() is false and 0 once it is true; the value is a flag, not a count
        /// of bytes.
        /// </summary>
        public override int bh()
        {
            // decompressed data is immediately available in managed buffer,
            // no further buffering required
            int available;
            if (this.T)
            {
                throw new System.IO.IOException("Input stream was already closed.");
            }
            if (h.f())
            {
                available = 0;
            }
            else {
                available = 1;
            }
            return available;
        }

        public override void bF()
        {
            if (this.T)
            {
                return;
            }
            // The expected value is widened as unsigned before comparing, so an expected int of -1
            // matches a computed 4294967295.
            if (b != 0 && (System.Object)this.M != null)
            {
                if ((long) (uint) b != this.M.Mo())
                {
                    throw new CodedException(127, "The CRC checksum is incorrect.");
                }
            }
            if (h.f())
            {
                zt();
            }
            // The wrapped stream is closed only when P(true) was called beforehand.
            if (q)
            {
                wrappedInput.bF();
            }
            this.T = true;
        }

        public void y(bool value)
        {
            base.b = true;
        }

        /// <summary>
        /// A negative count from wrappedInput is passed to the decoder as h.zp(); any other count
        /// hands those bytes to h.S. When base.b is set, a count of zero or less returns 0 before
        /// the decoder is told anything.
        /// </summary>
        protected internal int a()
        {
            this.E = wrappedInput.cY(n, 0, n.Length);
            S += this.E;
            if (base.b && this.E <= 0)
            {
                return 0;
            }
            if (this.E < 0)
            {
                h.zp();
            }
            else if (this.E > - 1)
            {
                h.S(n, 0, this.E);
            }
            return this.E;
        }

        public override int bM()
        {
            int read = cY(this.u, 0, 1);
            if (read > 0)
            {
                return (u[0] & 255);
            }
            return - 1;
        }

        /// <summary>
        /// Loops until the decoder yields bytes, reports h.f(), or asks for input, in which case
        /// a() refills it and the loop tries again. Returns -1 at the end of decoded data, and 0
        /// when a refill brought nothing and x was set through J.
        /// </summary>
        public override int cY(byte[] buffer, int offset, int count)
        {
            if (this.T)
            {
                throw new System.IO.IOException("Input stream was already closed.");
            }
            if (offset < 0 || offset + count > buffer.Length)
            {
                throw new System.Exception("Array index out of bounds.");
            }
            while (true)
            {
                int read = h.D(buffer, offset, count);
                // Output handed to the caller passes through the checksum here, so bF can check
                // the total once all of it has been read.
                if ((System.Object)this.M != null)
                {
                    this.M.cG(buffer, offset, read);
                }
                if (read > 0)
                {
                    return read;
                }
                if (h.f())
                {
                    return - 1;
                }
                if (h.D())
                {
                    int filled;
                    try
                    {
                        filled = this.a();
                        if (filled == 0 && x)
                        {
                            return 0;
                        }
                    }
                    catch (CodedException error)
                    {
                        if (read > 0)
                        {
                            return read;
                        }
                        else
                        {
                            throw error;
                        }
                    }
                }
                else
                {
                    // Reached when the decoder neither produced output, finished, nor asked for
                    // input.
                    throw new CodedException(199, "Internal error.");
                }
            }
        }

        /// <summary>
        /// Reads into a scratch buffer in chunks of at most 1000 bytes and returns the number
        /// actually read: skipping 2500 reads 1000, 1000 and 500 and returns 2500, while a stream
        /// ending after 1200 bytes returns 1200.
        /// </summary>
        public override long jI(long count)
        {
            byte[] buffer = new byte[1000];
            int read = 0;
            long requested = count;
            while ((read = cY(buffer, 0, (int)(count > 1000?1000:count))) > 0)
            {
                count -= (long) read;
                if (count == 0)
                {
                    return requested;
                }
            }
            return requested - count;
        }

        public long zI()
        {
            long total = S;
            return total;
        }

        public void J(bool value)
        {
            x = value;
        }

        /// <summary>
        /// Reads four bytes straight from wrappedInput, bypassing the decoder, and throws if the
        /// stream ends early.
        /// </summary>
        protected internal int C()
        {
            object bytes = new byte[4];
            int index = 0;
            while (index < 4)
            {
                int value = wrappedInput.bM();
                S++;
                if (value == - 1)
                {
                    throw new System.IO.IOException("Could not read from underlying input stream.");
                }
                (bytes as byte[])[index] = (byte) value;
                index++;
            }
            int result = K((byte[]) bytes, 0, 4);
            return result;
        }

        /// <summary>
        /// Builds a little-endian value by walking from the last byte back to the first: bytes 01
        /// 02 03 04 give 0x04, 0x0403, 0x040302 and finally 0x04030201.
        /// </summary>
        protected internal int K(byte[] buffer, int offset, int length)
        {
            int value = 0;
            int index = length - 1;
            while (index >= 0)
            {
                value = (value << 8) + (buffer[offset + index] & 255);
                index--;
            }
            int result = value;
            return result;
        }

        /// <summary>
        /// Called from bF only when the decoder has finished; subclasses may override it to act at
        /// that point.
        /// </summary>
        protected internal virtual void zt()
        {
        }

        /// <summary>
        /// Consumes one byte from wrappedInput without keeping it; end of stream is reported as an
        /// invalid header.
        /// </summary>
        protected internal void r()
        {
            if (wrappedInput.bM() == - 1)
            {
                throw new CodedException(102, "The header is invalid.");
            }
            S++;
        }

        /// <summary>
        /// Returns exactly length bytes: first whatever h.H(length) gives, then the rest read one
        /// by one from wrappedInput. h.H must not return more than length bytes, since all of them
        /// are copied into result.
        /// </summary>
        protected internal byte[] B(int length)
        {
            byte[] result = new byte[length];
            object buffered = h.H(length);
            RMO.y((byte[]) buffered, 0, result, 0, ((byte[]) buffered).Length);
            if (((byte[]) buffered).Length < length)
            {
                try
                {
                    int index = (buffered as byte[]).Length;
                    while (index < length)
                    {
                        int value = wrappedInput.bM();
                        S++;
                        if (value == - 1)
                        {
                            throw new CodedException(127, "The footer is truncated or absent.");
                        }
                        result[index] = (byte) value;
                        index++;
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new CodedException(127, "The footer is truncated or absent.");
                }
            }
            return result;
        }

        internal sealed class alk
		{
            internal IClientConnectionEvents i;

            internal alk()
            {
            }
		}
	}
}
