/*
 * Wraps a readable stream and keeps its own byte position. Reads advance that position by the
 * count returned, Seek copies it back from the inner stream, and the move methods push it to the
 * inner stream. Writes are ignored, and Flush closes the inner stream.
 */
using System;
using System.IO;

namespace Asn1Codec
{
    public class SeekableStream : StreamBase
    {
        protected internal Stream InnerStream;
        protected internal int BufferSize;
        protected internal long Position = 0;

		public SeekableStream(string fileName)
		{
			// Opens an existing file; when no size is given, the buffer size is Int32.MaxValue.
			this.Initialize(new FileStream(fileName, FileMode.Open), Int32.MaxValue);
		}

		public SeekableStream(string fileName, int bufferSize)
		{
			this.Initialize(new FileStream(fileName, FileMode.Open), bufferSize);
		}

        /// <summary>
		/// Constructs a new stream wrapper around an existing stream.
		/// </summary>
		/// <param name="file"></param>
		public SeekableStream(Stream file)
		{
			this.Initialize(file, Int32.MaxValue);
		}

		/// <summary>
		/// Constructs a new stream wrapper around an existing stream with a buffer size.
		/// </summary>
		/// <param name="file"></param>
		/// <param name="size"></param>
		public SeekableStream(Stream file, int size)
		{
			this.Initialize(file, size);
		}

		private void Initialize(Stream file, int size)
		{
			InnerStream = file;
			BufferSize = size;
		}

		public bool IsSeekable()
		{
			return this.InnerStream.CanSeek;
		}

		public bool CanRead()
		{
			return true;
		}

		public bool CanWrite()
		{
			return false;
		}

		public bool CanFlush()
		{
			return true;
		}

		public bool CanTimeout()
		{
			return true;
		}

		/// <summary>
		/// Throws IOException when the inner stream cannot seek; otherwise Position is
		/// resynchronised after the move.
		/// </summary>
		public void Seek(long offsetOrCapacity, SeekDirection origin)
		{
			if(IsSeekable())
			{
				switch(origin)
				{
					case SeekDirection.Current:
						this.InnerStream.Seek(offsetOrCapacity, SeekOrigin.Current);
						break;
					case SeekDirection.Begin:
						this.InnerStream.Seek(offsetOrCapacity, SeekOrigin.Begin);
						break;
					case SeekDirection.End:
						this.InnerStream.Seek(offsetOrCapacity, SeekOrigin.End);
						break;
				}
				Position = this.InnerStream.Position;
			}
			else
			{
				throw new IOException("Seek/reset is not supported.");
			}
		}

		public int Read(byte[] buffer)
		{
			int read = this.InnerStream.Read(buffer, 0, buffer.Length);
			// At end of stream Read returns 0, which leaves Position unchanged.
			Position += (read == -1 ? 0 : read);
			return read;
		}

		public int ReadRange(byte[] buffer, int offset, int len)
		{
			int read = this.InnerStream.Read(buffer, offset, len);
			Position += (read == -1 ? 0 : read);
			return read;
		}

		public void Write(byte[] dest)
		{
		}

		public void WriteRange(byte[] dest, int offset, int len)
		{
		}

		public void MoveForward(long n)
		{
			Position += n;
			// Sets an absolute position on the inner stream, so the inner stream must be seekable.
			this.InnerStream.Position = Position;
		}

		public void MoveBackward(long n)
		{
			Position -= n;
			this.InnerStream.Position = Position;
		}

		public void SetPosition(int position)
		{
			// For example, at Position 10, SetPosition(4) calls MoveBackward(6); a target equal to
			// Position moves back by 0.
			if(position > Position)
			{
				MoveForward(position - Position);
			}
			else
			{
				MoveBackward(Position - position);
			}
		}

		public void Reset()
		{
			SetPosition(0);
		}

		public void Flush()
		{
			// Once the inner stream is closed, the wrapper cannot be read any more.
			this.InnerStream.Close();
		}

		public long GetRemainingLength()
		{
			// For a 100-byte stream at Position 30, this gives 70.
			long ret = this.InnerStream.Length - Position;
			return ret;
		}
	}
}
