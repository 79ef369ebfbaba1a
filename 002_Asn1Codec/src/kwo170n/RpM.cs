/*
 * Wraps another stream so that reads return at most a given number of bytes, optionally after
 * skipping a prefix, and closing can leave the inner stream open. A length of -1 means no limit. A
 * failed skip is stored and thrown by the first read rather than by the constructor.
 */
using System.IO;

namespace kwo170n
{
    internal sealed class RpM : StreamWrapperBase
    {
        internal RpM(StreamWrapperBase inner, long skip, long length)
            : this(inner, skip, length, true)
        {
        }

        /// <summary>
        /// If jI reports fewer skipped bytes than asked, or throws, the IOException is kept in
        /// state.v for bM to rethrow.
        /// </summary>
        internal RpM(StreamWrapperBase inner, long skip, long length, bool closeInnerStream)
        {
            state = new Enw.b();
            state.v = (IOException)null;
            closeInner = true;
            state.R = (StreamWrapperBase)inner;
            try
            {
                if (inner.jI(skip) != skip)
                {
                    state.v = new IOException();
                }
            }
            catch (IOException e)
            {
                state.v = e;
            }
            remaining = length;
            closeInner = closeInnerStream;
        }

        internal RpM(StreamWrapperBase inner, long length)
        {
            state = new Enw.b();
            state.v = (IOException)null;
            closeInner = true;
            state.R = (StreamWrapperBase)inner;
            remaining = length;
        }

        /// <summary>
        /// Clamps count to the room left in data after offset and fills it one byte at a time
        /// through bM. It returns the number read, which is 0 rather than -1 once the limit or the
        /// inner end is reached.
        /// </summary>
        public override int cY(byte[] data, int offset, int count)
        {
            int read;
            int value;
            int result;

            if (offset + count > data.Length)
                count = data.Length - offset;
            read = 0;
            while (read < count)
            {
                value = bM();
                if (value == -1)
                    break;
                data[offset++] = (byte)value;
                read++;
            }
            result = read;
            return result;
        }

        public override int bM()
        {
            int value;

            if (state.v != null)
                throw state.v;
            // -1 passes reads straight through; a positive count drops by one per read, and 0
            // reports the end without touching the inner stream.
            if (remaining == -1L)
                value = state.R.bM();
            else if (remaining > 0L)
            {
                remaining--;
                value = state.R.bM();
            }
            else
                value = -1;
            return value;
        }

        public override void bF()
        {
            if (closeInner)
                state.R.bF();
        }

        private Enw.b state;

        private long remaining;

        private bool closeInner;
    }
}
