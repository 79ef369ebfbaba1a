/*
 * Decrypts ciphertext pulled from the owner stream and serves the plaintext by byte, by range or
 * by skipping. FillBuffer reads up to 10000 input blocks, holds back the trailing partial or whole
 * block, and runs TransformBlock on the rest. Before each next read, the held tail moves to the
 * front of the buffer. Once only the tail remains, Finish runs TransformFinalBlock on it and sets
 * IsValid, after which reads report end.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class DecryptingStream : BufferedStreamBase
	{
		private ICryptoTransform transform;

		/// <summary>
		/// Stays -1 until the first read, which sends FillBuffer into its first-read branch.
		/// </summary>
		private int tailOffset = -1;

		/// <summary>
		/// Owner is the source stream and Index the input block size. Offset is the read position
		/// in Header, Length the held-back tail size, and IsValid is set once the final block is
		/// done.
		/// </summary>
		private SfxArchiveBuilder.ResourceRecord state;

		public DecryptingStream(BufferedStreamBase s, ICryptoTransform codec)
		{
			this.state.Owner = s;
			this.transform = codec;
			this.state.Index = CryptoBridge.GetInputBlockSize(codec);
			base.Header = new byte[CryptoBridge.GetInputBlockSize(codec) * 10000];
		}

		public void Finish()
		{
			try
			{
				base.Header = this.transform.TransformFinalBlock(base.Header, this.tailOffset, this.state.Length);
				base.Capacity = base.Header.Length;
				this.state.IsValid = true;
			}
			catch (Exception)
			{
				throw new PgpException(2803, "Could not decode message.");
			}
		}

		private void FillBuffer()
		{
			this.state.Offset = (base.Capacity = 0);
			if (this.state.IsValid)
			{
				base.Capacity = -1;
				return;
			}
			if (this.tailOffset > -1)
			{
				System.Buffer.BlockCopy(base.Header, this.tailOffset, base.Header, 0, this.state.Length);
				base.Capacity = this.state.Owner.ReadRange(base.Header, this.state.Length, base.Header.Length - this.state.Length);
				if (base.Capacity < 0)
				{
					base.Capacity = 0;
				}
				base.Capacity += this.state.Length;
				this.state.Length = base.Capacity % this.state.Index;
				if (this.state.Length == 0)
				{
					this.state.Length = this.state.Index;
				}
				this.tailOffset = ((base.Capacity == 0) ? 0 : (base.Capacity - this.state.Length));
			}
			else
			{
				base.Capacity = this.state.Owner.ReadRange(base.Header, 0, base.Header.Length);
				// Worked case with 16-byte blocks: 100 bytes read give a 4-byte tail at 96, while
				// 160 bytes give a whole 16-byte tail at 144. Between one byte and a whole block
				// is held for TransformFinalBlock.
				this.state.Length = base.Capacity % this.state.Index;
				if (this.state.Length == 0)
				{
					this.state.Length = this.state.Index;
				}
				this.tailOffset = base.Capacity - this.state.Length;
			}
			if (base.Capacity > 0 && this.tailOffset > 0)
			{
				// The output holds exactly tailOffset bytes, so copying it back to the front of
				// Header leaves the held tail in place.
				byte[] output = new byte[this.tailOffset];
				try
				{
					base.Capacity = this.transform.TransformBlock(base.Header, 0, this.tailOffset, output, 0);
				}
				catch (Exception exception)
				{
					throw new PgpException(2801, "Unknown crypto error: " + PgpException.Y(exception));
				}
				System.Buffer.BlockCopy(output, 0, base.Header, 0, output.Length);
				// A transform that returned no bytes yet leaves nothing to serve, so the next
				// chunk is read at once.
				if (base.Capacity == 0)
				{
					this.FillBuffer();
					return;
				}
			}
			else
			{
				// Reached when all buffered ciphertext is the tail (tailOffset 0), as after a
				// refill that adds nothing or a first read of one block or less.
				this.Finish();
			}
		}

		public override int ReadByte()
		{
			int result;
			if (this.state.Offset >= base.Capacity)
			{
				this.FillBuffer();
				if (base.Capacity <= 0)
				{
					result = -1;
					return result;
				}
			}
			result = base.Header[this.state.Offset++];
			return result;
		}

		public override int ReadRange(byte[] buf, int off, int n)
		{
			int num = 0;
			while (num < n)
			{
				if (this.state.Offset >= base.Capacity)
				{
					this.FillBuffer();
				}
				if (base.Capacity <= 0)
				{
					break;
				}
				int num2 = Math.Min(n - num, base.Capacity - this.state.Offset);
				System.Buffer.BlockCopy(base.Header, this.state.Offset, buf, off + num, num2);
				num += num2;
				this.state.Offset += num2;
			}
			return (num == 0) ? -1 : num;
		}

		public override int GetLength()
		{
			int num = base.Capacity - this.state.Offset + this.state.Owner.GetLength();
			// Rounds the remaining ciphertext up to a block multiple, adding a whole block if it
			// is already aligned. With 16-byte blocks, both 100 and 96 give 112.
			int num2 = num % CryptoBridge.GetInputBlockSize(this.transform);
			if (num2 > 0)
			{
				num = num - num2 + CryptoBridge.GetInputBlockSize(this.transform);
			}
			else
			{
				num += CryptoBridge.GetInputBlockSize(this.transform);
			}
			int result = (num > 0) ? num : 0;
			return result;
		}

		/// <summary>
		/// Skips decrypted bytes, taking buffered plaintext first, so the cipher chain stays intact.
		/// </summary>
		public override long Seek(long v)
		{
			long result = 0;
			while (result < v)
			{
				if (this.state.Offset >= base.Capacity)
				{
					this.FillBuffer();
					if (base.Capacity <= 0)
					{
						break;
					}
				}
				int num = (int)Math.Min(v - result, (long)(base.Capacity - this.state.Offset));
				this.state.Offset += num;
				result += num;
			}
			return result;
		}

		public override void Close()
		{
			this.state.Owner.Close();
		}
	}
}
