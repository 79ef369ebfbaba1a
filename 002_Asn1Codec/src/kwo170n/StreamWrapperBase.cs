/*
 * Wraps a Stream F with byte, block and text read and write calls that subclasses override. Reads
 * report end of data as -1 rather than 0, the convention BufferedStreamWrapper's refill loop
 * depends on. The many fields are shared state for subclasses; BufferLength, BufferPosition and
 * Inner, for example, drive BufferedStreamWrapper.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace kwo170n
{
    internal partial class StreamWrapperBase
    {
        protected internal Stream F;

        internal SymmetricAlgorithm Cipher;

        internal ICryptoTransform CipherTransform;

        internal int BlockSize;

        internal byte[] Block;

        internal bool Finished;

        internal bool Encrypting;

        internal StreamWrapperBase Inner;

        internal int BufferLength;

        internal int BufferPosition;

        internal int Count;

        internal int Offset;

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

        internal StreamWrapperBase Source;

        internal byte[] Iv;

        internal byte[] Header;

        internal byte[] Trailer;

        internal byte[] Digest;

        internal string Boundary;

        internal int Level;

        internal string Name;

        internal int Flags;

        internal byte[] Data;

        internal StreamWrapperBase Target;

        internal bool Initialized;

        internal int Remaining;

        internal StreamWrapperBase(Stream stream)
        {
            F = stream;
        }

        internal StreamWrapperBase() : this(new MemoryStream())
        {
        }

        /// <summary>
        /// The text or bytes are written into the new MemoryStream, leaving its position after
        /// them, so AtEnd is true and reads return -1 until the position is moved.
        /// </summary>
        internal StreamWrapperBase(string text) : this(new MemoryStream())
        {
            this.jY(text);
        }

        internal StreamWrapperBase(byte[] bytes) : this(new MemoryStream())
        {
            this.jY(bytes);
        }

        /// <summary>
        /// Returns F itself, or null for a null wrapper. The reverse conversion also maps null to
        /// null but creates a new wrapper each time, so two conversions of one Stream give two
        /// objects around the same stream.
        /// </summary>
        public static implicit operator Stream(StreamWrapperBase wrapper)
        {
            IDisposable result = ((wrapper != null) ? ((IDisposable)wrapper.F) : null);
            return (Stream)result;
        }

        public static implicit operator StreamWrapperBase(Stream stream)
        {
            return ((stream == null) ? null : new StreamWrapperBase(stream));
        }

        public virtual bool AtEnd()
        {
            return F.Position == F.Length;
        }

        public virtual int bh()
        {
            // The mask keeps the count in int range without a sign: a remainder of 2,147,483,653
            // bytes masks to 5.
            int result = (int)(F.Length - F.Position & 2147483647L);
            return result;
        }

        public virtual long jI(long count)
        {
            return F.Seek(count, SeekOrigin.Current);
        }

        public virtual int bM()
        {
            return F.ReadByte();
        }

        public virtual int jR(byte[] buffer)
        {
            return cY(buffer, 0, buffer.Length);
        }

        public virtual int cY(byte[] buffer, int offset, int count)
        {
            int num = F.Read(buffer, offset, count);
            // Stream.Read returns 0 at end of data, and that becomes -1. A zero count also gives
            // -1.
            int result = ((num == 0) ? -1 : num);
            return result;
        }

        public virtual void jY(string text)
        {
            // Encoding.Default is the platform's default encoding, so the same string can yield
            // different bytes on different systems.
            this.jY(Encoding.Default.GetBytes(text));
        }

        public virtual void jY(int value)
        {
            // Only the low 8 bits are written: 0x1FF writes 0xFF.
            F.WriteByte((byte)value);
        }

        public virtual void jY(long value)
        {
            F.WriteByte((byte)value);
        }

        public virtual void jY(char value)
        {
            // A char above U+00FF loses its high byte.
            F.WriteByte((byte)value);
        }

        public virtual void ck(byte[] buffer, int offset, int count)
        {
            F.Write(buffer, offset, count);
        }

        public virtual void jY(byte[] buffer)
        {
            ck(buffer, 0, buffer.Length);
        }

        public virtual byte[] m()
        {
            // Only a MemoryStream yields bytes, and ToArray returns its whole content whatever the
            // current position; any other stream gives null.
            object result = (F is MemoryStream) ? ((MemoryStream)F).ToArray() : null;
            return (byte[])result;
        }

        public virtual void bV()
        {
            if (F != null)
            {
                F.Flush();
            }
        }

        /// <summary>
        /// Unlike bV, this expects F to be non-null.
        /// </summary>
        public virtual void bF()
        {
            F.Close();
        }
    }
}
