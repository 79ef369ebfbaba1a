/*
 * Wraps a System.IO.Stream behind a byte-level read and write interface. Implicit conversions work
 * in both directions and map null to null, and each conversion from a Stream builds a new wrapper.
 * The parameterless and byte[] constructors use an in-memory stream, and the byte[] one leaves the
 * position just after the written data.
 */
using System.Linq;
using System.Text;

namespace SqlFunctions
{
    internal class StreamWrapper
    {
        protected internal System.IO.Stream innerStream;

        internal StreamWrapper(System.IO.Stream stream)
        {
            innerStream = stream;
        }

        internal StreamWrapper() : this(new System.IO.MemoryStream())
        {
        }

        internal StreamWrapper(byte[] data) : this(new System.IO.MemoryStream())
        {
            Write(data);
        }

        public static implicit operator System.IO.Stream(StreamWrapper wrapper)
        {
            return wrapper != null ? wrapper.innerStream : null;
        }

        public static implicit operator StreamWrapper(System.IO.Stream stream)
        {
            return stream == null ? null : new StreamWrapper(stream);
        }

        public virtual bool IsSeekable()
        {
            return innerStream.CanSeek;
        }

        public virtual int GetRemaining()
        {
            return (int)(innerStream.Length - innerStream.Position & 0x0FFFFFFF);
        }

        public virtual long SeekRelative(long offset)
        {
            return innerStream.Seek(offset, System.IO.SeekOrigin.Current);
        }

        public virtual int ReadNextByte()
        {
            return innerStream.ReadByte();
        }

        public virtual int ReadBuffer(byte[] buffer)
        {
            return ReadRange(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Returns -1 instead of 0 at end of stream; a zero count also gives -1.
        /// </summary>
        public virtual int ReadRange(byte[] buffer, int offset, int count)
        {
            int read = innerStream.Read(buffer, offset, count);
            return read == 0 ? -1 : read;
        }

        /// <summary>
        /// Text is turned into bytes and goes through the virtual byte[] overload, so subclasses
        /// that override that overload also receive strings.
        /// </summary>
        public virtual void Write(string value)
        {
            Write(StringUtil.GetBytes(value));
        }

        /// <summary>
        /// Only the low 8 bits are written, so 321 is written as 65; the long and char overloads
        /// truncate the same way.
        /// </summary>
        public virtual void Write(int value)
        {
            innerStream.WriteByte((byte)value);
        }

        public virtual void Write(long value)
        {
            innerStream.WriteByte((byte)value);
        }

        public virtual void Write(char value)
        {
            innerStream.WriteByte((byte)value);
        }

        public virtual void WriteRange(byte[] buffer, int offset, int count)
        {
            innerStream.Write(buffer, offset, count);
        }

        public virtual void Write(byte[] buffer)
        {
            this.WriteRange(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Only in-memory streams can return their contents; any other stream gives null.
        /// </summary>
        public virtual byte[] ToByteArray()
        {
            return innerStream is System.IO.MemoryStream ? ((System.IO.MemoryStream)innerStream).ToArray() : null;
        }

        public virtual void Close()
        {
            if (innerStream != null)
            {
                innerStream.Close();
            }
        }

        public virtual void Flush()
        {
            innerStream.Flush();
        }
    }
}
