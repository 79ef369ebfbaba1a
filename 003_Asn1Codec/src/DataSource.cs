/*
 * Gives one read, seek and position interface over three possible backings: a random-access file,
 * a buffered stream held in source.Origin, or a byte array held in source.Bytes. Each constructor
 * starts all backings at null and then fills one. Every method tests the random file first, then
 * the stream, then the array, so the first non-null backing decides what happens. For a stream,
 * source.Offset counts the bytes consumed so positions can be reported; for an array,
 * arrayPosition is the next index. Writing and resizing work only with a random file.
 */
using System;
using System.IO;
namespace Asn1Codec
{
	internal sealed class DataSource
	{
		internal sealed class KeyState
		{
			internal uint[] Keys;

			internal byte[] Buffer;

			internal KeyState()
			{
			}
		}

		private RandomAccessStream randomFile;

		/// <summary>
		/// Index of the next array byte; reads and skips only move it forward, and only Seek sets
		/// it back.
		/// </summary>
		private int arrayPosition;

		private long mark;

		private RecordBuffer.Chunk source;

		public DataSource(string fileName, string mode)
		{
			this.source = new RecordBuffer.Chunk();
			this.randomFile = null;
			this.source.Bytes = null;
			this.arrayPosition = 0;
			this.source.Origin = null;
			this.source.Offset = 0L;
			this.mark = -1L;
			this.randomFile = new RandomAccessStream(fileName, mode);
		}

		public DataSource(ByteEncoder fileinfo, string mode)
		{
			this.source = new RecordBuffer.Chunk();
			this.randomFile = null;
			this.source.Bytes = null;
			this.arrayPosition = 0;
			this.source.Origin = null;
			this.source.Offset = 0L;
			this.mark = -1L;
			this.randomFile = new RandomAccessStream(fileinfo, mode);
		}

		public DataSource(byte[] data)
		{
			this.source = new RecordBuffer.Chunk();
			this.randomFile = null;
			this.source.Bytes = null;
			this.arrayPosition = 0;
			this.source.Origin = null;
			this.source.Offset = 0L;
			this.mark = -1L;
			this.source.Bytes = TextCodec3.CopyBytesOrEmpty(data);
		}

		public DataSource(BufferedStreamBase stream)
		{
			this.source = new RecordBuffer.Chunk();
			this.randomFile = null;
			this.source.Bytes = null;
			this.arrayPosition = 0;
			this.source.Origin = null;
			this.source.Offset = 0L;
			this.mark = -1L;
			this.source.Origin = stream;
		}

		public DataSource(RandomAccessStream randomfile)
		{
			this.source = new RecordBuffer.Chunk();
			this.randomFile = null;
			this.source.Bytes = null;
			this.arrayPosition = 0;
			this.source.Origin = null;
			this.source.Offset = 0L;
			this.mark = -1L;
			this.randomFile = randomfile;
		}

		public bool HasRandomFile()
		{
			return this.randomFile != null;
		}

		public RandomAccessStream GetRandomFile()
		{
			if (this.randomFile == null)
			{
				throw new IOException("Not a RandomAccessFile!");
			}
			return this.randomFile;
		}

		/// <summary>
		/// End of input differs by backing: a stream's negative result is passed through without
		/// moving Offset, while the array path throws IOException instead of returning -1.
		/// </summary>
		public int ReadByte()
		{
			int result;
			if (this.randomFile != null)
			{
				result = this.randomFile.ReadByte();
			}
			else
			{
				if (this.source.Origin != null)
				{
					int num = this.source.Origin.ReadByte();
					if (num > -1)
					{
						this.source.Offset += 1L;
					}
					result = num;
				}
				else
				{
					if (this.arrayPosition >= this.source.Bytes.Length)
					{
						throw new IOException("Byte array index out of bounds.");
					}
					result = (int)(this.source.Bytes[this.arrayPosition++] & byte.MaxValue);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the count actually read, or -1 once the array is used up. For the array, count
		/// is clamped to what remains: 10 bytes with arrayPosition 8 and count 5 copies 2 bytes,
		/// returns 2 and leaves arrayPosition at 10, so the next call returns -1.
		/// </summary>
		public int ReadBlock(byte[] buffer, int offset, int count)
		{
			int result;
			if (this.randomFile != null)
			{
				result = this.randomFile.ReadBlock(buffer, offset, count);
			}
			else
			{
				if (this.source.Origin != null)
				{
					int num = this.source.Origin.ReadRange(buffer, offset, count);
					// Only a positive count advances Offset, so an end or error result leaves the
					// reported position unchanged.
					if (num > 0)
					{
						this.source.Offset += (long)num;
					}
					result = num;
				}
				else
				{
					if (this.arrayPosition >= this.source.Bytes.Length)
					{
						result = -1;
					}
					else
					{
						if (count > this.source.Bytes.Length - this.arrayPosition)
						{
							count = this.source.Bytes.Length - this.arrayPosition;
						}
						Array.Copy(this.source.Bytes, this.arrayPosition, buffer, offset, count);
						this.arrayPosition += count;
						result = count;
					}
				}
			}
			return result;
		}

		public int ReadBuffer(byte[] buffer)
		{
			return this.ReadBlock(buffer, 0, buffer.Length);
		}

		public int SkipBytes(int count)
		{
			int result;
			if (this.randomFile != null)
			{
				result = this.randomFile.SkipBytes(count);
			}
			else
			{
				if (this.source.Origin != null)
				{
					// Offset grows by the requested count, not by the number Seek returns, and it
					// is updated before the call.
					this.source.Offset += (long)count;
					result = (int)this.source.Origin.Seek((long)count);
				}
				else
				{
					if (this.arrayPosition >= this.source.Bytes.Length)
					{
						result = -1;
					}
					else
					{
						if (count > this.source.Bytes.Length - this.arrayPosition)
						{
							count = this.source.Bytes.Length - this.arrayPosition;
						}
						this.arrayPosition += count;
						result = count;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes v as one byte to the random file; every other backing throws IOException.
		/// </summary>
		public void SetPosition(int v)
		{
			if (this.randomFile != null)
			{
				this.randomFile.WriteByte(v);
				return;
			}
			throw new IOException();
		}

		public void WriteBytes(byte[] b)
		{
			if (this.randomFile != null)
			{
				this.randomFile.Write(b);
				return;
			}
			throw new IOException();
		}

		public void WriteBlock(byte[] b, int off, int len)
		{
			if (this.randomFile != null)
			{
				this.randomFile.WriteRange(b, off, len);
				return;
			}
			throw new IOException();
		}

		public long GetPosition()
		{
			long result;
			if (this.randomFile != null)
			{
				result = this.randomFile.GetPosition();
			}
			else
			{
				if (this.source.Origin != null)
				{
					result = this.source.Offset;
				}
				else
				{
					result = (long)this.arrayPosition;
				}
			}
			return result;
		}

		public void Seek(long pos)
		{
			if (this.randomFile != null)
			{
				this.randomFile.Seek(pos);
				return;
			}
			if (this.source.Origin != null)
			{
				// The stream is first moved by minus the tracked offset, then by pos, and Offset
				// is then set to pos so GetPosition reports it.
				this.source.Origin.Seek(-this.source.Offset);
				this.source.Origin.Seek(pos);
				this.source.Offset = pos;
				return;
			}
			// A pos equal to the array length is allowed and leaves the source at its end, where
			// ReadNextByte throws and ReadBlock returns -1.
			if (pos < 0L || pos > (long)this.source.Bytes.Length)
			{
				throw new IOException("Array index out of bounds.");
			}
			this.arrayPosition = (int)pos;
		}

		public long Length
		{
			get
			{
				long result;
				if (this.randomFile != null)
				{
					result = this.randomFile.Length;
				}
				else
				{
					if (this.source.Origin != null)
					{
						result = this.source.Offset + this.source.Origin.GetLength();
					}
					else
					{
						result = (long)this.source.Bytes.Length;
					}
				}
				return result;
			}
		}

		public void SetLength(long newLength)
		{
			if (this.randomFile != null)
			{
				this.randomFile.SetLength(newLength);
				return;
			}
			throw new IOException();
		}

		/// <summary>
		/// Closes the random file when there is one; with a stream or array backing the call has no
		/// effect.
		/// </summary>
		public void Flush()
		{
			if (this.randomFile != null)
			{
				this.randomFile.Close();
			}
		}

		/// <summary>
		/// On the stream and array paths, end of input throws IOException, so callers never get an
		/// end marker from those paths.
		/// </summary>
		public byte ReadNextByte()
		{
			byte result;
			if (this.randomFile != null)
			{
				result = this.randomFile.ReadRequiredByte();
			}
			else
			{
				if (this.source.Origin != null)
				{
					int num = this.source.Origin.ReadByte();
					// On end of stream this signals end of input, matching the array path.
					if (num < 0)
					{
						throw new IOException("End of input reached.");
					}
					this.source.Offset += 1L;
					result = (byte)num;
				}
				else
				{
					if (this.arrayPosition == this.source.Bytes.Length)
					{
						throw new IOException("End of input reached.");
					}
					result = this.source.Bytes[this.arrayPosition++];
				}
			}
			return result;
		}
	}
}
