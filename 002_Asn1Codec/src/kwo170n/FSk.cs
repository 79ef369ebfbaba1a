/*
 * Reads AES-encrypted entry data from source. The constructor consumes the salt (its size set by
 * strength) and the 2-byte verifier, derives keys through Fdu and checks the verifier. It then
 * builds an FdZ decryptor from the first key and a hash object n from the second. Reads refill the
 * 16000-byte buffer x in block-sized chunks: the ciphertext is first fed to n, then decrypted in
 * place and served from x[d..r). T is the whole entry length and q counts bytes consumed, header
 * included. The final 10 bytes are a footer compared against the computed hash.
 */
#pragma warning disable 1591

namespace kwo170n
{
	using System;
	using System.IO;
	using System.Security.Cryptography;

	/// <summary>Provides an InputStream which can decrypt encrypted file data through AES.</summary>
	internal sealed class FSk : StreamWrapperBase
	{
		public FSk(StreamWrapperBase source, byte[] password, int strength, long length, Fdu keys)
		{
			try
			{
				this.k = source;
				// N receives the 10-byte authentication footer read after the last block.
				this.N = new byte[10];
				this.i = new ZipAesStrength(strength);
				this.jhs = new byte[this.i.w()];
				source.cY(this.jhs, 0, this.i.w());
				source.cY(this.Q, 0, 2);
				keys.E(password, this.jhs, this.i);
				this.v = keys.J();
				this.p = keys.v();
				byte[] verifier = keys.Q();
				if (!TextByteUtil.Bx(verifier, this.Q))
				{
					throw new CodedException(105, "The password is missing or incorrect.");
				}
				this.h = new FdZ(this.v);
				this.n = new Rki(this.p);
				RSn.x<HashAlgorithm>(this.n, 458, 446);
			}
			catch (CryptographicException)
			{
				throw new CodedException(199, "Error creating keys.");
			}
			this.T = length;
			// q starts past the header, so comparisons against T include it; strength 3 has a
			// 16-byte salt, giving q = 18.
			this.q = (long)this.jhs.Length + 2L;
		}

		/// <summary>
		/// Rounds up to a multiple: (17, 16) gives 32, and (32, 16) stays 32.
		/// </summary>
		private int RoundUp(int value, int blockSize)
		{
			return (value + (blockSize - 1)) / blockSize * blockSize;
		}

		private int FillBuffer(int count)
		{
			// Indexes reset only when every byte of a completely filled buffer has been consumed.
			if (this.d == this.x.Length)
			{
				this.d = 0;
				this.r = 0;
			}
			int start = this.r;
			// Number of decrypted bytes not yet handed out.
			int available = this.r - this.d;
			if (available >= count)
			{
				return count;
			}
			// After the last block no more is read: return what remains, or -1 once it is gone.
			if (this.l)
			{
				if (available > 0)
				{
					return available;
				}
				return -1;
			}
			int toRead = 0;
			bool lastBlock = false;
			// Reads at least 1024 bytes, or enough whole blocks to satisfy count, capped by free
			// space in x. The read stops 10 bytes short of T. Example: T = 1000, q = 18, nothing
			// available; 18 + 10 + 1024 ≥ 1000, so toRead = 972 and this becomes the last block.
			if (this.r < this.x.Length)
			{
				toRead = 1024;
				if (count > toRead + available)
				{
					toRead = this.RoundUp(count - available, this.h.y());
				}
				if (toRead > this.x.Length - this.r)
				{
					toRead = this.x.Length - this.r;
				}
				if (this.q + (long)available + 10L + (long)toRead >= this.T)
				{
					toRead = (int)(this.T - (long)available - 10L - this.q);
					lastBlock = true;
				}
			}
			// The source may return short reads, so loop until all toRead bytes arrive; -1 means
			// the data was truncated.
			while (toRead > 0)
			{
				int read = this.k.cY(this.x, this.r, toRead);
				if (read == -1)
				{
					throw new IOException("Unexpected EOF; AES footer not found.");
				}
				toRead -= read;
				this.r += read;
			}
			int decryptLength = this.r - start;
			if (lastBlock)
			{
				this.l = true;
				// FdZ.a accepts only whole 16-byte blocks, so 972 becomes 976; bytes past r are
				// decrypted but never handed out.
				decryptLength = this.RoundUp(decryptLength, this.h.y());
				for (int index = 0; index < 10; index++)
				{
					int value = this.k.bM();
					if (value == -1)
					{
						throw new IOException("Unexpected end of AES data: could not read footer.");
					}
					this.N[index] = (byte)value;
				}
			}
			try
			{
				// The hash takes the ciphertext before it is decrypted in place, so this must
				// precede h.a.
				ETd.W<HashAlgorithm>(this.n, this.x, start, this.r - start, this.x, start, '\u015E', 347);
				if (lastBlock)
				{
					// Finalizes the hash; only its first N.Length (10) bytes are compared with the
					// footer.
					RYO.l<HashAlgorithm>(this.n, ComponentCore.gfr, 0, 0, '\u0299', 671);
					object computed = EZd.yP((HashAlgorithm)this.n);
					for (int index = 0; index < this.N.Length; index++)
					{
						if (this.N[index] != ((byte[])computed)[index])
						{
							throw new IOException("Authentication code mismatch in AES block.");
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a footer mismatch, surfaces as an IOException carrying
				// CodedException.P's message.
				throw new IOException(CodedException.P(ex));
			}
			this.h.a(this.x, start, decryptLength);
			available = this.r - this.d;
			if (available < count)
			{
				return available;
			}
			return count;
		}

		public override int bM()
		{
			int result;
			if (this.FillBuffer(1) == -1)
			{
				result = -1;
			}
			else
			{
				// q + 10 equal to T means every payload byte has been returned, so report end of
				// data.
				if (this.q + 10L == this.T)
				{
					result = -1;
				}
				else
				{
					this.q += 1L;
					result = (int)this.x[this.d++];
				}
			}
			return result;
		}

		/// <summary>
		/// A zero count returns 0 without reading; near the end fewer than count bytes may come
		/// back.
		/// </summary>
		public override int cY(byte[] buffer, int offset, int count)
		{
			int result;
			if (count == 0)
			{
				result = 0;
			}
			else
			{
				int num = this.FillBuffer(count);
				if (num == -1)
				{
					result = -1;
				}
				else
				{
					RMO.y(this.x, this.d, buffer, offset, num);
					this.d += num;
					this.q += (long)num;
					result = num;
				}
			}
			return result;
		}

		internal const int f = 10;

		internal StreamWrapperBase k;

		internal byte[] jhs = null;

		internal byte[] Q = new byte[2];

		internal byte[] v = null;

		internal byte[] p = null;

		internal FdZ h = null;

		internal ZipAesStrength i = null;

		/// <summary>
		/// 16000 bytes is exactly 1000 AES blocks.
		/// </summary>
		internal byte[] x = new byte[16000];

		internal int d = 0;

		internal int r = 0;

		internal bool l = false;

		/// <summary>
		/// Full entry length: salt, 2-byte verifier, ciphertext and 10-byte footer.
		/// </summary>
		internal long T = 0L;

		internal long q = 0L;

		internal byte[] N = null;

		internal Rki n = null;
	}
}
