/*
 * Implements DSA with managed big-number arithmetic: it generates or imports the domain parameters
 * p, q and g and the key pair x and y, signs message hashes and verifies signatures. Key material
 * is split between the base class (PrimeQ, PublicKey, Seed, Counter) and the private context,
 * which also holds the hasher and the flag set by the fips constructor. CreateSignature and
 * VerifySignature both refuse to work while Generator is null. A key must therefore come from
 * ImportParameters or from an export call, which generates one lazily. Signatures are written
 * either as fixed-width r followed by s or as a DER SEQUENCE of two INTEGERs, and verification
 * accepts either layout.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class ManagedDsa : EcdsaVerifierState
	{
		public override string KeyExchangeAlgorithm
		{
			get
			{
				return null;
			}
		}

		public override string SignatureAlgorithm
		{
			// Reports the XML-DSig DSA with SHA-1 identifier even though SignHashWithAlgorithm
			// accepts other digest names.
			get
			{
				return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
			}
		}

		~ManagedDsa()
		{
			this.Dispose(false);
		}

		public ManagedDsa() : this(false)
		{
		}

		/// <summary>
		/// The fips argument ends up in context.isSet, where ImportParameters reads it to decide
		/// whether an imported p must have a legal key size. The hasher starts as SHA-1 and the
		/// format as IeeeP1363Format, and the key size defaults to 1024 within 512 to 4096 in steps
		/// of 64.
		/// </summary>
		public ManagedDsa(bool fips)
		{
			this.context = new JoseHeaderBase.HashContext();
			base.Counter = 0;
			this.context.hasher = new Sha1Hash();
			this.PrimeP = null;
			base.PrimeQ = null;
			this.Generator = null;
			base.PublicKey = null;
			this.context.secret = null;
			base.Seed = null;
			this.context.isSet = false;
			this.SignatureFormat = 0;
			this.context.isSet = fips;
			base.LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(512, 4096, 64)
			};
			base.KeySizeValue = 1024;
		}

		public void SetSignatureFormat(int format)
		{
			this.SignatureFormat = format;
		}

		public int GetSignatureFormat()
		{
			return this.SignatureFormat;
		}

		/// <summary>
		/// Computes r = (g^k mod p) mod q and s = k^-1 (h + x r) mod q with a fresh random k on
		/// each pass. It needs both domain parameters and a private key, whether generated or
		/// imported.
		/// </summary>
		public override byte[] CreateSignature(byte[] rgbHash)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (this.Generator == null)
			{
				throw new CryptographicException("DSA parameters not set.");
			}
			if (this.context.secret == null)
			{
				throw new CryptographicException("Cannot sign without a private key.");
			}
			// num is q's width in bytes, so a 160-bit q gives 20 and k is built from 20 random
			// bytes.
			int num = base.PrimeQ.bitLength() / 8;
			for (;;)
			{
				byte[] array = CryptoHelper.GenerateRandomBytes(num);
				BigNumber bigInteger = new BigNumber(1, array);
				// k must lie in 1 to q-1, so a k equal to BigNumber.ZERO or not below q is thrown
				// away and drawn again.
				if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(bigInteger, BigNumber.ZERO, 125, 2) || bigInteger.compareTo(base.PrimeQ) >= 0)
				{
					continue;
				}
				BigNumber bigInteger2 = new BigNumber(1, rgbHash);
				// Only the leftmost q-bit-length bits of a longer hash are used. A 32-byte SHA-256
				// digest with a 160-bit q has 256 - 160 = 96 excess bits, so h is divided by 2^96.
				int excessBits = rgbHash.Length * 8 - base.PrimeQ.bitLength();
				if (excessBits > 0)
				{
					bigInteger2 = bigInteger2.divide(ManagedDsa.two.pow(excessBits));
				}
				BigNumber bigInteger3 = this.Generator.modPow(bigInteger, this.PrimeP).mod(base.PrimeQ);
				BigNumber m = bigInteger.modInverse(base.PrimeQ);
				BigNumber bigInteger4 = bigInteger2.add(this.context.secret.multiply(bigInteger3));
				BigNumber m2 = m.multiply(bigInteger4).mod(base.PrimeQ);
				byte[] array2 = CryptoHelper.GetUnsignedBytes(bigInteger3);
				byte[] array3 = CryptoHelper.GetUnsignedBytes(m2);
				// If r or s has leading zero bytes, its unsigned encoding is shorter than num.
				// That would break the fixed-width split in VerifySignature, so the loop starts
				// again with a new k.
				if (array2.Length == num && array3.Length == num)
				{
					byte[] array4 = null;
					// The raw layout is r then s, each num bytes wide, which gives 40 bytes for a
					// 160-bit q.
					if (this.SignatureFormat == ManagedDsa.IeeeP1363Format)
					{
						array4 = new byte[array2.Length + array3.Length];
						ArrayCopier.Copy<Array, Array>(array2, 0, array4, 0, array2.Length, 'Ɛ', 412);
						ArrayCopier.Copy<Array, Array>(array3, 0, array4, array2.Length, array3.Length, '\u001B', 23);
					}
					else if (this.SignatureFormat == ManagedDsa.Asn1Format)
					{
						// A value whose top bit is set gets a leading zero byte so the DER INTEGER
						// reads as positive. For example, a 20-byte r starting with 0x80 becomes
						// 21 bytes.
						array2 = ManagedDsa.ToAsn1Integer(array2);
						array3 = ManagedDsa.ToAsn1Integer(array3);
						// The layout is 0x30 and the total length, then 0x02, length and r, then
						// 0x02, length and s. Every length is a single short-form byte, so the six
						// extra bytes are three tags and three lengths, and the SEQUENCE length
						// counts both bodies plus four header bytes.
						array4 = new byte[array2.Length + array3.Length + 6];
						int num2 = 0;
						array4[num2++] = 48;
						array4[num2++] = (byte)(array2.Length + array3.Length + 4 & 255);
						array4[num2++] = 2;
						array4[num2++] = (byte)(array2.Length & 255);
						ArrayCopier.Copy<Array, Array>(array2, 0, array4, num2, array2.Length, 'ΐ', 924);
						num2 += array2.Length;
						array4[num2++] = 2;
						array4[num2++] = (byte)(array3.Length & 255);
						ArrayCopier.Copy<Array, Array>(array3, 0, array4, num2, array3.Length, 'Ͼ', 1010);
					}
					else
					{
						throw new CryptographicException("Unknown signature format");
					}
					return array4;
				}
			}
		}

		/// <summary>
		/// q's bit length grows with KeySizeValue: 160 below 2048, 224 from 2048 and 256 from 3072.
		/// p and q are then drawn, followed by g, x and y.
		/// </summary>
		private void GenerateKey()
		{
			int num = 0;
			Random random = new Random();
			if (base.KeySizeValue >= 512 && base.KeySizeValue <= 4096 && base.KeySizeValue % 64 == 0)
			{
				if (base.KeySizeValue >= 2048)
				{
					if (base.KeySizeValue >= 3072)
					{
						num = 256;
					}
					else
					{
						num = 224;
					}
				}
				else
				{
					num = qBitLen;
				}
			}
			// The bounds 2^(n-1) and 2^n - 1 make q exactly num bits long and p exactly
			// KeySizeValue bits long.
			BigNumber bigInteger = ManagedDsa.two.pow(num - 1);
			BigNumber bigInteger2 = ManagedDsa.two.pow(num).subtract(BigNumber.ONE);
			BigNumber bigInteger3 = ManagedDsa.two.pow(base.KeySizeValue - 1);
			BigNumber bigInteger4 = ManagedDsa.two.pow(base.KeySizeValue).subtract(BigNumber.ONE);
			do
			{
				// Generating p takes q as an argument and may return null, in which case both
				// primes are drawn again.
				base.PrimeQ = CryptoHelper.GeneratePrime(bigInteger, bigInteger2, BigNumber.ZERO, BigNumber.ONE, random);
				this.PrimeP = CryptoHelper.GeneratePrime(bigInteger3, bigInteger4, BigNumber.ONE, base.PrimeQ, random);
			}
			while (this.PrimeP == null);
			// g is h^((p-1)/q) mod p for h = 2, 3 and so on, and the first result above 1 is kept.
			BigNumber exponent = this.PrimeP.subtract(BigNumber.ONE).divide(base.PrimeQ);
			for (BigNumber bigInteger5 = ManagedDsa.two; bigInteger5.compareTo(this.PrimeP.subtract(BigNumber.ONE)) < 0; bigInteger5 = bigInteger5.add(BigNumber.ONE))
			{
				this.Generator = bigInteger5.modPow(exponent, this.PrimeP);
				if (this.Generator.compareTo(BigNumber.ONE) > 0)
				{
					break;
				}
			}
			// x is redrawn from num/8 random bytes until 0 < x < q, and then y = g^x mod p.
			this.context.secret = new BigNumber(1, CryptoHelper.GenerateRandomBytes(num / 8));
			while (this.context.secret.compareTo(BigNumber.ZERO) <= 0 || this.context.secret.compareTo(base.PrimeQ) >= 0)
			{
				this.context.secret = new BigNumber(1, CryptoHelper.GenerateRandomBytes(num / 8));
			}
			base.PublicKey = this.Generator.modPow(this.context.secret, this.PrimeP);
		}

		/// <summary>
		/// Derives a 160-bit q and a p of KeySizeValue bits from a random 20-byte seed hashed with
		/// context.hasher. The seed is kept in Seed and the attempt that found p in Counter.
		/// </summary>
		private void GenerateFips186Key()
		{
			Random random = new Random();
			byte[] array = new byte[20];
			bool flag = false;
			while (!flag)
			{
				LicenseWriter.FillRandomBytes<Random>(random, array, 928, 974);
				base.Seed = new BigNumber(1, array);
				// Reducing seed+1 mod 2^160 keeps the hash input within 20 bytes.
				byte[] array2 = CryptoHelper.GetUnsignedBytes(base.Seed.add(BigNumber.ONE).mod(ManagedDsa.twoPow160));
				byte[] array3 = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(this.context.hasher, array, 212, 222);
				byte[] array4 = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(this.context.hasher, array2, 959, 949);
				// The q candidate is the XOR of the digests of seed and seed+1. Setting the top
				// bit of the first byte fixes its length at 160 bits, and setting the low bit of
				// the last byte makes it odd.
				byte[] array5 = new byte[20];
				for (int i = 0; i < array5.Length; i++)
				{
					array5[i] = (byte)(array3[i] ^ array4[i]);
				}
				array5[0] |= 128;
				array5[19] |= 1;
				base.PrimeQ = new BigNumber(1, array5);
				if (!base.PrimeQ.isProbablePrime(20))
				{
					continue;
				}
				int offset = 2;
				// With L = KeySizeValue, W is built from num full 160-bit blocks plus a last block
				// trimmed to num2 bits. For L = 1024, num is 6 and num2 is 63, so W spans 6*160 +
				// 63 = 1023 bits.
				int num = (base.KeySizeValue - 1) / qBitLen;
				int num2 = (base.KeySizeValue - 1) % qBitLen;
				BigNumber bigInteger = null;
				// Each candidate p uses new hash inputs because offset moves on by num+1 per
				// attempt. After 4096 failed attempts the outer loop picks a new seed and a new q.
				for (base.Counter = 0; base.Counter < 4096; base.Counter++)
				{
					for (int k = 0; k <= num; k++)
					{
						byte[] bytes = CryptoHelper.GetUnsignedBytes(base.Seed.add(BigNumber.valueOf(offset)).add(BigNumber.valueOf(k)).mod(ManagedDsa.twoPow160));
						BigNumber digest = new BigNumber(1, ReplaySocket.ComputeKeyedHash<HashAlgorithm>(this.context.hasher, bytes, 690, 696));
						if (k == 0)
						{
							bigInteger = digest;
						}
						else if (k == num)
						{
							bigInteger = bigInteger.add(digest.mod(ManagedDsa.two.pow(num2)).multiply(ManagedDsa.two.pow(k * qBitLen)));
						}
						else
						{
							bigInteger = bigInteger.add(digest.multiply(ManagedDsa.two.pow(k * qBitLen)));
						}
					}
					// X = W + 2^(L-1) sets the top bit, and subtracting (X mod 2q) - 1 leaves p ≡
					// 1 mod 2q, so q divides p-1. p is kept only if it still has L bits and passes
					// the primality test.
					BigNumber bigInteger2 = bigInteger.add(ManagedDsa.two.pow(base.KeySizeValue - 1));
					BigNumber bigInteger3 = bigInteger2.mod(ManagedDsa.two.multiply(base.PrimeQ));
					this.PrimeP = bigInteger2.subtract(bigInteger3.subtract(BigNumber.ONE));
					if (this.PrimeP.compareTo(ManagedDsa.two.pow(base.KeySizeValue - 1)) >= 0 && this.PrimeP.isProbablePrime(10))
					{
						flag = true;
						break;
					}
					offset = offset + num + 1;
				}
			}
			// g, x and y are derived as in GenerateKey, except that x always uses 160/8 = 20
			// random bytes because q here is always 160 bits.
			BigNumber exponent = this.PrimeP.subtract(BigNumber.ONE).divide(base.PrimeQ);
			for (BigNumber bigInteger4 = ManagedDsa.two; bigInteger4.compareTo(this.PrimeP.subtract(BigNumber.ONE)) < 0; bigInteger4 = bigInteger4.add(BigNumber.ONE))
			{
				this.Generator = bigInteger4.modPow(exponent, this.PrimeP);
				if (this.Generator.compareTo(BigNumber.ONE) > 0)
				{
					break;
				}
			}
			this.context.secret = new BigNumber(1, CryptoHelper.GenerateRandomBytes(qBitLen / 8));
			while (this.context.secret.compareTo(BigNumber.ZERO) <= 0 || this.context.secret.compareTo(base.PrimeQ) >= 0)
			{
				this.context.secret = new BigNumber(1, CryptoHelper.GenerateRandomBytes(qBitLen / 8));
			}
			base.PublicKey = this.Generator.modPow(this.context.secret, this.PrimeP);
		}

		/// <summary>
		/// On an instance with no key this calls GenerateKey, so it creates and returns a new key.
		/// Y is included whenever it is known, and X only when requested.
		/// </summary>
		public override DSAParameters ExportParameters(bool includePrivateParameters)
		{
			if (this.Generator == null)
			{
				this.GenerateKey();
			}
			DSAParameters result = default(DSAParameters);
			result.P = CryptoHelper.GetUnsignedBytes(this.PrimeP);
			result.Q = CryptoHelper.GetUnsignedBytes(base.PrimeQ);
			result.G = CryptoHelper.GetUnsignedBytes(this.Generator);
			if (base.PublicKey != null)
			{
				result.Y = CryptoHelper.GetUnsignedBytes(base.PublicKey);
			}
			if (includePrivateParameters)
			{
				result.X = CryptoHelper.GetUnsignedBytes(this.context.secret);
			}
			return result;
		}

		/// <summary>
		/// Seed-based generation runs only when no key exists and useFips186 is true. Otherwise
		/// this behaves exactly like ExportParameters, which still generates a key if one is
		/// needed.
		/// </summary>
		public DSAParameters ExportKeyParameters(bool includePrivateParameters, bool useFips186)
		{
			if (this.Generator == null && useFips186)
			{
				this.GenerateFips186Key();
			}
			return this.ExportParameters(includePrivateParameters);
		}

		/// <summary>
		/// Rejects a missing or zero P or Q, a missing G, or the absence of both Y and X. When the
		/// instance was built with fips true, p's bit length must also be a legal size.
		/// KeySizeValue becomes p's bit length, and a missing Y is computed as g^x mod p.
		/// </summary>
		public override void ImportParameters(DSAParameters parameters)
		{
			BigNumber bigInteger = null;
			BigNumber bigInteger2 = null;
			if (parameters.P == null || (bigInteger = new BigNumber(1, parameters.P)).bitCount() == 0 || parameters.Q == null || (bigInteger2 = new BigNumber(1, parameters.Q)).bitCount() == 0 || parameters.G == null || (parameters.Y == null && parameters.X == null))
			{
				throw new CryptographicException("Specified DSA parameters are invalid.");
			}
			if (this.context.isSet && !CryptoHelper.IsValidKeySize(base.LegalKeySizesValue, bigInteger.bitLength()))
			{
				CryptoHelper.ThrowInvalidKeySize(base.LegalKeySizesValue);
			}
			base.KeySizeValue = bigInteger.bitLength();
			this.PrimeP = bigInteger;
			base.PrimeQ = bigInteger2;
			this.Generator = new BigNumber(1, parameters.G);
			if (parameters.Y != null)
			{
				base.PublicKey = new BigNumber(1, parameters.Y);
			}
			if (parameters.X != null)
			{
				this.context.secret = new BigNumber(1, parameters.X);
			}
			else
			{
				// Clearing x on a public-only import stops an earlier private key from pairing
				// with the new parameters, so CreateSignature will then refuse to sign.
				this.context.secret = null;
			}
			if (parameters.Y == null)
			{
				base.PublicKey = this.Generator.modPow(this.context.secret, this.PrimeP);
			}
		}

		public byte[] SignDataStream(Stream inputStream)
		{
			// The data-signing helpers digest their input with context.hasher first, so the
			// signature covers that digest.
			return this.CreateSignature(WhoisQuery.ComputeDigest<HashAlgorithm, Stream>(this.context.hasher, inputStream, 'ˊ', 763));
		}

		public byte[] SignDataBytes(byte[] buffer)
		{
			return this.SignDataSegment(buffer, 0, buffer.Length);
		}

		public byte[] SignDataSegment(byte[] buffer, int offset, int count)
		{
			return this.CreateSignature(MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes<HashAlgorithm>(this.context.hasher, buffer, offset, count, 605, 583));
		}

		/// <summary>
		/// hashAlgorithm only gates the call against the listed names and OIDs. rgbHash is signed
		/// as given, with no check that its length matches the named digest.
		/// </summary>
		public byte[] SignHashWithAlgorithm(byte[] rgbHash, string hashAlgorithm)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (hashAlgorithm != null && (MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA1", 959, 962) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "1.3.14.3.2.26", 986, 935) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA256", 446, 451) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "2.16.840.1.101.3.4.2.1", 67, 62) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA384", 607, 546) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "2.16.840.1.101.3.4.2.2", 314, 327) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA512", 445, 448) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "2.16.840.1.101.3.4.2.3", 958, 963) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA224", 508, 385) || hashAlgorithm.Equals("2.16.840.1.101.3.4.2.4") || hashAlgorithm.Equals("RIPEMD160")))
			{
				return this.CreateSignature(rgbHash);
			}
			throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
		}

		public bool VerifyDataBytes(byte[] buffer, byte[] rgbSignature)
		{
			// Hashes buffer with context.hasher and checks the resulting digest against
			// rgbSignature.
			return this.VerifySignature(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(this.context.hasher, buffer, 465, 475), rgbSignature);
		}

		public bool VerifyHashWithAlgorithm(byte[] rgbHash, string hashAlgorithm, byte[] rgbSignature)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (hashAlgorithm != null && (MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA1", 725, 680) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "1.3.14.3.2.26", 885, 776) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA256", 40, 85) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "2.16.840.1.101.3.4.2.1", 332, 305) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA384", 327, 314) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "2.16.840.1.101.3.4.2.2", 900, 1017) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA512", 442, 455) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "2.16.840.1.101.3.4.2.3", 554, 599) || MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlgorithm, "SHA224", 81, 44) || hashAlgorithm.Equals("2.16.840.1.101.3.4.2.4") || hashAlgorithm.Equals("RIPEMD160")))
			{
				return this.VerifySignature(rgbHash, rgbSignature);
			}
			throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
		}

		/// <summary>
		/// Splits the signature into r and s, requires 0 &lt; r &lt; q and 0 &lt; s &lt; q, and
		/// then compares ((g^u1 y^u2) mod p) mod q with r. Here w = s^-1, u1 = h w and u2 = r w,
		/// all taken mod q.
		/// </summary>
		public override bool VerifySignature(byte[] rgbHash, byte[] rgbSignature)
		{
			if (rgbHash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (rgbSignature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (this.Generator == null)
			{
				throw new CryptographicException("DSA parameters not set.");
			}
			// A signature shorter than the hash fails at once, but a 40-byte raw signature still
			// passes this test for a 32-byte hash.
			if (rgbSignature.Length < rgbHash.Length)
			{
				return false;
			}
			byte[] array = null;
			byte[] array2 = null;
			if (ManagedDsa.IsAsn1Signature(rgbSignature))
			{
				// num is the SEQUENCE length, and index 2 is the first INTEGER tag, so r's length
				// sits at index 3. After r, one byte is skipped for the second tag before s's
				// length is read.
				int num = (int)rgbSignature[1];
				int num2 = 3;
				array = new byte[(int)rgbSignature[num2++]];
				ArrayCopier.Copy<Array, Array>(rgbSignature, num2, array, 0, array.Length, '̘', 788);
				num2 += array.Length + 1;
				int num3 = rgbSignature[num2++];
				if (num3 <= 0)
				{
					return false;
				}
				array2 = new byte[num3];
				ArrayCopier.Copy<Array, Array>(rgbSignature, num2, array2, 0, array2.Length, 'Ù', 213);
				// The SEQUENCE length must equal both INTEGER bodies plus four header bytes. For
				// two 20-byte values that is 0x2C, or 44.
				if (num != array2.Length + array.Length + 4)
				{
					return false;
				}
			}
			else
			{
				// r takes the first ceil(qbits/8) bytes and s takes the rest, which must be at
				// least one byte. For a 160-bit q, a 40-byte signature splits into two 20-byte
				// halves.
				int qLen = (base.PrimeQ.bitLength() + 7) / 8;
				int num4 = rgbSignature.Length - qLen;
				if (num4 <= 0)
				{
					return false;
				}
				array = new byte[qLen];
				ArrayCopier.Copy<Array, Array>(rgbSignature, 0, array, 0, qLen, '͝', 849);
				array2 = new byte[num4];
				ArrayCopier.Copy<Array, Array>(rgbSignature, qLen, array2, 0, rgbSignature.Length - qLen, 'ñ', 253);
			}
			BigNumber r = new BigNumber(1, array);
			BigNumber s = new BigNumber(1, array2);
			if (BigNumber.ZERO.compareTo(r) >= 0 || base.PrimeQ.compareTo(r) <= 0 || BigNumber.ZERO.compareTo(s) >= 0 || base.PrimeQ.compareTo(s) <= 0)
			{
				return false;
			}
			BigNumber h = new BigNumber(1, rgbHash);
			// h is cut to its leftmost bits exactly as in CreateSignature, so both sides reduce
			// the hash the same way.
			int excessHashBits = rgbHash.Length * 8 - base.PrimeQ.bitLength();
			if (excessHashBits > 0)
			{
				h = h.divide(ManagedDsa.two.pow(excessHashBits));
			}
			BigNumber w = s.modInverse(base.PrimeQ);
			BigNumber m = h.multiply(w).mod(base.PrimeQ);
			BigNumber m2 = r.multiply(w).mod(base.PrimeQ);
			BigNumber v1 = this.Generator.modPow(m, this.PrimeP);
			BigNumber v2 = base.PublicKey.modPow(m2, this.PrimeP);
			return v1.multiply(v2).mod(this.PrimeP).mod(base.PrimeQ).Equals(r);
		}

		/// <summary>
		/// Drops all key and seed material and installs a fresh SHA-1 hasher while keeping
		/// SignatureFormat and the fips flag. The next export then generates a new key.
		/// </summary>
		public void ResetKeyState()
		{
			base.Counter = 0;
			this.context.hasher = new Sha1Hash();
			this.PrimeP = null;
			base.PrimeQ = null;
			this.Generator = null;
			base.PublicKey = null;
			this.context.secret = null;
			base.Seed = null;
		}

		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Walks the DER header in place: tag 0x30, a SEQUENCE length that fits the array, a 0x02
		/// tag, a skip over r by its length, a second 0x02 tag, and s ending inside the array. The
		/// smallest accepted input is six bytes.
		/// </summary>
		private static bool IsAsn1Signature(byte[] signature)
		{
			int num;
			return signature != null && signature.Length >= 6 && (signature[num = 0] == 48 && ++num + (signature[num++] & 255) <= signature.Length && signature[num++] == 2 && (num += (signature[num] & 255) + 1) < signature.Length && signature[num++] == 2 && num + (signature[num] & 255) < signature.Length);
		}

		/// <summary>
		/// Empty input, or a value whose top bit is clear, is returned unchanged. Otherwise a copy
		/// with one leading zero byte comes back, which keeps the DER INTEGER non-negative.
		/// </summary>
		internal static byte[] ToAsn1Integer(byte[] value)
		{
			if (value.Length == 0 || (value[0] & 128) == 0)
			{
				return value;
			}
			byte[] result = new byte[value.Length + 1];
			Array.Copy(value, 0, result, 1, value.Length);
			return result;
		}

		/// <summary>
		/// These are the SignatureFormat values: 0 gives raw r then s and 1 gives DER, and
		/// CreateSignature throws for any other value.
		/// </summary>
		public const int IeeeP1363Format = 0;

		public const int Asn1Format = 1;

		/// <summary>
		/// This is the q bit length for keys below 2048 bits and for all seed-based generation.
		/// </summary>
		private const int qBitLen = 160;

		/// <summary>
		/// Holds the hasher, the private exponent x and the fips flag, and is shared by signing,
		/// generation and import.
		/// </summary>
		private JoseHeaderBase.HashContext context;

		private static BigNumber two = BigNumber.valueOf(2L);

		/// <summary>
		/// Seed arithmetic is reduced by this value to keep hash inputs within 20 bytes.
		/// </summary>
		private static BigNumber twoPow160 = ManagedDsa.two.pow(160);
	}
}
