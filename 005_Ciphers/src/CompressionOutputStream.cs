/*
 * Compresses the bytes written to it through a Model that feeds rangeEncoder, a BufferedZipSink
 * over the output stream. The first write calls the WriteHeader hook exactly once. Flush acts as
 * close: it completes the model, calls WriteFooter and closes the encoder, after which writes
 * throw. Finish flushes the model and closes the encoder without marking the stream closed.
 */
using System;
using System.IO;

namespace Ciphers
{
    internal class CompressionOutputStream : StreamWrapper
    {
        internal string Label2;
        protected internal Model model = null;
        protected internal IChannelReader rangeEncoder = null;
        protected internal bool headerWritten = false;
        internal bool isClosed;

        /// <summary>
        /// Leaves model and rangeEncoder null, so both must be assigned before any write, Flush or
        /// Finish.
        /// </summary>
        public CompressionOutputStream()
        {
            rangeEncoder = null;
            model = null;
            isClosed = false;
        }

        public CompressionOutputStream(StreamWrapper output)
        {
            rangeEncoder = new BufferedZipSink(output, null);
            model = new Model(rangeEncoder);
            headerWritten = false;
            isClosed = false;
        }

        /// <summary>
        /// Does nothing when no encoder exists.
        /// </summary>
        internal void SetFinalFlag(bool value)
        {
            if (rangeEncoder != null)
            {
                rangeEncoder.SetVerbose(value);
            }
        }

        internal void ProcessSymbol(int symbol)
        {
            model.ProcessSymbol(symbol);
        }

        protected internal virtual void WriteHeader()
        {
        }

        protected internal virtual void WriteFooter()
        {
        }

        /// <summary>
        /// Only the low 8 bits of value are written.
        /// </summary>
        public override void Write(int value)
        {
            byte[] single = new byte[1];
            single[0] = (byte)value;
            WriteRange(single, 0, 1);
        }

        public override void Write(byte[] data)
        {
            WriteRange(data, 0, data.Length);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            if (isClosed)
            {
                throw new IOException("Output stream was already closed.");
            }
            if (offset < 0 || offset + count > data.Length)
            {
                throw new Exception("Array index out of bounds.");
            }
            if (!headerWritten)
            {
                WriteHeader();
                headerWritten = true;
            }
            model.Write(data, offset, count);
        }

        /// <summary>
        /// Order matters. The header is written first if nothing has been written yet.
        /// model.Complete runs before WriteFooter so the footer follows all encoded data, and
        /// isClosed is set last.
        /// </summary>
        public override void Flush()
        {
            if (isClosed)
            {
                return;
            }
            if (!headerWritten)
            {
                WriteHeader();
            }
            model.Complete();
            WriteFooter();
            rangeEncoder.Close();
            rangeEncoder.Open();
            isClosed = true;
        }

        public override void Finish()
        {
            if (isClosed)
            {
                throw new IOException("Output stream was already closed.");
            }
            // Unlike Flush, this leaves isClosed false and writes no footer.
            model.Flush();
            rangeEncoder.Close();
        }

        protected internal void EncodeByte(int value)
        {
            model.EncodeByte(value);
        }

        protected internal void EncodeRun(int value)
        {
            model.EncodeRun(value);
        }

        protected internal void EncodeFlag(int value)
        {
            model.EncodeFlag(value);
        }
    }
}
