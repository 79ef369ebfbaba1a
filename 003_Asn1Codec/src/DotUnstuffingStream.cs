/*
 * Reads a file and returns each '.' that starts a line twice. Output can outgrow input, so bytes
 * that were read but not yet returned wait in pending. The inherited Offset and AtLineStart carry
 * the position in pending and the line-start state from one call to the next.
 */
namespace Asn1Codec
{
    using System.IO;

    internal sealed class DotUnstuffingStream : RandomAccessStream
    {
        private const byte Dot = 46;
        private const byte LineFeed = 10;
        private byte[] pending;
        private int pendingCount;

        internal DotUnstuffingStream(string path) : base(path, "r")
        {
            pending = new byte[0];
            base.Offset = 0;
            pendingCount = 0;
            AtLineStart = true;
        }

        /// <summary>
        /// Refills only when fewer than count bytes are pending, and moves the leftover bytes to
        /// the front of the new buffer. Example: '.a\n' with count 3 gives '..a' and leaves the
        /// '\n' pending for the next call. Returns -1 only once both the file and pending are
        /// exhausted.
        /// </summary>
        public override int ReadBlock(byte[] buffer, int offset, int count)
        {
            if (count > pendingCount)
            {
                byte[] previous = pending;
                pending = new byte[count];
                ArrayCopier.F(previous, base.Offset, pending, 0, pendingCount);
                int read = base.ReadBlock(pending, pendingCount, count - pendingCount);
                if (read == -1)
                {
                    if (pendingCount == 0)
                    {
                        return -1;
                    }
                }
                else
                {
                    pendingCount += read;
                }
                base.Offset = 0;
            }
            int written = 0;
            int end = base.Offset + pendingCount;
            while (written < count && base.Offset < end)
            {
                // Offset is not advanced here, so the next pass copies this same dot again as an
                // ordinary byte.
                if (pending[base.Offset] == 46 && AtLineStart)
                {
                    buffer[offset + written++] = 46;
                    AtLineStart = false;
                }
                else
                {
                    AtLineStart = (pending[base.Offset] == 10);
                    buffer[offset + written++] = pending[base.Offset++];
                }
            }
            pendingCount = end - base.Offset;
            return written;
        }

        internal static void ResizeStream<T0>(T0 stream, long length, int check1, short check2) where T0 : Stream
        {
            stream.SetLength(length);
        }
    }
}
