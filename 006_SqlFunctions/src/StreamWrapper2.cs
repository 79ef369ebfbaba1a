/*
 * Wraps a System.IO.Stream, by default a new MemoryStream, behind virtual read and write helpers,
 * and converts implicitly to and from Stream so either can be passed where the other is expected;
 * null converts to null in both directions. ReadRange reports the end of the stream as -1 instead
 * of 0, and the WriteByte overloads keep only the low 8 bits of their argument.
 */
namespace SqlFunctions
{
	internal class StreamWrapper2
	{
		protected internal System.IO.Stream baseStream;

		internal StreamWrapper2(System.IO.Stream stream)
		{
			this.baseStream = stream;
		}

		internal StreamWrapper2() : this(new System.IO.MemoryStream())
		{
		}

		public static implicit operator System.IO.Stream(StreamWrapper2 wrapper)
		{
			return wrapper != null ? wrapper.baseStream : null;
		}

		public static implicit operator StreamWrapper2(System.IO.Stream stream)
		{
			return stream == null ? null : new StreamWrapper2(stream);
		}

		public virtual bool IsSeekable()
		{
			return this.baseStream.CanSeek;
		}

		public virtual int GetRemaining()
		{
			// Length minus Position, masked into the non-negative int range; 5,000,000,000
			// remaining bytes become 705,032,704.
			return (int)(this.baseStream.Length - this.baseStream.Position & 2147483647L);
		}

		public virtual long SeekRelative(long offset)
		{
			return this.baseStream.Seek(offset, System.IO.SeekOrigin.Current);
		}

		public virtual int ReadByte()
		{
			return this.baseStream.ReadByte();
		}

		public virtual int ReadBuffer(byte[] data)
		{
			return ReadRange(data, 0, data.Length);
		}

		public virtual int ReadRange(byte[] data, int offset, int count)
		{
			int read = this.baseStream.Read(data, offset, count);
			return read == 0 ? -1 : read;
		}

		public virtual void WriteString(string text)
		{
			this.WriteBytes(ByteUtils.wy(text));
		}

		public virtual void WriteByte(int value)
		{
			this.baseStream.WriteByte((byte)value);
		}

		public virtual void WriteByte(long value)
		{
			this.baseStream.WriteByte((byte)value);
		}

		public virtual void WriteByte(char value)
		{
			this.baseStream.WriteByte((byte)value);
		}

		public virtual void WriteRange(byte[] data, int offset, int count)
		{
			this.baseStream.Write(data, offset, count);
		}

		public virtual void WriteBytes(byte[] data)
		{
			WriteRange(data, 0, data.Length);
		}

		public virtual byte[] ToArray2()
		{
			// Returns null unless the wrapped stream is a MemoryStream.
			System.IO.MemoryStream memory = this.baseStream as System.IO.MemoryStream;
			return memory != null ? memory.ToArray() : null;
		}

		public virtual void Close()
		{
			if (this.baseStream != null)
			{
				this.baseStream.Close();
			}
		}

		public virtual void Flush()
		{
			this.baseStream.Flush();
		}
	}
}
