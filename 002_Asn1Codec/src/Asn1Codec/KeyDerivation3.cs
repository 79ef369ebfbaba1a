/*
 * Derives d key bytes from password, salt and iteration count in 20-byte blocks. Each block starts
 * from the salt plus a four-byte block number, runs iterations rounds of an HmacSha1 keyed with
 * the password through ConnectionOptions6.V, and XORs each round's output into the block.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class KeyDerivation3
	{
		internal byte[] password = null;
		internal byte[] salt = null;
		internal int iterations = 0;

		public KeyDerivation3()
		{
			
		}
		public KeyDerivation3(byte[] d, byte[] e, int f)
		{
			password = d;
			salt = e;
			iterations = f;
		}
		public void SetPassword(byte[] d)
		{
			password = d;
		}
		public void SetSalt(byte[] d)
		{
			salt = d;
		}
		public void SetIterations(int d)
		{
			iterations = d;
		}
		private byte[] ComputeHmac(byte[] d, byte[] e)
		{
			return ConnectionOptions6.V<HashAlgorithm>(new HmacSha1(d), e, '\u001F', '4');
		}
		private byte[] ComputeBlock(byte[] d, byte[] e, int f)
		{
			// Only the last of the four appended bytes holds the block number, as its low eight
			// bits; the other three stay zero.
			byte[] L = new byte[e.Length + 4];
			Buffer.BlockCopy(e, 0, L, 0, e.Length);
			L[e.Length + 3] = (byte)f;
			byte[] b = L;
			byte[] N = new byte[20];
			for (int D = 1; D <= iterations; D++)
			{
				b = ComputeHmac(d, b);
				for (int X = 0; X < b.Length; X++)
				{
					N[X] ^= b[X];
				}
			}
			return N;
		}
		public byte[] DeriveBytes(int d)
		{
			int F = 20;
			// The block count is the ceiling of d/20, and the last block is cut to fit: d = 32
			// gives e = 2, Y = 8, N = 12, so 20 + 12 bytes are copied.
			int e = 1 + (d - 1) / F;
			int Y = F * e - d;
			int N = F - Y;
			byte[] D = new byte[d];
			for (int E = 0; E < e; E++)
			{
				byte[] L = ComputeBlock(password, salt, E + 1);
				int b = F;
				if (E + 1 == e)
				{
					b = N;
				}
				Buffer.BlockCopy(L, 0, D, 20 * E, b);
			}
			return D;
		}
		internal sealed class DerivationState
		{
			internal int blockIndex;
			internal XPathNode keyInfo;
			internal EntryList context;
		}
	}
}
