/*
 * Base for write streams that push bytes through a Pipeline into a Sink wrapping the output
 * stream. A subclass can override OnBeforeFirstWrite, which runs once before the first write (or
 * at Close if nothing was written), and OnFinish, which runs at Close after the pipeline is
 * drained and before the sink is finished and flushed. IsOpen is false while writing is allowed;
 * Close sets it to true, after which writes and Flush throw. HeaderedOutputStream builds its
 * pipeline with a BlockEncoder2 and skips the first-write hook and the write checks.
 */
namespace Asn1Codec
{
    internal class EncryptionStreamBase : StreamAdapter
    {
        internal string Name2;
        internal string Password;
        internal Crc32Algorithm Options;
        protected internal Pipeline Pipeline = null;
        protected internal Sink Sink = null;
        protected internal bool HeaderWritten = false;
        /// <summary>
        /// Both constructors reset this to false. A true value means the stream has been closed.
        /// </summary>
        internal bool IsOpen = true;

        public EncryptionStreamBase()
        {
            this.Sink = null;
            Pipeline = null;
            IsOpen = false;
        }

        public EncryptionStreamBase(StreamAdapter output)
        {
            this.Sink = new SinkAdapter(output, null);
            Pipeline = new Pipeline(this.Sink);
            this.HeaderWritten = false;
            IsOpen = false;
        }

        /// <summary>
        /// This does nothing when no sink was created.
        /// </summary>
        internal void SetFlushing(bool value)
        {
            if (this.Sink != null)
            {
                this.Sink.SetLeaveOpen(value);
            }
        }

        internal void SetCompressionLevel(int level)
        {
            Pipeline.P(level);
        }

        protected internal virtual void OnBeforeFirstWrite()
        {
        }

        protected internal virtual void OnFinish()
        {
        }

        public override void WriteByte(int value)
        {
            byte[] data = new byte[1];
            data[0] = (byte)value;
            WriteRange(data, 0, 1);
        }

        public override void WriteBytes(byte[] data)
        {
            WriteRange(data, 0, data.Length);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            if (IsOpen)
            {
                throw new System.IO.IOException("Output stream was already closed.");
            }
            // Rejects an offset that is negative or a range that runs past the array.
            if (!(offset >= 0 && offset + count <= data.Length))
            {
                throw new System.Exception("Array index out of bounds.");
            }
            // The hook runs once, before any data reaches the pipeline.
            if (!this.HeaderWritten)
            {
                OnBeforeFirstWrite();
                this.HeaderWritten = true;
            }
            Pipeline.XR(data, offset, count);
        }

        public override void Close()
        {
            // A second Close does nothing.
            if (!IsOpen)
            {
                if (!this.HeaderWritten)
                {
                    // The hook runs here so it still happens for a stream that never received a
                    // write.
                    OnBeforeFirstWrite();
                }
                // The order is: drain the pipeline, run OnFinish, then finish and flush the sink.
                Pipeline.sq();
                OnFinish();
                this.Sink.Finish();
                this.Sink.Flush();
                IsOpen = true;
            }
        }

        public override void Flush()
        {
            if (IsOpen)
            {
                throw new System.IO.IOException("Output stream was already closed.");
            }
            Pipeline.B();
            this.Sink.Finish();
        }

        /// <summary>
        /// These helpers let subclasses write values through the same pipeline as the data, so the
        /// values stay in order with it.
        /// </summary>
        protected internal void PutShort(int value)
        {
            Pipeline.Q(value);
        }

        protected internal void PutInt(int value)
        {
            Pipeline.h(value);
        }

        protected internal void PutByte(int value)
        {
            Pipeline.v(value);
        }
    }

    internal sealed class HeaderedOutputStream : EncryptionStreamBase, IArchive
    {
        /// <summary>
        /// Title and description are not stored; both getters return an empty string.
        /// </summary>
        public void SetTitle(string title)
        {
        }

        public string GetTitle()
        {
            return "";
        }

        public void SetDescription(string description)
        {
        }

        public string GetDescription()
        {
            return "";
        }

        /// <summary>
        /// The base default constructor runs first and leaves Sink and Pipeline null; they are
        /// replaced here. HeaderWritten is set to true, so the base never calls OnBeforeFirstWrite
        /// for this stream.
        /// </summary>
        public HeaderedOutputStream(StreamAdapter output, int level, IArchive archive)
        {
            this.Sink = new SinkAdapter(output, archive);
            BlockEncoder2 encoder = new BlockEncoder2(level);
            encoder.SetSink(this);
            Pipeline = new Pipeline(this.Sink, encoder);
            this.HeaderWritten = true;
        }

        protected internal override void OnBeforeFirstWrite()
        {
        }

        /// <summary>
        /// Skips the closed-stream and bounds checks of the base WriteRange.
        /// </summary>
        public override void WriteRange(byte[] data, int offset, int count)
        {
            Pipeline.XR(data, offset, count);
        }

        protected internal override void OnFinish()
        {
        }

        /// <summary>
        /// IOExceptions from the pipeline are passed on to the caller.
        /// </summary>
        public void WriteSafely(byte[] data, int offset, int count)
        {
            try
            {
                // The range is copied into a new zero-based array because Pipeline.K takes only an
                // array and a count.
                byte[] range = new byte[count];
                System.Array.Copy(data, offset, range, 0, count);
                Pipeline.K(range, count);
            }
            catch (System.IO.IOException)
            {
                throw;
            }
        }
    }
}
