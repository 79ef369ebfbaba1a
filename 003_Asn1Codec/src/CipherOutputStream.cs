/*
 * Base output stream that buffers written bytes through a writer chain and brackets them with
 * hooks. The first write, or a Close with no writes, calls WriteHeader, and Close calls
 * WriteFooter after the sink is finished. Output flows from WriteRange into Sink, which wraps
 * Chain, which wraps the supplied StreamAdapter. Subclasses override the two hooks and emit their
 * own fields through WriteValue, WriteFlag and WriteMarker.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;

    internal class CipherOutputStream : StreamAdapter
    {
        internal string Label;
        protected internal IStreamHolder Sink = null;
        protected internal IChannelReader Chain = null;
        protected internal bool HeaderWritten = false;
        /// <summary>
        /// Becomes true in Close; once it is true, WriteRange and Flush throw. Both constructors
        /// start it as false.
        /// </summary>
        internal bool IsOpen = true;

        /// <summary>
        /// Leaves Sink and Chain unset; of the members here, only SetLastBlock checks for a null
        /// Chain.
        /// </summary>
        public CipherOutputStream()
        {
            this.Chain = null;
            this.Sink = null;
            this.IsOpen = false;
        }

        public CipherOutputStream(StreamAdapter output)
        {
            this.Chain = new BufferedStreamWriter(output, null);
            this.Sink = new IStreamHolder(this.Chain);
            this.HeaderWritten = false;
            this.IsOpen = false;
        }

        internal void SetLastBlock(bool value)
        {
            if (this.Chain != null)
            {
                this.Chain.SetAutoFlush(value);
            }
        }

        internal void SetBlockSize(int size)
        {
            this.Sink.SetBlockSize(size);
        }

        protected internal virtual void WriteHeader()
        {
        }

        protected internal virtual void WriteFooter()
        {
        }

        public override void Write(int value)
        {
            // Only the low 8 bits of value are written.
            object single = new byte[] { 0 };
            (single as byte[])[0] = (byte) value;
            this.WriteRange(single as byte[], 0, 1);
        }

        public override void Write(byte[] data)
        {
            this.WriteRange(data, 0, data.Length);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            if (this.IsOpen)
            {
                throw new IOException("Output stream was already closed.");
            }
            if ((offset < 0) || ((offset + count) > data.Length))
            {
                throw new Exception("Array index out of bounds.");
            }
            // The header goes out lazily, right before the first data.
            if (!this.HeaderWritten)
            {
                this.WriteHeader();
                this.HeaderWritten = true;
            }
            this.Sink.Write(data, offset, count);
        }

        public override void Close()
        {
            if (!this.IsOpen)
            {
                if (!this.HeaderWritten)
                {
                    this.WriteHeader();
                }
                // Finishing Sink before WriteFooter places the footer after all buffered data.
                // Chain is finished and flushed last, so everything reaches the underlying output.
                // A second Close does nothing.
                this.Sink.Finish();
                this.WriteFooter();
                this.Chain.Finish();
                this.Chain.Flush();
                this.IsOpen = true;
            }
        }

        public override void Flush()
        {
            if (this.IsOpen)
            {
                throw new IOException("Output stream was already closed.");
            }
            this.Sink.Flush();
            this.Chain.Finish();
        }

        protected internal void WriteValue(int value)
        {
            this.Sink.WriteValue(value);
        }

        protected internal void WriteFlag(int value)
        {
            this.Sink.WriteFlag(value);
        }

        protected internal void WriteMarker(int value)
        {
            this.Sink.WriteMarker(value);
        }
    }
}
