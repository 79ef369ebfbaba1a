/*
 * Decrypts bytes read from a wrapped stream. FillBuffer decrypts the raw data with TransformBlock,
 * except for a held-back tail that y() passes to TransformFinalBlock once the source runs dry;
 * state.j then makes the next refill report end of data. bM, cY and jI consume state.S between
 * read index D and count A, and refill when D reaches A.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RwR : StreamWrapperBase
	{
		private StreamWrapperBase source;
		private int blockSize;
		private nFg.K state;

		public RwR(StreamWrapperBase input, ICryptoTransform transform)
		{
			this.source = null;
			state.R = null as ICryptoTransform;
			state.S = null as byte[];
			state.D = 0;
			state.A = 0;
			state.k = 0;
			state.c = -1;
			blockSize = 0;
			state.j = false;
			this.source = input;
			state.R = (ICryptoTransform)transform;
			blockSize = EZd.yk(transform);
			state.S = new byte[EZd.yk(transform) * 10000];
		}

		public void y()
		{
			try
			{
				this.state.S = this.state.R.TransformFinalBlock(this.state.S, this.state.c, this.state.k) as byte[];
				this.state.A = this.state.S.Length;
				this.state.j = true;
			}
			catch (Exception)
			{
				throw new CodedException(2803, "Could not decode message.");
			}
		}

		/// <summary>
		/// The held-back tail is k bytes long, starts at c and is 1 to blockSize bytes. With
		/// blockSize 16, a first read of 100 bytes gives k = 4 and c = 96, so 96 bytes are
		/// decrypted. The next call moves those 4 bytes to the front and reads after them. A read
		/// of nothing then leaves c = 0, which sends the 4 bytes to y().
		/// </summary>
		private void FillBuffer()
		{
			this.state.D = (this.state.A = 0);
			if (this.state.j)
			{
				this.state.A = -1;
			}
			else
			{
				if (this.state.c > -1)
				{
					System.Array.Copy(this.state.S, this.state.c, this.state.S, 0, this.state.k);
					this.state.A = this.source.cY(this.state.S, this.state.k, this.state.S.Length - this.state.k);
					if (this.state.A < 0)
					{
						this.state.A = 0;
					}
					this.state.A += this.state.k;
					this.state.k = this.state.A % blockSize;
					if (this.state.k == 0)
					{
						this.state.k = blockSize;
					}
					this.state.c = ((this.state.A == 0) ? 0 : (this.state.A - this.state.k));
				}
				else
				{
					this.state.A = this.source.cY(this.state.S, 0, this.state.S.Length);
					// A read that ends on a block boundary still holds back one whole block: 96
					// bytes give k = 16 and c = 80.
					this.state.k = this.state.A % blockSize;
					if (this.state.k == 0)
					{
						this.state.k = blockSize;
					}
					this.state.c = this.state.A - this.state.k;
				}
				if (this.state.A > 0 && this.state.c > 0)
				{
					byte[] decoded = new byte[this.state.c];
					try
					{
						this.state.A = this.state.R.TransformBlock(this.state.S, 0, this.state.c, decoded, 0);
					}
					catch (Exception ex)
					{
						throw new CodedException(2801, "Unknown crypto error: " + CodedException.P(ex));
					}
					System.Array.Copy(decoded, 0, this.state.S, 0, decoded.Length);
					// TransformBlock can produce no output for a chunk, so the method refills
					// again instead of leaving A = 0, which callers treat as end of data.
					if (this.state.A == 0)
					{
						this.FillBuffer();
					}
				}
				else
				{
					this.y();
				}
			}
		}

		public override int bM()
		{
			if (this.state.D >= this.state.A)
			{
				this.FillBuffer();
				if (this.state.A <= 0)
				{
					return -1;
				}
			}
			byte[] buffer = this.state.S;
			int index = this.state.D;
			this.state.D = index + 1;
			return buffer[index];
		}

		public override int cY(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				if (this.state.D >= this.state.A)
				{
					this.FillBuffer();
				}
				if (this.state.A <= 0)
				{
					break;
				}
				int chunk = MathMinProxy.j(count - total, this.state.A - this.state.D, 996, 918);
				System.Array.Copy(this.state.S, this.state.D, buffer, offset + total, chunk);
				total += chunk;
				this.state.D += chunk;
			}
			int result = (total == 0) ? -1 : total;
			return result;
		}

		public override int bh()
		{
			// Buffered plus source bytes are rounded up to the next multiple of the block size,
			// and a whole block is added when the sum is already a multiple: 20 with size 16 gives
			// 32, and 32 gives 48.
			int available = this.state.A - this.state.D + this.source.bh();
			int remainder = available % EZd.yk(this.state.R);
			if (remainder > 0)
			{
				available = available - remainder + EZd.yk(this.state.R);
			}
			else
			{
				available += EZd.yk(this.state.R);
			}
			int result = (available > 0) ? available : 0;
			return result;
		}

		public override long jI(long n)
		{
			long result = 0;
			while (result < n)
			{
				if (this.state.D >= this.state.A)
				{
					this.FillBuffer();
					if (this.state.A <= 0)
					{
						break;
					}
				}
				int chunk = (int)Math.Min(n - result, (long)(this.state.A - this.state.D));
				this.state.D += chunk;
				result += chunk;
			}
			return result;
		}

		public override void bF()
		{
			this.source.bF();
		}
	}
}
