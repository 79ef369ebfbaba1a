/*
 * Decompresses a BER-encoded compressed-data stream and hands the inflated bytes to an IDataSink.
 * Callers push raw input through Write, optionally base64-decoded first, and a BerParser consumes
 * it and calls OnContent back with content bytes. Those bytes are collected in a 64 KiB buffer and
 * inflated in batches. Finish must be called once the input ends: it inflates what is left, tells
 * the sink the output is final, and rejects input the parser has not fully read.
 */
using System;

namespace APIServer.Smime {
    internal sealed class CompressedDataReader : IContentHandler
    {
        private IDataSink sink;
        private BerParser parser;
        private Inflater inflater;
        private Base64Decoder base64Decoder;
        private bool entityOutput;

        private byte[] pending;
        private int bufferedCount;
        private byte[] buffer;

        internal CompressedDataReader (IDataSink sink, string headers, bool entityOutput)
        {
            pending = new byte[0];
            bufferedCount = 0;
            buffer = new byte[65536];
            inflater = new Inflater ();
            base64Decoder = null;
            this.sink = sink;
            this.entityOutput = entityOutput;
            parser = new BerParser (this);

            // The headers are lowercased, and base64 decoding is switched on only when both
            // "content-transfer-encoding" and "base64" appear somewhere in them, in any position.
            headers = headers.ToLower ();
            if (headers.IndexOf ("content-transfer-encoding") != -1 && headers.IndexOf ("base64") != -1)
                base64Decoder = new Base64Decoder ();
        }

        /// <summary>
        /// Bytes the parser left unconsumed on the last call stay in pending and are put in front
        /// of the new data, so a BER element split across two writes is parsed whole. The return
        /// value counts bytes consumed from that combined array, so it can include bytes from
        /// earlier writes.
        /// </summary>
        public int Write (byte[] data, int offset, int count)
        {
            try {
                if (base64Decoder != null) {
                    data = base64Decoder.Decode (data, offset, count);
                    offset = 0;
                    count = data.Length;
                }

                var combined = new byte[pending.Length + count];
                Array.Copy (pending, 0, combined, 0, pending.Length);
                Array.Copy (data, offset, combined, pending.Length, count);

                int consumed = parser.Parse (combined, 0);
                pending = new byte[combined.Length - consumed];
                Array.Copy (combined, consumed, pending, 0, combined.Length - consumed);

                return consumed;
            } catch (Exception ex) {
                var secureMessageException = ex as SecureMessageException;
                if (secureMessageException != null && secureMessageException.GetCode () == 447)
                    throw new CompressionException (ex, 447, "Missing data.");

                throw new CompressionException (ex, 501, "Decompression failed.");
            }
        }

        /// <summary>
        /// Content collects in buffer until adding count bytes would reach its 65536-byte length.
        /// At that point the buffered bytes and the new bytes are joined, inflated as non-final,
        /// and the buffer is emptied.
        /// </summary>
        public void OnContent (byte[] data, int offset, int count)
        {
            if (bufferedCount + count < buffer.Length) {
                Array.Copy (data, offset, buffer, bufferedCount, count);
                bufferedCount += count;
            } else {
                var combined = new byte[bufferedCount + count];
                Array.Copy (buffer, 0, combined, 0, bufferedCount);
                Array.Copy (data, offset, combined, bufferedCount, count);
                Inflate (combined, 0, combined.Length, false);
                bufferedCount = 0;
            }
        }

        private void Inflate (byte[] data, int offset, int count, bool final)
        {
            inflater.SetInput (data, offset, count);

            int read;
            var output = new byte[65536];

            // Output is drained in 64 KiB chunks until the inflater returns 0, and each chunk is
            // passed on with the same final flag.
            while ((read = inflater.Inflate (output, 0, output.Length)) > 0) {
                if (entityOutput)
                    sink.WriteEntity (output, 0, read, final);
                else
                    sink.WriteRaw (output, 0, read, final);
            }
        }

        /// <summary>
        /// If nothing is buffered, a zero-length final write still tells the sink that the output
        /// has ended.
        /// </summary>
        public void Finish ()
        {
            if (bufferedCount > 0)
                Inflate (buffer, 0, bufferedCount, true);
            else if (entityOutput)
                sink.WriteEntity (buffer, 0, 0, true);
            else
                sink.WriteRaw (buffer, 0, 0, true);

            // The inflater is closed only after the parser has reported a complete structure.
            if (!parser.IsComplete)
                throw new CompressionException (447, "No more data.");

            inflater.Close ();
        }
    }
}
