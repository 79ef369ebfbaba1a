/*
 * Puts a 64 KB read-ahead buffer in front of another BufferedStreamBase. Each read refills Buffer
 * from the inner stream only after BufferOffset has reached BufferLength, and then serves bytes
 * from the buffer. A refill that returns -1 or 0 marks the end of data. Close and length queries
 * are passed on to the inner stream.
 */
using System;
using System.Globalization;
using System.Net.Sockets;

namespace Asn1Codec
{

	internal sealed class BufferedStreamReader : BufferedStreamBase
	{
		/// <summary>
		/// The base default constructor runs first and gives this object its own MemoryStream, but
		/// reads and Close go through inner.
		/// </summary>
		public BufferedStreamReader(BufferedStreamBase s)
		{
			this.inner = null;
			this.Buffer = new byte[65536];
			this.BufferLength = 0;
			this.BufferOffset = 0;
			this.inner = s;
		}

		public bool HasBuffered()
		{
			bool flag = this.BufferOffset < this.BufferLength;
			if (!flag)
			{
				// The buffer is refilled only when it is drained, so repeated calls neither skip
				// nor lose bytes. The method returns false at end of data.
				this.BufferLength = this.inner.Read(this.Buffer);
				this.BufferOffset = 0;
			}
			bool result = this.BufferOffset < this.BufferLength;
			return result;
		}

		public override int GetLength()
		{
			// Bytes already pulled into Buffer are not counted, so after a refill this reports
			// less than the reader can still return.
			int result = this.inner.GetLength();
			return result;
		}

		public override int ReadByte()
		{
			int result;
			bool flag = this.BufferOffset < this.BufferLength;
			if (!flag)
			{
				this.BufferLength = this.inner.Read(this.Buffer);
				this.BufferOffset = 0;
			}
			bool flag2 = this.BufferLength <= 0;
			if (flag2)
			{
				// At end of data this returns whatever the inner Read gave, which is -1 when inner
				// is a plain BufferedStreamBase.
				result = this.BufferLength;
			}
			else
			{
				result = this.Buffer[this.BufferOffset++];
			}
			return result;
		}

		public override int Read(byte[] buf)
		{
			int result = this.ReadRange(buf, 0, buf.Length);
			return result;
		}

		public override int ReadRange(byte[] buf, int index, int count)
		{
			int totalRead = 0;
			while (totalRead < count)
			{
				bool flag = this.BufferOffset < this.BufferLength;
				if (!flag)
				{
					this.BufferLength = this.inner.Read(this.Buffer);
					this.BufferOffset = 0;
				}
				bool flag2 = this.BufferLength <= 0;
				if (flag2)
				{
					// A partial read returns its count. The method returns -1 only when nothing
					// was copied during this call.
					return (totalRead == 0) ? (-1) : totalRead;
				}
				// n is computed from the bytes left in Buffer and the bytes still wanted. The
				// buffer offset, the target index and the total all advance by n, so the loop
				// keeps reading across refills until count bytes are copied.
				int n = ClampHelper.d(this.BufferLength - this.BufferOffset, count - totalRead, 'Ϟ', 1015);
				ArrayCopier.F(this.Buffer, this.BufferOffset, buf, index, n);
				this.BufferOffset += n;
				index += n;
				totalRead += n;
			}
			return totalRead;
		}

		public override void Close()
		{
			this.inner.Close();
		}

		internal static string ToLowerWithCulture<T0, T1>(T0 text, T1 culture, short unused, char unused1) where T0 : class where T1 : CultureInfo
		{
			return ((string)(object)text).ToLower(culture);
		}

		internal static void CompleteConnect<T0, T1>(T1 socket, T0 result, int unused, int unused1) where T0 : IAsyncResult where T1 : Socket
		{
			socket.EndConnect(result);
		}

		private BufferedStreamBase inner;
	}
}
