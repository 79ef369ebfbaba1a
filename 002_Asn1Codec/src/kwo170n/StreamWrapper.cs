using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace kwo170n
{
    /// <summary>
    /// Wraps a Stream. The parameterless, string and byte-array constructors start from an empty
    /// MemoryStream.
    /// </summary>
    internal class StreamWrapper
    {
        protected internal Stream BaseStream;

        internal SymmetricAlgorithm Cipher;

        internal ICryptoTransform CipherTransform;

        internal int BlockSize;

        internal byte[] Block;

        internal bool Finished;

        internal bool Encrypting;

        internal StreamWrapper Inner;

        internal int BufferLength;

        internal int BufferPosition;

        internal int Count;

        internal int Offset;

        internal FSg Codec;

        internal char[] InputChars;

        internal char[] OutputChars;

        internal char[] Alphabet;

        internal int[] Table;

        internal int[][] Tables;

        internal bool EndOfData;

        internal int Bits;

        internal int BitCount;

        internal int LineLength;

        internal int MaxLineLength;

        internal bool Binary;

        internal long TotalLength;

        internal bool Closed;

        internal byte[] Pending;

        internal string Text;

        internal byte[] Salt;

        internal StreamWrapper Source;

        internal byte[] Iv;

        internal byte[] Header;

        internal byte[] Trailer;

        internal byte[] Digest;

        internal string Boundary;

        internal int Level;

        internal string Name;

        internal int Flags;

        internal byte[] Data;

        internal StreamWrapper Target;

        internal bool Initialized;

        internal int Remaining;

        internal StreamWrapper(Stream stream)
        {
            BaseStream = stream;
        }

        internal StreamWrapper() : this(new MemoryStream())
        {
        }

        internal StreamWrapper(string text) : this(new MemoryStream())
        {
            this.Write(text);
        }

        internal StreamWrapper(byte[] bytes) : this(new MemoryStream())
        {
            this.Write(bytes);
        }

        /// <summary>
        /// Both conversions map null to null. A Stream converts to a new wrapper each time and
        /// converts back to the same underlying stream.
        /// </summary>
        public static implicit operator Stream(StreamWrapper wrapper)
        {
            IDisposable result = ((wrapper != null) ? ((IDisposable)wrapper.BaseStream) : null);
            return (Stream)result;
        }

        public static implicit operator StreamWrapper(Stream stream)
        {
            object result = ((stream == null) ? null : new StreamWrapper(stream));
            return (StreamWrapper)result;
        }

        public virtual bool AtEnd()
        {
            bool result = BaseStream.Position == BaseStream.Length;
            return result;
        }

        public virtual int Available()
        {
            // The mask clears the sign bit, so the result is never negative. A remainder past int
            // range wraps: 0x80000005 gives 5.
            int result = (int)(BaseStream.Length - BaseStream.Position & 2147483647L);
            return result;
        }

        public virtual long Skip(long count)
        {
            long result = BaseStream.Seek(count, SeekOrigin.Current);
            return result;
        }

        public virtual int ReadByte()
        {
            int result = BaseStream.ReadByte();
            return result;
        }

        public virtual int Read(byte[] buffer)
        {
            int result = Read(buffer, 0, buffer.Length);
            return result;
        }

        public virtual int Read(byte[] buffer, int offset, int count)
        {
            int num = BaseStream.Read(buffer, offset, count);
            // End of stream is reported as -1, not 0; BufferedStreamWrapper relies on this.
            int result = ((num == 0) ? -1 : num);
            return result;
        }

        public virtual void Write(string text)
        {
            // Encoding.Default is the system ANSI code page, so characters outside it do not
            // survive.
            this.Write(Encoding.Default.GetBytes(text));
        }

        /// <summary>
        /// Only the low eight bits are written, so 0x1FF writes 0xFF. The long and char overloads
        /// do the same.
        /// </summary>
        public virtual void Write(int value)
        {
            BaseStream.WriteByte((byte)value);
        }

        public virtual void Write(long value)
        {
            BaseStream.WriteByte((byte)value);
        }

        public virtual void Write(char value)
        {
            BaseStream.WriteByte((byte)value);
        }

        public virtual void Write(byte[] buffer, int offset, int count)
        {
            BaseStream.Write(buffer, offset, count);
        }

        public virtual void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public virtual byte[] ToArray()
        {
            // Null for any other stream type. MemoryStream.ToArray copies the whole content
            // regardless of Position.
            object result = (BaseStream is MemoryStream) ? ((MemoryStream)BaseStream).ToArray() : null;
            return (byte[])result;
        }

        public virtual void Flush()
        {
            if (BaseStream != null)
            {
                BaseStream.Flush();
            }
        }

        /// <summary>
        /// Unlike Flush, this expects BaseStream to be non-null.
        /// </summary>
        public virtual void Close()
        {
            BaseStream.Close();
        }

        internal sealed class Entry
        {
            internal nnH Value;

            internal Entry()
            {
            }
        }
    }
}
