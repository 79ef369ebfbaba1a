using System.Collections;

namespace Asn1Codec
{
    /// <summary>
    /// The Sink over a StreamAdapter, with an optional IArchive that gets the same bytes: the
    /// StreamAdapter side of BufferedOutput. Single bytes are held in a 1000-byte block.
    /// </summary>
    internal sealed class SinkAdapter : Sink
    {
        private StreamAdapter target;
        private IArchive callback;
        private byte[] buffer = new byte[1000];
        private int bufferCount;
        private bool leaveOpen;
        private ArrayList names = new ArrayList();
        private ArrayList positions = new ArrayList();
        private long endPosition;

        public SinkAdapter(StreamAdapter target, IArchive callback)
        {
            this.target = target;
            this.callback = callback;
        }

        public void SetLeaveOpen(bool leaveOpen)
        {
            this.leaveOpen = leaveOpen;
        }

        public void Write(byte[] data, int offset, int count)
        {
            // Held bytes go out first so the output keeps its order.
            if (bufferCount > 0)
            {
                Send(buffer, 0, bufferCount);
                bufferCount = 0;
            }
            if (count > 0)
            {
                Send(data, offset, count);
            }
        }

        private void Send(byte[] data, int offset, int count)
        {
            if (target != null)
            {
                target.WriteRange(data, offset, count);
            }
            if (callback != null)
            {
                callback.WriteSafely(data, offset, count);
            }
        }

        public void WriteByte(int value)
        {
            if (bufferCount == buffer.Length)
            {
                Write(null, 0, 0);
            }
            buffer[bufferCount++] = (byte)value;
        }

        public void Finish()
        {
            Write(null, 0, 0);
            if (target != null)
            {
                target.Flush();
            }
        }

        public void Flush()
        {
            Write(null, 0, 0);
            // The target is flushed only when SetLeaveOpen asked for it.
            if (target != null && leaveOpen)
            {
                target.Flush();
            }
        }

        public void SetEntryComment(string comment)
        {
            // Named positions are kept only for a seekable target alone.
            if (CanSeek())
            {
                return;
            }
            Write(null, 0, 0);
            names.Add(comment);
            positions.Add(target.BaseStream.Length);
        }

        public bool TryRestoreEntry(string name)
        {
            if (CanSeek())
            {
                return false;
            }
            Write(null, 0, 0);
            endPosition = target.BaseStream.Length;
            // Newest first, so with duplicate names the latest entry wins.
            for (int i = names.Count - 1; i >= 0; i--)
            {
                if ((string)names[i] == name)
                {
                    target.BaseStream.Seek((long)positions[i], System.IO.SeekOrigin.Begin);
                    return true;
                }
            }
            return false;
        }

        public void Truncate()
        {
            if (!CanSeek())
            {
                Write(null, 0, 0);
                target.BaseStream.Seek(endPosition, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// True when named seeking is NOT possible (as BufferedOutput.IsSinkOnly): a callback is
        /// set, there is no target, or it cannot seek.
        /// </summary>
        public bool CanSeek()
        {
            return callback != null || target == null || target.BaseStream == null || !target.BaseStream.CanSeek;
        }
    }
}
