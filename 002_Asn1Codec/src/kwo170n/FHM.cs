using System;

namespace kwo170n
{
	
	// Output filter that encrypts entry data with WinZip AES encryption
	// and appends the authentication code.
	internal sealed class FHM : IArchiveOutput
	{
		public const int h = 16;
		
		private void  InitializeKeys(int mode, byte[] password, Fdu keys)
		{
			keys.D(password, new ZipAesStrength(mode));
			// Salt, encryption key, MAC key and verification bytes all come from the one key
			// derivation and must stay in this order.
			k = keys.X();
			x = keys.J();
			y = keys.v();
			F = keys.Q();
			try
			{
				jod = new FdZ(x);
				joe = new Rki(y);
				RSn.x<System.Security.Cryptography.HashAlgorithm>(joe, 151, 227);
			}
			catch (Exception ex)
			{
				throw new System.IO.IOException(CodedException.P(ex));
			}
		}
		
		internal IArchiveOutput L = null;
		
		internal byte[] x = null;
		
		internal byte[] y = null;
		
		internal byte[] k = null;
		
		internal byte[] F = null;
		
		internal FdZ jod = null;
		
		internal Rki joe = null;
		
		// Number of header and trailer bytes added to the entry.
		internal int b = 0;
		// This is true if the end has been reached.
		internal bool outputFinished = false;
		
		// Holds bytes until a full 16-byte block is available.
		internal byte[] s = new byte[16];
		
		// Number of bytes held in s.
		internal int heldByteCount = 0;
		public FHM(IArchiveOutput output, int mode, byte[] password, Fdu keys)
		{
			this.L = output;

			try
			{
				InitializeKeys(mode, password, keys);
			}
			catch (Exception ex)
			{
				throw new System.IO.IOException(CodedException.P(ex));
			}
			
			// need to write out the salt and the password verification to the output stream.
			output.YU(this.k, 0, this.k.Length);
			output.YU(F, 0, F.Length);
			
			// Salt and verification bytes come before the encrypted data and are part of the
			// entry's compressed size.
			b += this.k.Length + F.Length;
		}
		
		public int K()
		{
			int value = b;
			return value;
		}

		public void zj(bool value)
		{
		}
		
		// Encrypts the data and feeds it into the authentication code before writing it.
		public void YU(byte[] buffer, int offset, int count)
		{
			
			if (outputFinished)
			{
				throw new System.IO.IOException("Zip AES output was already finished.");
			}
			
			try
			{
				// Topping up a partly filled block first keeps each block boundary in the same
				// place however the caller splits its writes.
				if (heldByteCount > 0)
				{
					int free = 0;
					free = 16 - heldByteCount;
					if (count < free)
					{
						free = count;
					}
					RMO.y(buffer, offset, s, heldByteCount, free);
					heldByteCount += free;
					if (heldByteCount == 16)
					{
						jod.T(s);
						byte[] macOutput = new byte[s.Length];
						ETd.W<System.Security.Cryptography.HashAlgorithm>(joe, s, 0, s.Length, macOutput, 0, 'Ǧ', 483);
						L.YU(s, 0, 16);
						heldByteCount = 0;
					}
					offset += free;
					count -= free;
				}
				
				if (count > 0)
				{
					// Only whole 16-byte blocks are encrypted now. For example, count 37 gives 32
					// bytes written and 5 held in s.
					int blockBytes = count - (count % 16);
					
					if (blockBytes > 0)
					{
						byte[] blocks = (byte[]) TextByteUtil.S(buffer, offset, blockBytes);
						jod.T(blocks);
						ETd.W<System.Security.Cryptography.HashAlgorithm>(joe, blocks, 0, blocks.Length, blocks, 0, 'ʃ', 646);
						L.YU(blocks, 0, blocks.Length);
					}
					
					// Copy the remainder over.
					RMO.y(buffer, offset + blockBytes, s, 0, count % 16);
					heldByteCount = count % 16;
				}
			}
			catch (Exception ex)
			{
				throw new System.IO.IOException(CodedException.P(ex));
			}
		}
		
		public void zb(int value)
		{
			YU(new byte[]{(byte) value}, 0, 1);
		}
		
		public IArchiveOutput u()
		{
			object result;

			if (outputFinished == false)
			{
				this.Finish();
			}
			result = (IArchiveOutput)L;
			return result as IArchiveOutput;
		}
		
		private void  Finish()
		{
			try
			{
				// The last partial block is encrypted as a full block, but only heldByteCount bytes are
				// written and added to the MAC.
				if (heldByteCount > 0)
				{
					jod.T(s);
					ETd.W<System.Security.Cryptography.HashAlgorithm>(joe, s, 0, heldByteCount, s, 0, 'ą', 256);
					L.YU(s, 0, heldByteCount);
				}
				RYO.l<System.Security.Cryptography.HashAlgorithm>(joe, ComponentCore.gfr, 0, 0, 'ł', 324);
				byte[] mac = (byte[]) EZd.yP((System.Security.Cryptography.HashAlgorithm) joe);
				// Only the first 10 bytes of the MAC are stored.
				L.YU(mac, 0, 10);
				b += 10;
				outputFinished = true;
			}
			catch (Exception ex)
			{
				throw new System.IO.IOException(CodedException.P(ex));
			}
		}
		
		public void zq()
		{
			if (outputFinished == false)
			{
				Finish();
				return ;
			}
			
			// Calling this a second time is an error, while u() does nothing after the stream has
			// finished.
			throw new System.IO.IOException("Zip AES output was already finished.");
		}
		public void zG()
		{
			L.zG();
		}
		public void zs(string name)
		{
			throw new System.IO.IOException("Not supported.");
		}
		
		public bool zh(string name)
		{
			throw new System.IO.IOException("Not supported.");
		}
		public void zd()
		{
			throw new System.IO.IOException("Not supported.");
		}
		public bool zj()
		{
			bool value = false;
			return value;
		}
	}
}
