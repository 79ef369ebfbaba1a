/*
 * Pairs an output side and an input side that each turn byte arrays into byte arrays. g() writes
 * data through an FpR over a MemoryStream, calls bV on it and returns the stream's current bytes,
 * and P() closes the writer and returns what is left. T() queues input in an FST buffer read by an
 * Fpn, and H() pulls output from that Fpn; m() combines the two. IOExceptions from the underlying
 * streams surface as CodedException.
 */
using kwo170n;
namespace WelviVel
{
    using System;
    using System.IO;

    internal sealed class FSp
    {
        // Instance fields
        private FST inputBuffer;
        private int level;
        private RHu.O streams;

        public FSp()
        {
            this.streams = new RHu.O();
            this.streams.S = null;
            this.inputBuffer = null;
            this.streams.B = null;
            this.streams.l = null;
            this.level = 4;
        }

        public byte[] O(byte[] data)
        {
            return this.g(data, 0, data.Length);
        }

        public byte[] g(byte[] data, int offset, int count)
        {
            try
            {
                if (this.streams.S == null)
                {
                    this.streams.S = new MemoryStream();
                    // The writer is created only on the first call, so a level set through i()
                    // after that does not reach it.
                    this.streams.B = new FpR((StreamWrapperBase) this.streams.S);
                    this.streams.B.w(true);
                    this.streams.B.Q(this.level);
                }
                this.streams.B.ck(data, offset, count);
                this.streams.B.bV();
                byte[] result = (byte[]) nap.A<MemoryStream>(this.streams.S, 324, '\u0123');
                SY.k<Stream>(this.streams.S, 0L, 372, 315);
                return result;
            }
            catch (IOException ex)
            {
                throw new CodedException(ex);
            }
        }

        /// <summary>
        /// Needs an earlier g() call, since streams.B and streams.S are created there.
        /// </summary>
        public byte[] P()
        {
            try
            {
                this.streams.B.bF();
            }
            catch (IOException ex)
            {
                throw new CodedException(ex);
            }
            return (byte[]) nap.A<MemoryStream>(this.streams.S, 304, '\u0157');
        }

        public byte[] m(byte[] data, int offset, int count)
        {
            this.T(data, offset, count);
            byte[] buffer = new byte[2000];
            ByteArrayBuilder collected = new ByteArrayBuilder();
            int read;
            // Pulls output in 2000-byte chunks until H returns 0 or less; with 4500 bytes
            // available that is reads of 2000, 2000 and 500, then a read that ends the loop.
            while ((read = this.H(buffer, 0, buffer.Length)) > 0)
            {
                collected.B(buffer, 0, read);
            }
            Array array1 = collected.D();
            return (byte[]) array1;
        }

        public void T(byte[] data, int offset, int count)
        {
            try
            {
                if (this.inputBuffer == null)
                {
                    // The first call copies the data into a new FST and builds the Fpn reader on
                    // it; later calls append to the same FST, so T must run before H.
                    this.inputBuffer = new FST(TextByteUtil.S(data, offset, count));
                    this.streams.l = new Fpn(this.inputBuffer);
                    this.streams.l.J(true);
                    this.streams.l.P(true);
                }
                else
                {
                    this.inputBuffer.ck(data, offset, count);
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(ex);
            }
        }

        public int H(byte[] buffer, int offset, int count)
        {
            try
            {
                return this.streams.l.cY(buffer, offset, count);
            }
            catch (IOException ex)
            {
                throw new CodedException(ex);
            }
        }

        public void y()
        {
            try
            {
                // Either side may never have been created, so each is closed only when present.
                if (this.streams.B != null)
                {
                    this.streams.B.bF();
                }
                if (this.streams.l != null)
                {
                    this.streams.l.bF();
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(ex);
            }
        }

        public void i(int value)
        {
            this.level = value;
        }
    }
}
