/*
 * Encrypts written bytes into a chained StreamAdapter, collecting them first in a buffer of 10000
 * input blocks. A full buffer goes through TransformBlock and the cipher keeps running. A partial
 * buffer, or any Flush or Close, goes through TransformFinalBlock and ends the cipher stream, so
 * Flush belongs only at the end of the data.
 */
using System;
using System.Security.Cryptography;
using System.Data.Common;

namespace Asn1Codec
{
	internal sealed partial class EncryptingStream : StreamAdapter
	{
		private VerificationResult.TransformState cipher;

		public EncryptingStream(StreamAdapter target, ICryptoTransform transform)
		{
			this.cipher = new VerificationResult.TransformState();
			this.Chained = null;
			this.cipher.q = null;
			this.Scratch = null;
			this.Pending = 0;
			this.cipher.A = 0;
			this.Counter = 0;
			this.cipher.g = false;
			this.Chained = target;
			this.cipher.q = transform;
			this.Scratch = new byte[CryptoHelper.GetInputBlockSize(transform) * 10000];
		}

		public override void WriteByte(int value)
		{
			if (this.Pending >= this.Scratch.Length)
			{
				this.FlushBuffer(false);
			}
			byte[] array = this.Scratch;
			int num;
			this.Pending = (num = this.Pending) + 1;
			array[num] = (byte)value;
		}

		public override void WriteBytes(byte[] buffer)
		{
			this.WriteRange(buffer, 0, buffer.Length);
		}

		public override void WriteRange(byte[] buf, int offset, int size)
		{
			int num = 0;
			while (num < size)
			{
				if (this.Pending >= this.Scratch.Length)
				{
					this.FlushBuffer(false);
				}
				int num2 = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(size - num, this.Scratch.Length - this.Pending, 369, '\u014D');
				ArrayCopier2.CopyArray(buf, offset + num, this.Scratch, this.Pending, num2);
				num += num2;
				this.Pending += num2;
			}
		}

		/// <summary>
		/// Only a full buffer passed with final set to false keeps the cipher open; a partial
		/// buffer is finalized either way. Pending is reset only after a successful write.
		/// </summary>
		public void FlushBuffer(bool final)
		{
			if (this.Pending != 0)
			{
				try
				{
					if (this.Pending != this.Scratch.Length || final)
					{
						this.Chained.WriteBytes(this.cipher.q.TransformFinalBlock(this.Scratch, 0, this.Pending));
					}
					else
					{
						byte[] array = new byte[CryptoHelper.GetOutputBlockSize(this.cipher.q) * 10000];
						int num = this.cipher.q.TransformBlock(this.Scratch, 0, this.Pending, array, 0);
						this.Chained.WriteRange(array, 0, num);
					}
				}
				catch (global::System.Exception ex)
				{
					throw new OpmlException(2801, "Error Encrypting data: " + OpmlException.GetErrorText(ex));
				}
				this.Pending = 0;
			}
		}

		public override void Close()
		{
			this.Flush();
			this.Chained.Close();
		}

		public override void Flush()
		{
			this.FlushBuffer(true);
			this.Chained.Flush();
		}
	}
}
