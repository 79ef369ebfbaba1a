/*
 * Decrypts bytes pulled from another StreamAdapter in large chunks and hands out the plaintext
 * through ReadByte, ReadBlock and Seek. FillBuffer reads into one buffer, transforms everything
 * but a trailing tail of up to one block, and keeps that tail for the next round. This way the
 * last block reaches TransformFinalBlock in FinishDecoding. Offset and the buffered count share
 * the buffer between refills and reads, and IsReading marks that the final block is done.
 */
using System;
using System.Security.Cryptography;
using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
	internal sealed partial class DecryptingStream : StreamAdapter
	{
		private ByteSource.StreamState state;

		public DecryptingStream(StreamAdapter source, ICryptoTransform transform)
		{
			this.state = new ByteSource.StreamState();
			this.state.E = null;
			this.Transform = null;
			this.InitVector = null;
			this.Offset = 0;
			this.state.cjh = 0;
			this.state.J = 0;
			this.Capacity = -1;
			this.state.K = 0;
			this.IsReading = false;
			this.state.E = source;
			this.Transform = transform;
			this.state.K = CryptoHelper.GetInputBlockSize(transform);
			// The buffer holds 10000 input blocks, and decrypted output is written back into its
			// front.
			this.InitVector = new byte[CryptoHelper.GetInputBlockSize(transform) * 10000];
		}

		public override int ReadByte()
		{
			int num;
			// When the buffer is used up it is refilled; a count of zero or less after the refill
			// means end of data, returned as -1.
			if (this.Offset >= this.state.cjh)
			{
				this.FillBuffer();
				if (!(this.state.cjh <= 0))
				{
					this.Offset++;
					byte[] array = this.InitVector;
					num = array[this.Offset - 1];
				}
				else
				{
					num = -1;
				}
			}
			else
			{
				this.Offset++;
				byte[] array = this.InitVector;
				num = array[this.Offset - 1];
			}
			return num;
		}

		public override int ReadBlock(byte[] buffer, int offset, int size)
		{
			int num = 0;
			while (num < size)
			{
				if (this.Offset >= this.state.cjh)
				{
					this.FillBuffer();
				}
				if (this.state.cjh <= 0)
				{
					break;
				}
				int num2 = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(size - num, this.state.cjh - this.Offset, 212, '\u00E8');
				ArrayCopier2.CopyArray(this.InitVector, this.Offset, buffer, offset + num, num2);
				num += num2;
				this.Offset += num2;
			}
			// Returns -1 rather than 0 when nothing could be read.
			int num3 = (num != 0) ? num : -1;
			return num3;
		}

		public override int ReadLength()
		{
			// The estimate is the remaining plaintext plus the source's length, rounded up to the
			// next block, with one extra block when already aligned: with a block size of 16, 20
			// gives 32 and 32 gives 48.
			int num = this.state.cjh - this.Offset + this.state.E.ReadLength();
			int remainder = num % CryptoHelper.GetInputBlockSize(this.Transform);
			if (remainder > 0)
			{
				num = num - remainder + CryptoHelper.GetInputBlockSize(this.Transform);
			}
			else
			{
				num += CryptoHelper.GetInputBlockSize(this.Transform);
			}
			return (num > 0) ? num : 0;
		}

		/// <summary>
		/// Skips decrypted bytes, taking buffered plaintext first, so the cipher chain stays intact.
		/// </summary>
		public override long Seek(long offset)
		{
			long num = 0;
			while (num < offset)
			{
				if (this.Offset >= this.state.cjh)
				{
					this.FillBuffer();
					if (this.state.cjh <= 0)
					{
						break;
					}
				}
				int num2 = (int)Math.Min(offset - num, (long)(this.state.cjh - this.Offset));
				this.Offset += num2;
				num += num2;
			}
			return num;
		}

		public override void Close()
		{
			this.state.E.Close();
		}

		public void FinishDecoding()
		{
			try
			{
				// Decrypts the held tail, which starts at Capacity; afterwards the next FillBuffer
				// reports end of data.
				this.InitVector = this.Transform.TransformFinalBlock(this.InitVector, this.Capacity, this.state.J);
				this.state.cjh = this.InitVector.Length;
				this.IsReading = true;
			}
			catch (global::System.Exception)
			{
				throw new OpmlException(2803, "Could not decode message.");
			}
		}

		private void FillBuffer()
		{
			this.Offset = 0;
			this.state.cjh = 0;
			if (this.IsReading)
			{
				this.state.cjh = -1;
			}
			else
			{
				if (this.Capacity > -1)
				{
					// The tail held back last time moves to the front, and new data is read in
					// behind it.
					ArrayCopier2.CopyArray(this.InitVector, this.Capacity, this.InitVector, 0, this.state.J);
					this.state.cjh = this.state.E.ReadBlock(this.InitVector, this.state.J, this.InitVector.Length - this.state.J);
					if (this.state.cjh < 0)
					{
						this.state.cjh = 0;
					}
					this.state.cjh += this.state.J;
					// Keeps back the last partial block, or one whole block when aligned: with a
					// block size of 16, 100 bytes keep 4 and transform 96, while 96 bytes keep 16
					// and transform 80.
					this.state.J = this.state.cjh % this.state.K;
					if (this.state.J == 0)
					{
						this.state.J = this.state.K;
					}
					this.Capacity = ((this.state.cjh == 0) ? 0 : (this.state.cjh - this.state.J));
				}
				else
				{
					this.state.cjh = this.state.E.ReadBlock(this.InitVector, 0, this.InitVector.Length);
					this.state.J = this.state.cjh % this.state.K;
					if (this.state.J == 0)
					{
						this.state.J = this.state.K;
					}
					this.Capacity = this.state.cjh - this.state.J;
				}
				// When nothing is left to transform, the held tail is finalized instead.
				if (this.state.cjh > 0 && this.Capacity > 0)
				{
					byte[] output = new byte[this.Capacity];
					try
					{
						this.state.cjh = this.Transform.TransformBlock(this.InitVector, 0, this.Capacity, output, 0);
					}
					catch (global::System.Exception ex)
					{
						throw new OpmlException(2801, "Unknown crypto error: " + OpmlException.GetErrorText(ex));
					}
					// The output covers only the first Capacity bytes, so the held tail after it
					// stays in place.
					ArrayCopier2.CopyArray(output, 0, this.InitVector, 0, output.Length);
					// If the transform returned no bytes, more data is read instead of reporting
					// end of data.
					if (this.state.cjh == 0)
					{
						this.FillBuffer();
					}
				}
				else
				{
					this.FinishDecoding();
				}
			}
		}
	}
}
