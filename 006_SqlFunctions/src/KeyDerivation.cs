using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class KeyDerivation
	{
		/// <summary>
		/// Derives a key of the given length with the first keyed hash.
		/// </summary>
		public static byte[] DeriveWithFirstHash(byte[] c, byte[] e, int h)
		{
			KeyedHashBase i = new FirstKeyedHash(c);

			byte[] l = DeriveWith(i, e, h);
			return l;
		}

		/// <summary>
		/// Derives a key of the given length with the second keyed hash.
		/// </summary>
		public static byte[] DeriveWithSecondHash(byte[] c, byte[] e, int h)
		{
			KeyedHashBase i = new SecondKeyedHash(c);

			byte[] l = DeriveWith(i, e, h);
			return l;
		}

		/// <summary>
		/// First half of the password keys HMAC-MD5, the second half the third keyed hash,
		/// result is the xor of both results.
		/// </summary>
		public static byte[] DeriveMixed(byte[] c, byte[] e, int h)
		{
			int i = c.Length;
			
			// An odd length makes the two halves share the middle byte; for 5 bytes the halves are
			// [0..2] and [2..4].
			int l = (int) System.Math.Ceiling((double) i / (double) 2);
			byte[] m = new byte[l];
			byte[] n = new byte[l];
			System.Array.Copy(c, 0, m, 0, l);
			System.Array.Copy(c, i - l, n, 0, l);
			KeyedHashBase p = new HmacMd5(m);
			KeyedHashBase q = new ThirdKeyedHash(n);
			
			// combine results - xor
			byte[] r = DeriveWith(p, e, h);
			byte[] s = DeriveWith(q, e, h);
			byte[] u = new byte[r.Length];
			
			for (int v = 0; v < u.Length; v++)
			{
				// Both outputs have length h, so XOR covers every byte.
				u[v] = (byte) (r[v] ^ s[v]);
			}

			byte[] w = u;
			return w;
		}

		
		/// <summary>
		///      * Derives a key of the given length from SHA1 and MD5 digests of the
		///      * password and the salt.
		///      
		/// </summary>

		public static byte[] DeriveMd5Sha1(byte[] c, byte[] e, int h)
		{
			System.Security.Cryptography.HashAlgorithm i = System.Security.Cryptography.HashAlgorithm.Create("MD5");
			System.Security.Cryptography.HashAlgorithm l = System.Security.Cryptography.HashAlgorithm.Create("SHA1");
			
			// The label starts at byte value 0x41 and grows by one each pass: 1 byte, then 2, and
			// so on.
			byte m = 0x41;

			byte[] n = new byte[h];
			// The label buffer is 100 bytes, so at most 100 passes fit.
			byte[] p = new byte[100];
			
			int q = 1;
			int r = n.Length;
			int s = 0;

			for (int J = 0; r > 0; J++)
			{
				for (int u = 0; u < q; u++)
				{
					p[u] = m;
				}

				l.Initialize();
				l.TransformBlock(p, 0, q, p, 0);
				l.TransformBlock(c, 0, c.Length, c, 0);
				l.TransformFinalBlock(e, 0, e.Length);
				byte[] v = CryptoHelper.GetHashValue(l);
				
				i.Initialize();
				i.TransformBlock(c, 0, c.Length, c, 0);
				i.TransformFinalBlock(v, 0, v.Length);
				byte[] w = CryptoHelper.GetHashValue(i);
				
				// The last pass copies only the bytes still needed; r may then go negative, which
				// ends the loop.
				System.Array.Copy(w, 0, n, s, System.Math.Min(w.Length, r));

				r -= w.Length;
				s += w.Length;

				q++;
				m++;
			}
			byte[] z = n;
			return z;
		}

		private static byte[] DeriveWith(KeyedHashBase c, byte[] e, int h)
		{
			byte[] i = new byte[h];
			byte[] l = e;
			int m = c.HashSize / 8;
			// Layout is [hash output | seed], and the output part is overwritten each pass.
			byte[] n = new byte[m + e.Length];
			System.Array.Copy(e, 0, n, m, e.Length);
			int p = h;
			int q = 0;
			while (p > 0)
			{
				// Clone because ComputeHash may hand back a buffer that the next call overwrites.
				byte[] r = ((byte[]) c.ComputeHash(l).Clone());
				System.Array.Copy(r, 0, n, 0, r.Length);
				byte[] s = ((byte[]) c.ComputeHash(n).Clone());
				int u = System.Math.Min(s.Length, p);
				System.Array.Copy(s, 0, i, q, u);
				q = q + u;
				p = p - u;
				// The chain continues from the previous hash, not from the output block.
				l = r;
			}
			byte[] v = i;
			return v;
		}
	}

	internal sealed class HmacMd5:KeyedHashBase
	{
		public HmacMd5(byte[] e)
			:base("MD5", e)
		{
		}

		protected override System.Security.Cryptography.HashAlgorithm Ob(string e)
		{
			System.Security.Cryptography.HashAlgorithm g = CryptoHelper.CreateDigest(e);
			return g;
		}
	}

}
