/*
 * Signs and verifies DSA signatures in software, keeping p, q, g, y and x in BigNumber fields that
 * every method reads. Parameters come from ImportParameters, from the seed-and-counter search in
 * GenerateFipsParameters, or from GenerateParameters, which ExportParameters runs when no
 * generator is set. SignHash and VerifySignatureValue throw until parameters exist. SignStream,
 * SignData, SignDataRange and VerifyData hash their input with hashAlgorithm first. Output is raw
 * r||s or DER, chosen by signatureFormat, and verification accepts either layout.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Software DSA over the BigNumber type. In the code M holds p, base.a holds q, generator
	/// holds g, base.b holds y and L holds the private x.
	/// </summary>
	internal sealed class ManagedDsa2 : DsaAlgorithmBase
	{
		/// <summary>
		/// These are the values for signatureFormat: 0 concatenates r and s, and 1 wraps them in a
		/// DER SEQUENCE of two INTEGERs. Any other value makes SignHash throw.
		/// </summary>
		public const int RawSignatureFormat = 0;
		public const int DerSignatureFormat = 1;
		private const int SubprimeBits = 160;
		private static BigNumber Two = BigNumber.v(2L);
		private static BigNumber TwoPow160 = Two.i(160);
		private HashAlgorithm hashAlgorithm;
		private BigNumber generator;
		private BigNumber seed;
		private int signatureFormat;
		public ManagedDsa2() : this(false)
		{
		}
		/// <summary>
		/// c sets flag l, which makes ImportParameters check P's bit length against
		/// LegalKeySizesValue. All key parts start null, so SignHash and VerifySignatureValue throw
		/// until a key is imported or generated.
		/// </summary>
		public ManagedDsa2(bool c)
		{
			base.r = 0;
			hashAlgorithm = new Sha1Hash();
			M = null;
			base.a = null;
			generator = null;
			base.b = null;
			L = null;
			seed = null;
			l = false;
			signatureFormat = 0;
			l = c;
			base.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(512, 4096, 64)
			};
			base.KeySizeValue = 1024;
		}
		public void SetSignatureFormat(int c)
		{
			signatureFormat = c;
		}
		public int GetSignatureFormat()
		{
			return signatureFormat;
		}
		public override byte[] SignHash(byte[] c)
		{
			if (c == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (generator == null)
			{
				throw new CryptographicException("DSA parameters not set.");
			}
			if (L == null)
			{
				throw new CryptographicException("Cannot sign without a private key.");
			}
			// i is q's byte length, for example 20 for a 160-bit q. Each random k candidate is
			// drawn at this length, and r and s must both convert to exactly i bytes.
			int i = base.a.U() / 8;
			do
			{
				byte[] buf;
				BigNumber j;
				// Draws the per-signature k until 0 < k < q, assuming BigNumber.X is zero.
				do
				{
					buf = CryptoHelper3.GenerateRandomBytes(i);
					j = new BigNumber(1, buf);
				}
				while (j.gy(BigNumber.X) == 0 || j.gy(base.a) >= 0);
				BigNumber obj = new BigNumber(1, c);
				// Hash bits beyond q's length are dropped from the right. A 32-byte hash against a
				// 160-bit q gives excessBits 96, and dividing by 2^96 keeps the top 160 bits.
				int excessBits = c.Length * 8 - base.a.U();
				if (excessBits > 0)
				{
					obj = obj.divide(Two.pow(excessBits));
				}
				// r = (g^k mod p) mod q and s = k^-1 * (H + x*r) mod q, with the hash read as an
				// unsigned big-endian integer and cut to its leftmost q-length bits.
				BigNumber signatureR = generator.v(j, M).e(base.a);
				BigNumber obj2 = j.z(base.a);
				BigNumber obj3 = obj2.h(obj.J(L.h(signatureR))).e(base.a);
				byte[] array2 = CryptoHelper3.ToUnsignedByteArray(signatureR);
				byte[] array3 = CryptoHelper3.ToUnsignedByteArray(obj3);
				// If r or s converts to fewer than i bytes, the loop restarts with a fresh k. This
				// keeps the raw layout two halves of exactly i bytes, which the verifier splits at
				// q's byte length.
				if (array2.Length != i || array3.Length != i)
				{
					continue;
				}
				byte[] array4 = null;
				if (signatureFormat == 0)
				{
					array4 = new byte[array2.Length + array3.Length];
					Clock.c(array2, 0, array4, 0, array2.Length);
					Clock.c(array3, 0, array4, array2.Length, array3.Length);
				}
				else if (signatureFormat == 1)
				{
					array2 = ManagedDsa.ToAsn1Integer(array2);
					array3 = ManagedDsa.ToAsn1Integer(array3);
					// The six extra bytes are the 0x30 SEQUENCE tag and its length, plus an
					// INTEGER tag 0x02 and a one-byte length before each of r and s. With 20-byte
					// r and s, the content length is 44 and the total is 46.
					array4 = new byte[array2.Length + array3.Length + 6];
					int num = 0;
					array4[num++] = 48;
					// A zero byte is prepended to r or s when its top bit is set, so each INTEGER
					// stays positive.
					array4[num++] = (byte)(array2.Length + array3.Length + 4 & 255);
					array4[num++] = 2;
					array4[num++] = (byte)(array2.Length & 255);
					Clock.c(array2, 0, array4, num, array2.Length);
					num += array2.Length;
					array4[num++] = 2;
					array4[num++] = (byte)(array3.Length & 255);
					Clock.c(array3, 0, array4, num, array3.Length);
				}
				else
				{
					throw new CryptographicException("Unknown signature format");
				}
				return array4;
			}
			while (true);
		}
		/// <summary>
		/// Picks q's bit length from KeySizeValue: under 2048 gives 160, under 3072 gives 224, and
		/// anything else gives 256. It draws q and then p through FindRandomRoot, retrying with a
		/// new q while no p comes back. It then derives g, x and y, replacing any key held before.
		/// </summary>
		private void GenerateParameters()
		{
			int num = 0;
			Random random = new SecureRandom();
			if (base.KeySizeValue >= 512 && base.KeySizeValue <= 4096 && base.KeySizeValue % 64 == 0)
			{
				if (base.KeySizeValue < 2048)
				{
					num = 160;
				}
				else if (base.KeySizeValue < 3072)
				{
					num = 224;
				}
				else
				{
					num = 256;
				}
			}
			BigNumber obj = Two.i(num - 1);
			BigNumber obj2 = Two.i(num).S(BigNumber.cnk);
			BigNumber obj3 = Two.i(base.KeySizeValue - 1);
			BigNumber obj4 = Two.i(base.KeySizeValue).S(BigNumber.cnk);
			do
			{
				base.a = CryptoHelper3.FindRandomRoot(obj, obj2, BigNumber.X, BigNumber.cnk, random);
				M = CryptoHelper3.FindRandomRoot(obj3, obj4, BigNumber.cnk, base.a, random);
			}
			while (M == null);
			// Tries bases upward from Two with the exponent obj6, built from p and q, and keeps
			// the first result that passes the comparison against BigNumber.cnk as g.
			BigNumber obj5 = Two;
			BigNumber obj6 = M.S(BigNumber.cnk).c(base.a);
			while (obj5.gy(M.S(BigNumber.cnk)) < 0)
			{
				generator = obj5.v(obj6, M);
				if (generator.gy(BigNumber.cnk) > 0)
				{
					break;
				}
				obj5 = obj5.J(BigNumber.cnk);
			}
			// x is redrawn at num bits until it falls between BigNumber.X and q. y is then
			// computed from g, x and p.
			L = new BigNumber(num, random);
			while (L.gy(BigNumber.X) <= 0 || L.gy(base.a) >= 0)
			{
				L = new BigNumber(num, random);
			}
			base.b = generator.v(L, M);
		}
		/// <summary>
		/// The q candidate is the XOR of the hashes of a random 20-byte seed and of a value derived
		/// from it. Its top bit and bottom bit are forced on, so it is odd and 160 bits long. The
		/// loop repeats until gp(20) accepts it.
		/// </summary>
		private void GenerateFipsParameters()
		{
			Random random = new SecureRandom();
			byte[] array = new byte[20];
			bool flag = false;
			while (!flag)
			{
				bool flag2 = false;
				while (!flag2)
				{
					random.NextBytes(array);
					seed = new BigNumber(1, array);
					byte[] array2 = CryptoHelper3.ToUnsignedByteArray(seed.J(BigNumber.cnk).e(TwoPow160));
					byte[] array3 = hashAlgorithm.ComputeHash(array);
					byte[] array4 = hashAlgorithm.ComputeHash(array2);
					byte[] array5 = new byte[20];
					for (int i = 0; i < array5.Length; i++)
					{
						array5[i] = (byte)(array3[i] ^ array4[i]);
					}
					array5[0] |= 128;
					array5[19] |= 1;
					base.a = new BigNumber(1, array5);
					if (base.a.gp(20))
					{
						flag2 = true;
						break;
					}
				}
				// num is the hash offset, num2 is the count of full 160-bit blocks, and num3 is
				// the number of bits kept from the last block. For KeySizeValue 1024, num2 is 6
				// and num3 is 63, so seven hashes form each p candidate.
				int num = 2;
				int num2 = (base.KeySizeValue - 1) / 160;
				int num3 = (base.KeySizeValue - 1) % 160;
				BigNumber obj = null;
				// base.r counts p candidates for this seed. After 4096 failures, the outer loop
				// draws a new seed and a new q.
				base.r = 0;
				while (base.r < 4096)
				{
					for (int j = 0; j <= num2; j++)
					{
						byte[] value = CryptoHelper3.ToUnsignedByteArray(seed.J(BigNumber.v((long)num)).J(BigNumber.v((long)j)).e(TwoPow160));
						BigNumber hashValue = new BigNumber(1, hashAlgorithm.ComputeHash(value));
						if (j == 0)
						{
							obj = hashValue;
						}
						else if (j == num2)
						{
							obj = obj.J(hashValue.e(Two.i(num3)).h(Two.i(j * 160)));
						}
						else
						{
							obj = obj.J(hashValue.h(Two.i(j * 160)));
						}
					}
					BigNumber obj2 = obj.J(Two.i(base.KeySizeValue - 1));
					BigNumber obj3 = obj2.e(Two.h(base.a));
					M = obj2.S(obj3.S(BigNumber.cnk));
					// p is kept only if it is not below Two.i(KeySizeValue - 1), so it keeps the
					// full key size, and gp(10) accepts it. Otherwise num skips past the num2 + 1
					// hash inputs just used.
					if (M.gy(Two.i(base.KeySizeValue - 1)) >= 0 && M.gp(10))
					{
						flag = true;
						break;
					}
					num = num + num2 + 1;
					base.r++;
				}
			}
			BigNumber obj4 = Two;
			BigNumber obj5 = M.S(BigNumber.cnk).c(base.a);
			while (obj4.gy(M.S(BigNumber.cnk)) < 0)
			{
				generator = obj4.v(obj5, M);
				if (generator.gy(BigNumber.cnk) > 0)
				{
					break;
				}
				obj4 = obj4.J(BigNumber.cnk);
			}
			L = new BigNumber(160, random);
			while (L.gy(BigNumber.X) <= 0 || L.gy(base.a) >= 0)
			{
				L = new BigNumber(160, random);
			}
			base.b = generator.v(L, M);
		}
		/// <summary>
		/// With no generator yet, GenerateParameters makes a fresh key at the current KeySizeValue.
		/// Y is filled only when y is set, and X only when c is true.
		/// </summary>
		public override DSAParameters ExportParameters(bool c)
		{
			if (generator == null)
			{
				this.GenerateParameters();
			}
			DSAParameters result = default(DSAParameters);
			result.P = CryptoHelper3.ToUnsignedByteArray(M);
			result.Q = CryptoHelper3.ToUnsignedByteArray(base.a);
			result.G = CryptoHelper3.ToUnsignedByteArray(generator);
			if (base.b != null)
			{
				result.Y = CryptoHelper3.ToUnsignedByteArray(base.b);
			}
			if (c)
			{
				result.X = CryptoHelper3.ToUnsignedByteArray(L);
			}
			return result;
		}
		/// <summary>
		/// When no key is held, e selects the seed-based search. With e false, ExportParameters
		/// still generates a key through GenerateParameters.
		/// </summary>
		public DSAParameters ExportParametersOrGenerate(bool c, bool e)
		{
			if (generator == null && e)
			{
				this.GenerateFipsParameters();
			}
			return ExportParameters(c);
		}
		public override void ImportParameters(DSAParameters c)
		{
			object obj = null;
			object obj2 = null;
			// Rejects a missing P or Q, a P or Q for which J() returns 0, a missing G, or a key
			// with neither Y nor X. P and Q are parsed once inside the condition and reused below.
			if (c.P == null || ((obj = new BigNumber(1, c.P)) as BigNumber).J() == 0 || c.Q == null || ((obj2 = new BigNumber(1, c.Q)) as BigNumber).J() == 0 || c.G == null || (c.Y == null && c.X == null))
			{
				throw new CryptographicException("Specified DSA parameters are invalid.");
			}
			if (l && !CryptoHelper3.IsValidKeySize(base.LegalKeySizesValue, ((BigNumber)obj).U()))
			{
				CryptoHelper3.ValidateKeySizes(base.LegalKeySizesValue);
			}
			base.KeySizeValue = (obj as BigNumber).U();
			M = (obj as BigNumber);
			base.a = (BigNumber)obj2;
			generator = new BigNumber(1, c.G);
			if (c.Y != null)
			{
				base.b = new BigNumber(1, c.Y);
			}
			if (c.X != null)
			{
				L = new BigNumber(1, c.X);
			}
			else
			{
				L = null;
			}
			// When only X is supplied, y is recomputed from g, x and p so verification still
			// works. With X absent, L becomes null, which leaves a public-only key that SignHash
			// rejects.
			if (c.Y == null)
			{
				base.b = generator.v(L, M);
			}
		}
		public byte[] SignStream(Stream c)
		{
			return SignHash(hashAlgorithm.ComputeHash(c));
		}
		public byte[] SignData(byte[] c)
		{
			return SignDataRange(c, 0, c.Length);
		}
		public byte[] SignDataRange(byte[] c, int e, int j)
		{
			return SignHash(hashAlgorithm.ComputeHash(c, e, j));
		}
		/// <summary>
		/// e only gates the call: any listed name or OID sends c to SignHash unchanged. c is never
		/// rehashed or checked against the named hash's length.
		/// </summary>
		public byte[] SignHashWithAlgorithm(byte[] c, string e)
		{
			if (c == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (e != null && (e.Equals("SHA1") || e.Equals("1.3.14.3.2.26") || e.Equals("SHA256") || e.Equals("2.16.840.1.101.3.4.2.1") || e.Equals("SHA384") || e.Equals("2.16.840.1.101.3.4.2.2") || e.Equals("SHA512") || e.Equals("2.16.840.1.101.3.4.2.3") || e.Equals("SHA224") || e.Equals("2.16.840.1.101.3.4.2.4") || e.Equals("RIPEMD160")))
			{
				return SignHash(c);
			}
			throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
		}
		public bool VerifyData(byte[] c, byte[] e)
		{
			return VerifySignatureValue(hashAlgorithm.ComputeHash(c), e);
		}
		public bool VerifyHashWithAlgorithm(byte[] c, string e, byte[] j)
		{
			if (c == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (e != null && (e.Equals("SHA1") || e.Equals("1.3.14.3.2.26") || e.Equals("SHA256") || e.Equals("2.16.840.1.101.3.4.2.1") || e.Equals("SHA384") || e.Equals("2.16.840.1.101.3.4.2.2") || e.Equals("SHA512") || e.Equals("2.16.840.1.101.3.4.2.3") || e.Equals("SHA224") || e.Equals("2.16.840.1.101.3.4.2.4") || e.Equals("RIPEMD160")))
			{
				return VerifySignatureValue(c, j);
			}
			throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
		}
		public override bool VerifySignatureValue(byte[] c, byte[] e)
		{
			if (c == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (e == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (generator == null)
			{
				throw new CryptographicException("DSA parameters not set.");
			}
			// A raw signature must be longer than the hash. Its first q-length bytes are read as
			// r and the remainder as s.
			if (e.Length < c.Length)
			{
				return false;
			}
			byte[] array = null;
			byte[] array2 = null;
			// In this DER layout, e[1] is the SEQUENCE length and e[3] is r's length, with r
			// starting at index 4. One tag byte is skipped before s's length. The stated SEQUENCE
			// length must equal both INTEGER lengths plus 4, the relation SignHash writes.
			if (ManagedDsa2.IsDerSignature(e))
			{
				int num = (int)e[1];
				int num2 = 3;
				array = new byte[(int)e[num2++]];
				Clock.c(e, num2, array, 0, array.Length);
				num2 += array.Length + 1;
				int num3 = (int)e[num2++];
				if (num3 <= 0)
				{
					return false;
				}
				array2 = new byte[num3];
				Clock.c(e, num2, array2, 0, array2.Length);
				if (num != array2.Length + array.Length + 4)
				{
					return false;
				}
			}
			else
			{
				// The raw layout is split at q's byte length. A 160-bit q gives qLen 20, so a
				// 40-byte signature yields a 20-byte r and a 20-byte s. If s would be empty,
				// verification fails.
				int qLen = (base.a.U() + 7) / 8;
				int num3 = e.Length - qLen;
				if (num3 <= 0)
				{
					return false;
				}
				array = new byte[qLen];
				Clock.c(e, 0, array, 0, qLen);
				array2 = new byte[num3];
				Clock.c(e, qLen, array2, 0, e.Length - qLen);
			}
			BigNumber obj = new BigNumber(1, array);
			BigNumber obj2 = new BigNumber(1, array2);
			// r and s must each pass the range check against BigNumber.X and q before the
			// verification arithmetic runs.
			if (BigNumber.X.gy(obj) >= 0 || base.a.gy(obj) <= 0)
			{
				return false;
			}
			if (BigNumber.X.gy(obj2) >= 0 || base.a.gy(obj2) <= 0)
			{
				return false;
			}
			BigNumber obj3 = new BigNumber(1, c);
			int excessHashBits = c.Length * 8 - base.a.U();
			if (excessHashBits > 0)
			{
				obj3 = obj3.divide(Two.pow(excessHashBits));
			}
			// The value rebuilt from g, y, p, q, the truncated hash and s is compared with r, and
			// only equality accepts.
			BigNumber obj4 = obj2.z(base.a);
			BigNumber obj5 = obj3.h(obj4).e(base.a);
			BigNumber obj6 = obj.h(obj4).e(base.a);
			BigNumber obj7 = generator.v(obj5, M);
			BigNumber obj8 = base.b.v(obj6, M);
			BigNumber obj9 = obj7.h(obj8).e(M).e(base.a);
			return obj9.gy(obj) == 0;
		}
		/// <summary>
		/// Drops all key parts and the seed and installs a new hashAlgorithm, while keeping
		/// signatureFormat and flag l. The next ExportParameters therefore generates a new key.
		/// </summary>
		public void ResetState()
		{
			base.r = 0;
			hashAlgorithm = new Sha1Hash();
			M = null;
			base.a = null;
			generator = null;
			base.b = null;
			L = null;
			seed = null;
		}
		public override string KeyExchangeAlgorithm
		{
			get
			{
				return null;
			}
		}
		public override string SignatureAlgorithm
		{
			get
			{
				return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
			}
		}
		~ManagedDsa2()
		{
			Dispose(false);
		}
		protected override void Dispose(bool c)
		{
		}
		/// <summary>
		/// Checks shape only: the SEQUENCE tag 0x30, a one-byte length within the array, the
		/// INTEGER tag 0x02, a skip over r, a second INTEGER tag, and s's length byte still inside
		/// the array. Arrays under 6 bytes never qualify.
		/// </summary>
		private static bool IsDerSignature(byte[] c)
		{
			if (c == null || c.Length < 6)
			{
				return false;
			}
			int num = 0;
			if (c[num++] != 48)
			{
				return false;
			}
			if (num + (c[num++] & 255) > c.Length)
			{
				return false;
			}
			if (c[num++] != 2)
			{
				return false;
			}
			num += (c[num] & 255) + 1;
			if (num >= c.Length)
			{
				return false;
			}
			if (c[num++] != 2)
			{
				return false;
			}
			return num + (c[num] & 255) < c.Length;
		}
		/// <summary>
		/// NextBytes fills buffers straight from RandomNumberGenerator, so the seed bytes in
		/// GenerateFipsParameters come from it directly.
		/// </summary>
		private sealed class SecureRandom : Random
		{
			private readonly RandomNumberGenerator source = RandomNumberGenerator.Create();

			protected override double Sample()
			{
				byte[] bytes = new byte[8];
				source.GetBytes(bytes);
				// Keeps the top 53 bits of a random 64-bit value and divides by 2^53, giving a
				// double in [0, 1).
				return (BitConverter.ToUInt64(bytes, 0) >> 11) / 9007199254740992.0;
			}

			public override int Next()
			{
				return (int)(Sample() * int.MaxValue);
			}

			public override int Next(int minValue, int maxValue)
			{
				// The span is computed in long, so maxValue - minValue cannot overflow even for
				// int.MinValue to int.MaxValue.
				return minValue + (int)(Sample() * ((long)maxValue - minValue));
			}

			public override void NextBytes(byte[] buffer)
			{
				source.GetBytes(buffer);
			}
		}
	}
}
