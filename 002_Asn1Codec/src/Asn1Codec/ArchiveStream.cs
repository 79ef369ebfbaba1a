/*
 * Reads bytes from one of three backends chosen by the constructor: a StreamFile held in
 * entry.Owner, a StreamAdapter held in stream, or a byte array in entry.Buffer with an int cursor
 * in position. Every read, skip, seek and length query checks entry.Owner first, then stream, and
 * otherwise falls through to the array, so the first backend found wins. Each constructor clears
 * all fields before it sets one backend. For the adapter backend, entry.Offset counts the bytes
 * consumed so far, and GetPosition, Seek and Length rely on it. Writing and SetLength work only on
 * the StreamFile backend and throw IOException otherwise.
 */
using System.IO;

namespace Asn1Codec
{
    internal sealed class ArchiveStream
    {
        private int position;
        private StreamAdapter stream;
        private long mark;
        private LanguageBridge.BufferEntry entry;

        public ArchiveStream(string path, string mode)
        {
            entry.Owner = null;
            entry.Buffer = null;
            this.position = 0;
            this.stream = null;
            entry.Offset = 0L;
            this.mark = -1L;
            entry.Owner = new StreamFile(path, mode);
        }

        public ArchiveStream(FileNode file, string mode)
        {
            entry.Owner = null;
            entry.Buffer = null;
            this.position = 0;
            this.stream = null;
            entry.Offset = 0L;
            this.mark = -1L;
            entry.Owner = new StreamFile(file, mode);
        }

        public ArchiveStream(byte[] data)
        {
            entry.Owner = null;
            entry.Buffer = null;
            this.position = 0;
            this.stream = null;
            entry.Offset = 0L;
            this.mark = -1L;
            entry.Buffer = BufferHelper.Clone(data);
        }

        public ArchiveStream(StreamAdapter source)
        {
            entry.Owner = null;
            entry.Buffer = null;
            this.position = 0;
            this.stream = null;
            entry.Offset = 0L;
            this.mark = -1L;
            this.stream = source;
        }

        public ArchiveStream(StreamFile file)
        {
            entry.Owner = null;
            entry.Buffer = null;
            this.position = 0;
            this.stream = null;
            entry.Offset = 0L;
            this.mark = -1L;
            entry.Owner = file;
        }

        /// <summary>
        /// True only for the StreamFile backend, the one case in which GetFileHandle, the write
        /// methods and SetLength do not throw.
        /// </summary>
        public bool IsFileBacked()
        {
            return entry.Owner != null;
        }

        public StreamFile GetFileHandle()
        {
            if (entry.Owner == null)
            {
                throw new IOException("Not a RandomAccessFile!");
            }
            return entry.Owner;
        }

        /// <summary>
        /// Returns the next byte as 0 to 255. On the adapter it passes through whatever negative
        /// value the adapter reports at the end, and entry.Offset moves only when a byte was
        /// actually read, so the tracked position stays correct after end of input. The array
        /// backend throws at its end instead of returning -1.
        /// </summary>
        public int ReadByte()
        {
            if (entry.Owner != null)
            {
                return entry.Owner.ReadByteInt();
            }
            if (this.stream != null)
            {
                int value = this.stream.ReadByte();
                if (value > -1)
                {
                    entry.Offset += 1L;
                }
                return value;
            }
            if (this.position >= entry.Buffer.Length)
            {
                throw new IOException("Byte array index out of bounds.");
            }
            return entry.Buffer[this.position++] & 255;
        }

        /// <summary>
        /// In the array case, count is clamped to what remains, and -1 is returned once the cursor
        /// is at the end. Example: a 10-byte array with position 7 and count 5 copies 3 bytes, sets
        /// position to 10 and returns 3; the next call returns -1. On the adapter, the result is
        /// added to entry.Offset only when it is positive.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (entry.Owner != null)
            {
                return entry.Owner.ReadInto(buffer, offset, count);
            }
            if (this.stream != null)
            {
                int read = this.stream.ReadBlock(buffer, offset, count);
                if (read > 0)
                {
                    entry.Offset += (long)read;
                }
                return read;
            }
            if (this.position >= entry.Buffer.Length)
            {
                return -1;
            }
            if (count > entry.Buffer.Length - this.position)
            {
                count = entry.Buffer.Length - this.position;
            }
            ArrayCopier2.CopyArray(entry.Buffer, this.position, buffer, offset, count);
            this.position += count;
            return count;
        }

        public int ReadBuffer(byte[] buffer)
        {
            return this.Read(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// On the adapter, entry.Offset grows by the full requested count before the move, and the
        /// result is whatever StreamAdapter.Seek returns. On the array, the skip is clamped the
        /// same way as in Read, and -1 means the cursor was already at the end.
        /// </summary>
        public int Skip(int count)
        {
            if (entry.Owner != null)
            {
                return entry.Owner.ReadAvailable(count);
            }
            if (this.stream != null)
            {
                entry.Offset += (long)count;
                return (int)this.stream.Seek((long)count);
            }
            if (this.position >= entry.Buffer.Length)
            {
                return -1;
            }
            if (count > entry.Buffer.Length - this.position)
            {
                count = entry.Buffer.Length - this.position;
            }
            this.position += count;
            return count;
        }

        /// <summary>
        /// Passes the single value to StreamFile.WriteByte; only the file backend accepts it.
        /// </summary>
        public void Truncate(int value)
        {
            if (entry.Owner == null)
            {
                throw new IOException();
            }
            entry.Owner.WriteByte(value);
        }

        public void Write(byte[] buffer)
        {
            if (entry.Owner == null)
            {
                throw new IOException();
            }
            entry.Owner.Write(buffer);
        }

        public void WriteRange(byte[] buffer, int offset, int count)
        {
            if (entry.Owner == null)
            {
                throw new IOException();
            }
            entry.Owner.WriteRange(buffer, offset, count);
        }

        /// <summary>
        /// Reports the file's own position, the adapter's consumed-byte count or the array cursor,
        /// depending on the backend.
        /// </summary>
        public long GetPosition()
        {
            if (entry.Owner != null)
            {
                return entry.Owner.Position;
            }
            if (this.stream != null)
            {
                return entry.Offset;
            }
            return (long)this.position;
        }

        public void Seek(long offset)
        {
            if (entry.Owner != null)
            {
                entry.Owner.Seek(offset);
            }
            else if (this.stream != null)
            {
                // StreamAdapter.Seek is used as a relative move, as in Skip: the first call steps
                // back by the bytes consumed to reach the start, and the second moves forward to
                // the target. Example: with Offset 10, Seek(4) calls Seek(-10), then Seek(4), and
                // sets Offset to 4.
                this.stream.Seek(-entry.Offset);
                this.stream.Seek(offset);
                entry.Offset = offset;
            }
            else
            {
                // An offset equal to the array length is allowed and leaves the cursor at the end,
                // where ReadByte and ReadRawByte throw and Read returns -1.
                if (offset < 0L || offset > (long)entry.Buffer.Length)
                {
                    throw new IOException("Array index out of bounds.");
                }
                this.position = (int)offset;
            }
        }

        public long Length
        {
            get
            {
                if (entry.Owner != null)
                {
                    return entry.Owner.GetLength();
                }
                if (this.stream != null)
                {
                    // Adds the bytes already consumed to the value the adapter's ReadLength
                    // returns.
                    return entry.Offset + this.stream.ReadLength();
                }
                return (long)entry.Buffer.Length;
            }
        }

        public void SetLength(long length)
        {
            if (entry.Owner == null)
            {
                throw new IOException();
            }
            entry.Owner.SetLength(length);
        }

        /// <summary>
        /// On the file backend this closes the StreamFile; the other backends do nothing.
        /// </summary>
        public void Flush()
        {
            if (entry.Owner != null)
            {
                entry.Owner.Close();
            }
        }

        /// <summary>
        /// Returns a byte rather than an int. The adapter and array backends throw IOException at
        /// end of input instead of returning a negative value.
        /// </summary>
        public byte ReadRawByte()
        {
            if (entry.Owner != null)
            {
                return entry.Owner.ReadRequiredByte();
            }
            if (this.stream != null)
            {
                int value = this.stream.ReadByte();
                // At the end of a stream this throws, as the array does at its end.
                if (value < 0)
                {
                    throw new IOException("End of input reached.");
                }
                entry.Offset += 1L;
                return (byte)value;
            }
            // Unlike ReadByte, this returns the raw byte.
            if (this.position == entry.Buffer.Length)
            {
                throw new IOException("End of input reached.");
            }
            return entry.Buffer[this.position++];
        }
    }
}
