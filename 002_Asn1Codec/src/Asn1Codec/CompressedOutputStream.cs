/*
 * Compresses written bytes through a DeflateWriter that writes into a BufferedOutput around the
 * target stream, with WriteHeader and WriteTrailer as empty hooks for subclasses to frame the
 * data. The header hook runs lazily on the first Write or at Close, and Close runs flush, trailer
 * and completion in a fixed order. IsOpen starts false and becomes true only in Close; while it is
 * true, Write and Flush throw and Close does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal partial class CompressedOutputStream : OutputStream
    {
        protected internal DeflateWriter Filter = null;
        
        protected internal BufferedOutput Writer = null;

        protected internal bool HeaderWritten = false;

        internal bool IsOpen = true;

        public CompressedOutputStream()
        {
            Writer = null;
            Filter = null;
            IsOpen = false;
        }

        public CompressedOutputStream(OutputStream d)
        {
            Writer = new BufferedOutput(d, null);
            Filter = new DeflateWriter(Writer);
            HeaderWritten = false;
            IsOpen = false;
        }

        internal void SetFinal(bool d)
        {
            if (Writer != null)
            {
                Writer.SetFlag(d);
            }
        }

        internal void SetParameter(int d)
        {
            Filter.SetLevel(d);
        }

        protected internal virtual void WriteHeader()
        {
        }
        protected internal virtual void WriteTrailer()
        {
        }

        public override void WriteByte(int d)
        {
            byte[] p = new byte[1];
            p[0] = (byte)d;
            Write(p, 0, 1);
        }

        public override void WriteBytes(byte[] d)
        {
            Write(d, 0, d.Length);
        }

        public override void Write(byte[] d, int p, int t)
        {
            if (IsOpen)
            {
                throw new System.IO.IOException("Output stream was already closed.");
            }
            // Only a negative start or an end past the array is rejected here.
            if (p < 0 || (p + t) > d.Length)
            {
                throw new Exception("Array index out of bounds.");
            }
            if (!HeaderWritten)
            {
                WriteHeader();
                HeaderWritten = true;
            }
            Filter.DeflateBlock(d, p, t);
        }

        public override void Close()
        {
            if (IsOpen)
            {
                return;
            }
            if (!HeaderWritten)
            {
                WriteHeader();
            }
            // The filter is flushed before the trailer so the trailer follows all compressed data,
            // and the BufferedOutput is completed and flushed last.
            Filter.Flush();
            this.WriteTrailer();
            Writer.CompleteStream();
            Writer.FlushTarget();
            IsOpen = true;
        }

        public override void Flush()
        {
            if (IsOpen)
            {
                throw new System.IO.IOException("Output stream was already closed.");
            }
            // Unlike Close, this writes no trailer and leaves the stream usable for more writes.
            Filter.Finish();
            Writer.CompleteStream();
        }

        protected internal void SetDictionary(int d)
        {
            // These three write d through the filter directly, skipping the closed and header
            // checks in Write.
            Filter.WriteInt16(d);
        }
        protected internal void SetStrategy(int d)
        {
            Filter.WriteInt32(d);
        }
        protected internal void SetBlockSize(int d)
        {
            Filter.WriteInt64(d);
        }

    }
}
