/*
 * Buffers reads from another StreamAdapter in 4096-byte blocks and lets callers push bytes back so
 * they are read again before anything else. cursor.b is the next index to read and cursor.s is the
 * end of valid data in buffer. When b reaches s, Refill must fetch more, and s left at 0 after a
 * refill marks the end.
 */
using System;
using System.IO;
namespace Asn1Codec
{
	internal sealed class PushbackBuffer : StreamAdapter
	{
		private const int BufferSize = 4096;
		private byte[] buffer;
		private SessionClient.CursorState cursor;
		public PushbackBuffer(StreamAdapter n)
		{
			this.buffer = new byte[PushbackBuffer.BufferSize];
			this.cursor.b = 0;
			this.cursor.s = 0;
			this.cursor.Q = (StreamAdapter)null;
			this.cursor.Q = n;
		}
		public override int ReadLength()
		{
			int num = this.cursor.s - this.cursor.b + this.cursor.Q.ReadLength();
			return (num > 0) ? num : 0;
		}
		public override int ReadBlock(byte[] n, int o, int v)
		{
			int num = 0;
			while (num < v)
			{
				if (this.cursor.b >= this.cursor.s)
				{
					this.Refill();
					// At the end ReadBlock returns what it has, or -1 if nothing was read, whereas
					// ReadByte throws IOException.
					if (this.cursor.s == 0)
					{
						return (num == 0) ? -1 : num;
					}
				}
				int num2 = v - num;
				if (this.cursor.s - this.cursor.b < num2)
				{
					num2 = this.cursor.s - this.cursor.b;
				}
				Array.Copy(this.buffer, this.cursor.b, n, o, num2);
				this.cursor.b += num2;
				o += num2;
				num += num2;
			}
			return num;
		}
		public override int Read(byte[] n)
		{
			return this.ReadBlock(n, 0, n.Length);
		}
		public override int ReadByte()
		{
			int num;
			if (this.cursor.b >= this.cursor.s)
			{
				this.Refill();
				if (this.cursor.s == 0)
				{
					throw new IOException("No more data.");
				}
			}
			num = (int)this.buffer[this.cursor.b++];
			return num;
		}
		public override void Close()
		{
			this.cursor.Q.Close();
		}
		public void Unread(byte[] n)
		{
			// Pushed-back bytes go in front of the unread remainder in a buffer of at least 4096
			// bytes. For example, 50 bytes with b=100 and s=300 give b=0 and s=250.
			int num = n.Length + this.cursor.s - this.cursor.b;
			byte[] array = new byte[(num > PushbackBuffer.BufferSize) ? num : PushbackBuffer.BufferSize];
			Array.Copy(n, 0, array, 0, n.Length);
			Array.Copy(this.buffer, this.cursor.b, array, n.Length, this.cursor.s - this.cursor.b);
			this.buffer = array;
			this.cursor.b = 0;
			this.cursor.s = num;
		}
		private void Refill()
		{
			this.cursor.s = (this.cursor.b = 0);
			this.cursor.s = this.cursor.Q.ReadBlock(this.buffer, this.cursor.b, PushbackBuffer.BufferSize);
			if (this.cursor.s < 0)
			{
				this.cursor.s = 0;
			}
		}
		internal sealed class PushbackCursorHolder
		{
			internal PushbackSource source;
			internal PushbackCursorHolder()
			{
			}
		}
	}
}
