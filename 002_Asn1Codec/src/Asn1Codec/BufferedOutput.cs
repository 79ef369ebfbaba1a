/*
 * Buffers single bytes in a 1000-byte array and copies each flushed block both to an OutputStream
 * target and to an IArchiveCallback, either of which may be null. WriteThrough empties the buffer
 * before writing its own data, so bytes keep their call order across BufferByte and WriteThrough,
 * and WriteThrough(null, 0, 0) is how the other methods flush the buffer alone. With a target, no
 * callback and a target stream that passes BitWriter2.l, named positions can be recorded and
 * returned to later. Each Sink and BufferSinkBase member forwards to one public method.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using execmodel;

namespace Asn1Codec
{
    internal sealed class BufferedOutput : BufferSinkBase, Sink
    {
        void Sink.SetLeaveOpen(bool leaveOpen) { this.SetFlag(leaveOpen); }
        void Sink.Write(byte[] data, int offset, int count) { this.WriteThrough(data, offset, count); }
        void Sink.WriteByte(int value) { this.BufferByte(value); }
        void Sink.Finish() { this.CompleteStream(); }
        void Sink.Flush() { this.FlushTarget(); }
        void Sink.SetEntryComment(string name) { this.WriteTextEntry(name); }
        bool Sink.TryRestoreEntry(string name) { return this.TrySeekEntry(name); }
        void Sink.Truncate() { this.SeekToStart(); }
        bool Sink.CanSeek() { return !this.IsSinkOnly(); }
        void BufferSinkBase.SetFinal(bool enabled) { this.SetFlag(enabled); }
        void BufferSinkBase.Write(byte[] data, int offset, int count) { this.WriteThrough(data, offset, count); }
        void BufferSinkBase.SetLevel(int value) { this.BufferByte(value); }
        void BufferSinkBase.Begin() { this.CompleteStream(); }
        void BufferSinkBase.End() { this.FlushTarget(); }
        void BufferSinkBase.SetName(string name) { this.WriteTextEntry(name); }
        bool BufferSinkBase.HasEntry(string name) { return this.TrySeekEntry(name); }
        void BufferSinkBase.Flush() { this.SeekToStart(); }
        bool BufferSinkBase.IsFinished() { return this.IsSinkOnly(); }
        /// <summary>
        /// Positions holds entry names and Sizes holds the value GetStreamLength read from target.o
        /// at the same moment, matched by index; in this class both grow only in WriteTextEntry.
        /// </summary>
        internal ObjectStack2 Positions;
        internal ObjectStack2 Sizes;
        /// <summary>
        /// Position that SeekToStart returns to; it stays 0 until TrySeekEntry saves the current
        /// value.
        /// </summary>
        internal long StartPosition;
        private OutputStream target;
        private IArchiveCallback callback;
        internal byte[] buffer;
        internal int bufferCount;
        /// <summary>
        /// IsEnabled starts false and decides whether FlushTarget also flushes the target.
        /// </summary>
        private execmodel.Debug.AssertState state;

        public void SetFlag(bool enabled)
        {
            bool value = enabled;
            state.IsEnabled = value;
        }

        public BufferedOutput(OutputStream target, IArchiveCallback callback)
        {
            state = new execmodel.Debug.AssertState();
            Positions = new ObjectStack2();
            Sizes = new ObjectStack2();
            StartPosition = 0L;
            buffer = new byte[1000];
            bufferCount = 0;
            bool enabled = false;
            state.IsEnabled = enabled;
            this.target = target;
            this.callback = callback;
        }

        /// <summary>
        /// Example: with 3 bytes buffered, WriteThrough(d, 0, 10) sends those 3 bytes to target and
        /// callback, resets the count to 0, then sends the 10 new bytes; a zero count sends only
        /// the buffered bytes.
        /// </summary>
        public void WriteThrough(byte[] data, int offset, int count)
        {
            bool skip = bufferCount == 0;
            if (!skip)
            {
                skip = target == null;
                if (!skip)
                {
                    target.Write(buffer, 0, bufferCount);
                }

                skip = callback == null;
                if (!skip)
                {
                    callback.TryWrite(buffer, 0, bufferCount);
                }

                bufferCount = 0;
            }

            skip = count == 0;
            if (!skip)
            {
                skip = target == null;
                if (!skip)
                {
                    target.Write(data, offset, count);
                }

                skip = callback == null;
                if (!skip)
                {
                    callback.TryWrite(data, offset, count);
                }
            }
        }

        /// <summary>
        /// Flushes only when the buffer is full, then appends: at bufferCount 1000 all 1000 bytes
        /// go out, the count drops to 0, the new byte lands at index 0 and the count becomes 1.
        /// Only the low 8 bits of value are kept.
        /// </summary>
        public void BufferByte(int value)
        {
            bool skip = !(bufferCount == buffer.Length);
            if (!skip)
            {
                skip = target == null;
                if (!skip)
                {
                    target.Write(buffer, 0, buffer.Length);
                }

                skip = callback == null;
                if (!skip)
                {
                    callback.TryWrite(buffer, 0, buffer.Length);
                }

                bufferCount = 0;
            }

            byte[] data = buffer;
            int index;
            bufferCount = (index = bufferCount) + 1;
            data[index] = (byte)value;
        }

        /// <summary>
        /// Pending bytes are flushed before target.X is called, so the target has received all data
        /// by then.
        /// </summary>
        public void CompleteStream()
        {
            WriteThrough(null, 0, 0);
            bool skip = target == null;
            if (!skip)
            {
                target.X();
            }
        }

        /// <summary>
        /// Pending bytes always reach the target, but target.Flush runs only after SetFlag(true).
        /// </summary>
        public void FlushTarget()
        {
            WriteThrough(null, 0, 0);
            bool skip = target == null;
            if (!skip)
            {
                skip = !state.IsEnabled;
                if (!skip)
                {
                    target.Flush();
                }
            }
        }

        /// <summary>
        /// Does nothing when a callback is present or there is no target; otherwise it flushes
        /// first, so the recorded value is read after all buffered bytes have reached the target.
        /// </summary>
        public void WriteTextEntry(string name)
        {
            bool skip = target == null || callback != null;
            if (!skip)
            {
                WriteThrough(null, 0, 0);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Positions, name, 196, 'Ò');
                Sizes.Add((object)ExplicitElement.GetStreamLength<System.IO.Stream>(target.o, 748, 714));
            }
        }

        /// <summary>
        /// Returns false without seeking when the seek condition fails. Otherwise StartPosition is
        /// saved even if no name matches, and the search runs from the newest entry back, so with a
        /// duplicate name the last recorded one wins.
        /// </summary>
        public bool TrySeekEntry(string name)
        {
            bool found;
            bool canSeek = callback == null && target != null && BitWriter2.l<System.IO.Stream>(target.o, 860, 781);
            if (!canSeek)
            {
                found = false;
            }
            else
            {
                WriteThrough(null, 0, 0);
                StartPosition = ExplicitElement.GetStreamLength<System.IO.Stream>(target.o, 369, 343);
                found = false;
                for (int index = Positions.GetCount() - 1; index >= 0; index--)
                {
                    bool matches = MelmeTro.unauth_rst.StringsEqual<string, string>((string)Positions.ReadAt(index), name, 377, 260);
                    if (matches)
                    {
                        execmodel.ScalarSubQuery.SeekStream<System.IO.Stream>(target.o, (long)Sizes.ReadAt(index), System.IO.SeekOrigin.Begin, 'y', 86);
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Does nothing when the seek condition fails; otherwise flushes, then moves target.o to
        /// StartPosition.
        /// </summary>
        public void SeekToStart()
        {
            bool canSeek = callback == null && target != null && BitWriter2.l<System.IO.Stream>(target.o, 1021, 940);
            if (!canSeek)
            {
            }
            else
            {
                WriteThrough(null, 0, 0);
                target.o.Seek(StartPosition, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Returns the exact negation of the seek condition in TrySeekEntry and SeekToStart, which
        /// Sink.CanSeek inverts back.
        /// </summary>
        public bool IsSinkOnly()
        {
            bool result;
            bool sinkOnly = callback != null || target == null || !BitWriter2.l<System.IO.Stream>(target.o, 194, 147);
            if (!sinkOnly)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }
    }
}
