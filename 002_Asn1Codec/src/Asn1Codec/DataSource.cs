/*
 * Gives one read and seek interface over three backends: a random-access file object, a
 * forward-only OutputStream, or an in-memory byte array. Every method tries the file first, then
 * the stream, then the array, and each public constructor sets just one of them. The stream
 * backend keeps no cursor here, so state.Length counts the bytes consumed and serves as the
 * position. The array backend uses state.Position as its cursor.
 */
using System.IO;

namespace Asn1Codec
{
	internal sealed partial class DataSource
	{
		private HttpContextHelper file;

		private OutputStream stream;

		private long mark;

		/// <summary>
		/// Holds the in-memory Buffer and its Position cursor, plus Length, the running count of
		/// bytes consumed from the stream backend.
		/// </summary>
		private SyncStatusTable.SyncEntry.BufferState state;

		private DataSource()
		{
			state = new SyncStatusTable.SyncEntry.BufferState();
			file = null;
			state.Buffer = null;
			state.Position = 0;
			stream = null;
			state.Length = 0L;
			mark = -1L;
		}

		public DataSource(string path, string mode) : this()
		{
			file = new HttpContextHelper(path, mode);
		}

		public DataSource(FileItem item, string mode) : this()
		{
			file = new HttpContextHelper(item, mode);
		}

		public DataSource(byte[] data) : this()
		{
			state.Buffer = PemEncodingHelper.CloneBytes(data);
		}

		public DataSource(OutputStream input) : this()
		{
			stream = input;
		}

		public DataSource(HttpContextHelper randomAccessFile) : this()
		{
			file = randomAccessFile;
		}

		public bool IsRandomAccess()
		{
			return file != null;
		}

		public HttpContextHelper GetRandomAccessFile()
		{
			if (file == null)
			{
				throw new IOException("Not a RandomAccessFile!");
			}
			return file;
		}

		/// <summary>
		/// Returns 0..255 by masking the byte. At end, the stream backend returns a negative value
		/// that is not counted, while the array backend throws rather than returning -1.
		/// </summary>
		public int ReadByte()
		{
			if (file != null)
			{
				return file.t();
			}
			if (stream != null)
			{
				int value = stream.u();
				if (value > -1)
				{
					state.Length += 1L;
				}
				return value;
			}
			if (state.Position >= state.Buffer.Length)
			{
				throw new IOException("Byte array index out of bounds.");
			}
			return state.Buffer[state.Position++] & 0xFF;
		}

		/// <summary>
		/// For the array backend the count is clamped to what remains. With a 10-byte buffer at
		/// Position 7 and count 5, three bytes are copied and Position becomes 10. The next call
		/// then returns -1.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (file != null)
			{
				return file.j(buffer, offset, count);
			}
			if (stream != null)
			{
				int read = stream.n(buffer, offset, count);
				if (read > 0)
				{
					state.Length += read;
				}
				return read;
			}
			if (state.Position >= state.Buffer.Length)
			{
				return -1;
			}
			if (count > state.Buffer.Length - state.Position)
			{
				count = state.Buffer.Length - state.Position;
			}
			Clock.c(state.Buffer, state.Position, buffer, offset, count);
			state.Position += count;
			return count;
		}

		public int ReadAll(byte[] buffer)
		{
			return Read(buffer, 0, buffer.Length);
		}

		public int Skip(int count)
		{
			if (file != null)
			{
				return file.R(count);
			}
			if (stream != null)
			{
				state.Length += count;
				return (int)stream.A((long)count);
			}
			if (state.Position >= state.Buffer.Length)
			{
				return -1;
			}
			if (count > state.Buffer.Length - state.Position)
			{
				count = state.Buffer.Length - state.Position;
			}
			state.Position += count;
			return count;
		}

		/// <summary>
		/// Truncate, WriteBytes, Write and SetLength need the file backend and throw IOException
		/// for the stream and array backends.
		/// </summary>
		public void Truncate(int size)
		{
			if (file == null)
			{
				throw new IOException();
			}
			file.p(size);
		}

		public void WriteBytes(byte[] data)
		{
			if (file == null)
			{
				throw new IOException();
			}
			file.l(data);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			if (file == null)
			{
				throw new IOException();
			}
			file.J(buffer, offset, count);
		}

		public long GetPosition()
		{
			if (file != null)
			{
				return file.M();
			}
			if (stream != null)
			{
				return state.Length;
			}
			return state.Position;
		}

		/// <summary>
		/// Stream example: after 100 counted bytes, SetPosition(40) passes -100 and then 40 to A
		/// and sets the count to 40. The array backend accepts 0 through Buffer.Length inclusive,
		/// where Buffer.Length places the cursor at the end.
		/// </summary>
		public void SetPosition(long position)
		{
			if (file != null)
			{
				file.T(position);
			}
			else if (stream != null)
			{
				stream.A(-state.Length);
				stream.A(position);
				state.Length = position;
			}
			else
			{
				if (position < 0L || position > state.Buffer.Length)
				{
					throw new IOException("Array index out of bounds.");
				}
				state.Position = (int)position;
			}
		}

		public long Length
		{
			get
			{
				if (file != null)
				{
					return file.c_;
				}
				if (stream != null)
				{
					// For the stream backend, the length is the bytes already consumed plus
					// whatever stream.j() reports.
					return state.Length + stream.j();
				}
				return state.Buffer.Length;
			}
		}

		public void SetLength(long length)
		{
			if (file == null)
			{
				throw new IOException();
			}
			file.H(length);
		}

		public void Flush()
		{
			if (file != null)
			{
				file.c();
			}
		}

		/// <summary>
		/// Unlike ReadByte, this returns a raw byte. A stream at end throws instead of returning
		/// a value.
		/// </summary>
		public byte ReadRawByte()
		{
			if (file != null)
			{
				return file.r();
			}
			if (stream != null)
			{
				int value = stream.u();
				if (value < 0)
				{
					throw new EndOfStreamException("End of input reached.");
				}
				state.Length += 1L;
				return (byte)value;
			}
			// The check uses == rather than >=, so it relies on Position never passing
			// Buffer.Length. Read and Skip clamp to keep that true, and SetPosition rejects larger
			// values.
			if (state.Position == state.Buffer.Length)
			{
				throw new IOException("End of input reached.");
			}
			return state.Buffer[state.Position++];
		}

		internal static bool ReaderHasRows<T0>(T0 reader, char key, short seed) where T0 : System.Data.Common.DbDataReader
		{
			return reader.HasRows;
		}
	}
}
