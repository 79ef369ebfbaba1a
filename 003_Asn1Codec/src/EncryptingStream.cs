/*
 * Buffers written bytes up to 10000 input blocks and encrypts them into a target stream through an
 * ICryptoTransform. A full buffer is pushed with TransformBlock when more data arrives. Flush or
 * Close push the rest through TransformFinalBlock, then flush or close the target.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class EncryptingStream : BufferedStreamBase
	{
		private BufferedStreamBase target;

		private byte[] buffer;

		private bool closed;

		private ByteArrayStream.Segment segment = new ByteArrayStream.Segment();

		public EncryptingStream(BufferedStreamBase s, ICryptoTransform codec)
		{
			this.segment.Offset = 0;
			this.segment.Count = -1;
			this.closed = false;
			this.target = s;
			this.Decryptor = codec;
			this.buffer = new byte[CryptoBridge.GetInputBlockSize(codec) * 10000];
		}

		public override void Flush()
		{
			this.FlushBuffer(true);
			this.target.Flush();
		}

		public override void Write(int v)
		{
			// The flush happens only when another byte arrives, so a buffer left exactly full at
			// Flush still reaches TransformFinalBlock.
			if (this.ReadCount >= this.buffer.Length)
			{
				this.FlushBuffer(false);
			}
			this.buffer[this.ReadCount++] = (byte)v;
		}

		public override void Write(byte[] buf)
		{
			this.WriteRange(buf, 0, buf.Length);
		}

		public override void WriteRange(byte[] buf, int off, int n)
		{
			int num = 0;
			while (num < n)
			{
				if (this.ReadCount >= this.buffer.Length)
				{
					this.FlushBuffer(false);
				}
				int num2 = Math.Min(n - num, this.buffer.Length - this.ReadCount);
				System.Buffer.BlockCopy(buf, off + num, this.buffer, this.ReadCount, num2);
				num += num2;
				this.ReadCount += num2;
			}
		}

		public void FlushBuffer(bool final)
		{
			// With no buffered bytes nothing is called, so closing without writes emits no final
			// block.
			if (this.ReadCount == 0)
			{
				return;
			}
			try
			{
				// Flush always passes final=true, so any Flush ends the transform output with
				// TransformFinalBlock at that point.
				if (this.ReadCount == this.buffer.Length && !final)
				{
					byte[] array = new byte[CryptoBridge.GetOutputBlockSize(this.Decryptor) * 10000];
					int n = this.Decryptor.TransformBlock(this.buffer, 0, this.ReadCount, array, 0);
					this.target.WriteRange(array, 0, n);
				}
				else
				{
					this.target.Write(this.Decryptor.TransformFinalBlock(this.buffer, 0, this.ReadCount));
				}
			}
			catch (Exception ie)
			{
				throw new PgpException(2801, "Error Encrypting data: " + PgpException.Y(ie));
			}
			this.ReadCount = 0;
		}

		public override void Close()
		{
			this.Flush();
			this.target.Close();
		}
	}
}
