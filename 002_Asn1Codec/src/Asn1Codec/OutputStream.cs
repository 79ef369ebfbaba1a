using System;
using System.IO;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// Byte stream base of the codec, archive and crypto streams: reads and writes go to the
    /// wrapped System.IO.Stream unless a subclass overrides them. Reads return -1 at the end of
    /// the data, not 0. It is StreamAdapter under the names its callers use (Available =
    /// ReadLength, Read = ReadBlock, Write = WriteRange/WriteString/WriteLong/WriteChar).
    /// </summary>
    public partial class OutputStream
    {
        /// <summary>The wrapped stream.</summary>
        protected internal Stream o;
        /// <summary>Path of the file behind the stream, where there is one.</summary>
        internal string i;
        /// <summary>Size limit in bytes; 0 for none.</summary>
        internal long l;

        public OutputStream(Stream stream)
        {
            this.o = stream;
        }

        public OutputStream() : this(new MemoryStream())
        {
        }

        public static implicit operator Stream(OutputStream s)
        {
            return s == null ? null : s is AdapterOutputStream ? (Stream)((AdapterOutputStream)s).adapter : s.o;
        }

        public static implicit operator OutputStream(Stream s)
        {
            return s == null ? null : new OutputStream(s);
        }

        public virtual int ReadByte()
        {
            return this.o.ReadByte();
        }

        public virtual int Read(byte[] buffer)
        {
            return this.Read(buffer, 0, buffer.Length);
        }

        public virtual int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }
            int read = this.o.Read(buffer, offset, count);
            return read > 0 ? read : -1;
        }

        /// <summary>Bytes left to read.</summary>
        public virtual int Available()
        {
            return this.o.CanSeek ? (int)Math.Min(this.o.Length - this.o.Position, int.MaxValue) : 0;
        }

        public virtual bool AtEnd()
        {
            return this.Available() <= 0;
        }

        /// <summary>Moves count bytes on (back when negative) and returns the new position.</summary>
        public virtual long Seek(long count)
        {
            return this.o.Seek(count, SeekOrigin.Current);
        }

        /// <summary>Moves count bytes on and returns count.</summary>
        public virtual long Skip(long count)
        {
            this.Seek(count);
            return count;
        }

        public virtual bool CanSeek()
        {
            return this.o.CanSeek;
        }

        public virtual void WriteByte(int value)
        {
            this.o.WriteByte((byte)value);
        }

        public virtual void Write(byte[] buffer, int offset, int count)
        {
            this.o.Write(buffer, offset, count);
        }

        public virtual void Write(byte[] value)
        {
            this.Write(value, 0, value.Length);
        }

        public virtual void WriteBytes(byte[] value)
        {
            this.Write(value);
        }

        public virtual void Write(int value)
        {
            this.WriteByte(value);
        }

        /// <summary>Only the low byte of the value is written, as with Write(char).</summary>
        public virtual void Write(long value)
        {
            this.WriteByte((int)value);
        }

        public virtual void Write(char value)
        {
            this.WriteByte(value);
        }

        public virtual void Write(string value)
        {
            this.Write(Encoding.UTF8.GetBytes(value));
        }

        public virtual byte[] ToArray()
        {
            MemoryStream memory = this.o as MemoryStream;
            return memory != null ? memory.ToArray() : new byte[0];
        }

        public virtual void Flush()
        {
            this.o.Flush();
        }

        public virtual void Close()
        {
            this.o.Close();
        }

        // Short names the codec callers use.
        public int u() { return this.ReadByte(); }
        public void u(int value) { this.WriteByte(value); }
        public void u(byte[] value) { this.Write(value); }
        public void u(byte[] buffer, int offset, int count) { this.Write(buffer, offset, count); }
        public int n(byte[] buffer, int offset, int count) { return this.Read(buffer, offset, count); }
        public int j(byte[] buffer) { return this.Read(buffer); }
        public int j() { return this.Available(); }
        public long A(long count) { return this.Seek(count); }
        public bool A() { return this.CanSeek(); }
        public byte[] O() { return this.ToArray(); }
        public void X() { this.Flush(); }
    }
}
