/*
 * Presents one readable, seekable byte source over a random-access file, a wrapped stream or an
 * in-memory byte array, chosen by the constructor used. Each method checks file first, then the
 * stream in state.P, then the array in state.t with its read index state.f. For the stream,
 * state.W counts the bytes consumed since wrapping and serves as the position. Writing and
 * SetLength work only with a file; the other backings throw IOException.
 */
using System;

namespace kwo170n
{
	internal sealed class ZipSource
	{
		private Rja file;

		private npw.p state;

		public ZipSource(string path, string mode)
		{
			state = new npw.p();
			file = null;
			state.t = null;
			state.f = 0;
			state.P = default(StreamWrapperBase);
			state.W = 0L;
			state.D = -1L;
			file = new Rja(path, mode);
		}

		public ZipSource(RMM source, string mode)
		{
			state = new npw.p();
			file = null;
			state.t = null;
			state.f = 0;
			state.P = default(StreamWrapperBase);
			state.W = 0L;
			state.D = -1L;
			file = new Rja(source, mode);
		}

		public ZipSource(byte[] data)
		{
			state = new npw.p();
			file = null;
			state.t = null;
			state.f = 0;
			state.P = default(StreamWrapperBase);
			state.W = 0L;
			state.D = -1L;
			state.t = TextByteUtil.J(data);
		}

		public ZipSource(StreamWrapperBase stream)
		{
			state = new npw.p();
			file = null;
			state.t = null;
			state.f = 0;
			state.P = default(StreamWrapperBase);
			state.W = 0L;
			state.D = -1L;
			state.P = stream;
		}

		public ZipSource(Rja randomAccessFile)
		{
			state = new npw.p();
			file = null;
			state.t = null;
			state.f = 0;
			state.P = default(StreamWrapperBase);
			state.W = 0L;
			state.D = -1L;
			file = randomAccessFile;
		}

		public bool IsFile()
		{
			bool result = file != null;
			return result;
		}

		public Rja GetFile()
		{
			if (file == null)
			{
				throw new System.IO.IOException("Not a RandomAccessFile!");
			}
			return file;
		}

		/// <summary>
		/// At the end of input, the stream returns -1 without changing W, while the array throws.
		/// Read and Skip return -1 for the array in the same case.
		/// </summary>
		public int ReadByte()
		{
			if (file != null)
			{
				return file.y();
			}
			if (state.P != null)
			{
				int value = state.P.bM();
				if (value > -1)
				{
					state.W++;
				}
				return value;
			}
			if (state.f >= state.t.Length)
			{
				throw new System.IO.IOException("Byte array index out of bounds.");
			}
			int index = state.f;
			state.f = index + 1;
			return state.t[index] & 0xFF;
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			if (file != null)
			{
				return file.cd(buffer, offset, count);
			}
			if (state.P != null)
			{
				int read = state.P.cY(buffer, offset, count);
				if (read > 0)
				{
					state.W += read;
				}
				return read;
			}
			if (state.f >= state.t.Length)
			{
				return -1;
			}
			// The count is clamped to what remains. For example, with length 10, index 8 and count
			// 5, 2 bytes are copied and 2 is returned, and the next call returns -1.
			if (count > state.t.Length - state.f)
			{
				count = state.t.Length - state.f;
			}
			RMO.y(state.t, state.f, buffer, offset, count);
			state.f += count;
			return count;
		}

		public int Read(byte[] buffer)
		{
			return Read(buffer, 0, buffer.Length);
		}

		public int Skip(int count)
		{
			if (file != null)
			{
				return file.g(count);
			}
			if (state.P != null)
			{
				state.W += count;
				return (int)state.P.jI(count);
			}
			if (state.f >= state.t.Length)
			{
				return -1;
			}
			if (count > state.t.Length - state.f)
			{
				count = state.t.Length - state.f;
			}
			state.f += count;
			return count;
		}

		public void WriteByte(int value)
		{
			if (file != null)
			{
				file.S(value);
				return;
			}
			throw new System.IO.IOException();
		}

		public void Write(byte[] buffer)
		{
			if (file != null)
			{
				file.v(buffer);
				return;
			}
			throw new System.IO.IOException();
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			if (file != null)
			{
				file.S(buffer, offset, count);
				return;
			}
			throw new System.IO.IOException();
		}

		public long GetPosition()
		{
			if (file != null)
			{
				return file.D();
			}
			if (state.P != null)
			{
				return state.W;
			}
			return state.f;
		}

		/// <summary>
		/// For the stream, the source moves back by W and then forward by position, so positions
		/// are measured from where the stream stood when it was wrapped. For the array, position
		/// may equal the length, which leaves the next read at end of input.
		/// </summary>
		public void Seek(long position)
		{
			if (file != null)
			{
				file.u(position);
				return;
			}
			if (state.P != null)
			{
				long rewound = state.P.jI(-state.W);
				state.P.jI(position);
				state.W = position;
				return;
			}
			if (position < 0 || position > state.t.Length)
			{
				throw new System.IO.IOException("Array index out of bounds.");
			}
			state.f = (int)position;
		}

		public long Length
		{
			get
			{
				if (file != null)
				{
					return file.f;
				}
				if (state.P != null)
				{
					// The stream's length is the bytes counted so far plus the value from P.bh().
					return state.W + state.P.bh();
				}
				return state.t.Length;
			}
		}

		public void SetLength(long length)
		{
			if (file != null)
			{
				file.X(length);
				return;
			}
			throw new System.IO.IOException();
		}

		/// <summary>
		/// Only a file backing is acted on; stream and array backings are left as they are.
		/// </summary>
		public void Close()
		{
			if (file != null)
			{
				file.r();
			}
		}

		public byte ReadRawByte()
		{
			if (file != null)
			{
				return file.C();
			}
			if (state.P != null)
			{
				int value = state.P.bM();
				if (value > -1)
				{
					state.W++;
				}
				// At end of stream this throws, as the array source does at its end.
				if (value < 0)
				{
					throw new System.IO.IOException("End of input reached.");
				}
				return (byte)value;
			}
			// An index equal to the length means end of input, and this method throws there,
			// whereas Read returns -1.
			if (state.f == state.t.Length)
			{
				throw new System.IO.IOException("End of input reached.");
			}
			int index = state.f;
			state.f = index + 1;
			return state.t[index];
		}
	}
}
