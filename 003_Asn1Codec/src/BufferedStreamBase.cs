/*
 * Wraps a Stream so callers read and write bytes through virtual methods that BufferedStreamReader
 * overrides. Reads report end of data as -1 rather than 0, and the single-value writes emit only
 * the low byte. Implicit conversions let a Stream and this wrapper stand in for each other. The
 * constructors that take no stream back it with a new MemoryStream, and that is the case where
 * ToArray returns bytes. The reader keeps its read-ahead state in Buffer, BufferLength and
 * BufferOffset.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Asn1Codec
{

	internal class BufferedStreamBase
	{
		internal BufferedStreamBase(Stream s)
		{
			this.BaseStream = s;
		}

		internal BufferedStreamBase() : this(new MemoryStream())
		{
		}

		internal BufferedStreamBase(string data) : this(new MemoryStream())
		{
			this.Write(data);
		}

		internal BufferedStreamBase(byte[] data) : this(new MemoryStream())
		{
			this.Write(data);
		}

		/// <summary>
		/// Null converts to null in both directions. Converting a Stream creates a new wrapper each
		/// time, so two conversions of one stream give distinct objects that share one BaseStream.
		/// </summary>
		public static implicit operator Stream(BufferedStreamBase s)
		{
			return s == null ? null : s.BaseStream;
		}

		public static implicit operator BufferedStreamBase(Stream s)
		{
			return s == null ? null : new BufferedStreamBase(s);
		}

		public virtual bool CanRead()
		{
			bool result = EncryptedDataWriter.IsStreamSeekable<Stream>(this.BaseStream, 'ɔ', 'ȷ');
			return result;
		}

		public virtual int GetLength()
		{
			// The count runs from Position to Length and is masked to the low 31 bits, so the int
			// is never negative. For example, 2^31 + 5 remaining bytes gives 5.
			int result = (int)(this.BaseStream.Length - this.BaseStream.Position & 2147483647L);
			return result;
		}

		public virtual long Seek(long pos)
		{
			// The move is relative to the current position, so Seek(0) returns the position
			// without moving it.
			long result = this.BaseStream.Seek(pos, SeekOrigin.Current);
			return result;
		}

		public virtual int ReadByte()
		{
			int result = this.BaseStream.ReadByte();
			return result;
		}

		public virtual int Read(byte[] buf)
		{
			int result = this.ReadRange(buf, 0, buf.Length);
			return result;
		}

		public virtual int ReadRange(byte[] buf, int index, int count)
		{
			int read = this.BaseStream.Read(buf, index, count);
			// A zero from the base stream becomes -1, which BufferedStreamReader treats as end of
			// data by testing for values at or below zero.
			int result = (read == 0) ? (-1) : read;
			return result;
		}

		public virtual void Write(string str)
		{
			this.Write(TextCodec3.EncodeDefault(str));
		}

		public virtual void Write(int b)
		{
			// The cast keeps the low 8 bits, so Write(0x141) writes 0x41. The long and char
			// overloads behave the same way.
			this.BaseStream.WriteByte((byte)b);
		}

		public virtual void Write(long l)
		{
			this.BaseStream.WriteByte((byte)l);
		}

		public virtual void Write(char c)
		{
			this.BaseStream.WriteByte((byte)c);
		}

		public virtual void WriteRange(byte[] data, int index, int count)
		{
			this.BaseStream.Write(data, index, count);
		}

		public virtual void Write(byte[] data)
		{
			this.WriteRange(data, 0, data.Length);
		}

		public virtual byte[] ToArray()
		{
			// Only a MemoryStream can hand over its contents. For any other stream the result is
			// null, so callers must check for it.
			byte[] result = (this.BaseStream is MemoryStream) ? ((MemoryStream)this.BaseStream).ToArray() : null;
			return result;
		}

		public virtual void Close()
		{
			bool flag = this.BaseStream != null;
			if (flag)
			{
				this.BaseStream.Close();
			}
		}

		public virtual void Flush()
		{
			this.BaseStream.Flush();
		}

		internal static ListView.SelectedListViewItemCollection GetSelectedItems<T0>(T0 listView, short unused, char unused1) where T0 : ListView
		{
			return listView.SelectedItems;
		}

		internal static int GetCaptureIndex<T0>(T0 capture, char unused, short unused1) where T0 : Capture
		{
			return capture.Index;
		}

		protected internal Stream BaseStream;

		/// <summary>
		/// Read-ahead buffer for BufferedStreamReader. The bytes from BufferOffset up to
		/// BufferLength have not been read yet.
		/// </summary>
		internal byte[] Buffer;

		internal int BufferLength;

		internal int BufferOffset;

		internal ICryptoTransform Transform;

		internal int TransformBlockSize;

		internal bool IsTransformed;

		internal bool IsClosed;

		internal long Position;

		internal BufferedStreamBase Next;

		internal bool IsReadOnly;

		internal byte[] ScratchBuffer;

		internal int Length;

		internal int Count;

		internal byte[] Data;

		internal bool HasError;

		internal IOException LastError;

		internal bool IsDirty;

		internal string Name;

		internal byte[] Key;

		internal int Tail;

		internal byte[] Header;

		internal int Capacity;

		internal ICryptoTransform Decryptor;

		internal int ReadCount;

		internal int WriteCount;

		internal int Index;

		internal char[] CharBuffer;

		internal int[][] Tables;

		internal bool IsEndOfStream;

		internal int Mark;

		internal int Flags;
	}
}
