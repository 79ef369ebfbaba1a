/*
 * Static helpers over the default provider from Asn1Codec.CryptoProviderBase2. They create
 * symmetric, hash, keyed-hash, asymmetric and random algorithms by name and fill buffers with
 * random bytes. Signing, verification and RSA encryption choose an algorithm by the runtime type
 * of the key object. The class also checks bit sizes against KeySizes tables, searches number
 * ranges through FindInRange and GenerateModularRoot, and converts between a DER sequence of two
 * INTEGERs and raw R and S arrays. Random bytes always come through CopyNonZeroBytes, so no
 * generated byte is zero.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
	internal sealed class CryptoHelper
	{
		/// <summary>
		/// Capture group 1 holds the algorithm family. Key size, -ede and mode suffixes are matched
		/// but ignored by CreateSymmetric.
		/// </summary>
		private static PatternMatcher AlgorithmPattern = new PatternMatcher("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20-poly1305|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", 4);

		public static int ShiftRightUnsigned32(int value, int count)
		{
			return (int)((uint)value >> count);
		}

		public static long ShiftRightUnsigned64(long value, int count)
		{
			return (long)((ulong)value >> count);
		}

		public static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode)
		{
			algorithm.Mode = mode;
		}

		public static void SetPadding(SymmetricAlgorithm algorithm, PaddingMode padding)
		{
			algorithm.Padding = padding;
		}

		public static void SetIV(SymmetricAlgorithm algorithm, byte[] iv)
		{
			if (algorithm is SymmetricCipherBase)
			{
				((SymmetricCipherBase)algorithm).SetIV(iv);
			}
			else
			{
				algorithm.IV = iv;
			}
		}

		public static void SetKey(SymmetricAlgorithm algorithm, byte[] key)
		{
			if (algorithm is SymmetricCipherBase)
			{
				((SymmetricCipherBase)algorithm).SetKey(key);
			}
			else
			{
				algorithm.Key = key;
			}
		}

		public static byte[] GetKey(SymmetricAlgorithm algorithm)
		{
			return algorithm.Key;
		}

		public static void SetKeySize(SymmetricAlgorithm algorithm, int keySize)
		{
			algorithm.KeySize = keySize;
		}

		public static void SetAsymmetricKeySize(AsymmetricAlgorithm algorithm, int keySize)
		{
			algorithm.KeySize = keySize;
		}

		public static int GetHashSize(HashAlgorithm algorithm)
		{
			return algorithm.HashSize;
		}

		public static byte[] GetHashValue(HashAlgorithm algorithm)
		{
			return algorithm.Hash;
		}

		public static void SetHashKey(KeyedHashAlgorithm algorithm, byte[] key)
		{
			algorithm.Key = key;
		}

		public static SymmetricAlgorithm CreateSymmetric(string name)
		{
			// Only group 1 is handed to the provider, so any size or mode suffix in the name has
			// no effect on which algorithm is created.
			RegexReplacer match = CryptoHelper.AlgorithmPattern.Match(name);
			SymmetricAlgorithm result;
			if (match.HasMatch())
			{
				result = Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateSymmetricAlgorithm(match.GetGroupValue(1));
			}
			else
			{
				throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
			}
			return result;
		}

		public static RandomNumberGenerator CreateRandomGenerator(string name)
		{
			return Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateRandomNumberGenerator(name);
		}

		/// <summary>
		/// Returns null only when the provider throws CryptographicException; other exceptions
		/// propagate.
		/// </summary>
		public static RandomNumberGenerator TryCreateRandomGenerator(string name)
		{
			RandomNumberGenerator result = null;
			try
			{
				result = Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateRandomNumberGenerator(name);
			}
			catch (CryptographicException)
			{
			}
			return result;
		}

		public static HashAlgorithm CreateHashAlgorithm(string name)
		{
			return Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateHashAlgorithm(name);
		}

		public static HashAlgorithm CreateDigest(string name)
		{
			return Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateDefaultHashAlgorithm(name);
		}

		public static KeyedHashAlgorithm CreateKeyedHash(string name)
		{
			return Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateKeyedHashAlgorithm(name);
		}

		public static AsymmetricAlgorithm CreateAsymmetric(string name)
		{
			return Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateAsymmetricAlgorithm(name);
		}

		public static byte[] GenerateRandomBytes(int length)
		{
			byte[] array = new byte[length];
			CryptoHelper.FillRandomRange(array, 0, length);
			return array;
		}

		public static byte[] GetRandomBytes(RandomNumberGenerator rng, int length)
		{
			byte[] array = new byte[length];
			CryptoHelper.CopyNonZeroBytes(rng, array, 0, length);
			return array;
		}

		public static void FillRandom(byte[] buffer)
		{
			CryptoHelper.FillRandomRange(buffer, 0, buffer.Length);
		}

		public static void FillRandomBuffer(RandomNumberGenerator rng, byte[] buffer)
		{
			CryptoHelper.CopyNonZeroBytes(rng, buffer, 0, buffer.Length);
		}

		public static void FillRandomRange(byte[] buffer, int offset, int count)
		{
			CryptoHelper.CopyNonZeroBytes(CryptoHelper.TryCreateRandomGenerator("RNG"), buffer, offset, count);
		}

		public static void CopyNonZeroBytes(RandomNumberGenerator rng, byte[] buffer, int offset, int count)
		{
			// The count is clamped to the room after offset. For example, buffer length 10, offset
			// 4 and count 8 copies 6 bytes. An offset past the end gives a negative size, and the
			// array allocation throws OverflowException.
			count = Math.Min(count, buffer.Length - offset);
			byte[] array = new byte[count];
			// GetNonZeroBytes limits every byte to the range 1–255.
			rng.GetNonZeroBytes(array);
			Array.Copy(array, 0, buffer, offset, count);
		}

		public static byte[] SignData(object key, byte[] hash, string hashName)
		{
			return CryptoHelper.SignDataPadded(key, hash, hashName, false);
		}

		public static byte[] SignDataPadded(object key, byte[] hash, string hashName, bool usePss)
		{
			// Uses the same hash name for the mask function, a salt length of -1 and non-DER
			// output.
			return CryptoHelper.SignHashValue(key, hash, hashName, usePss, hashName, -1, false);
		}

		public static byte[] SignHashValue(object key, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength, bool derFormat)
		{
			AsymmetricAlgorithm asymmetricAlgorithm;
			// When the provider returns RSACryptoServiceProvider, its SignHash ignores usePss,
			// mgfHashName and saltLength. Any other RSA provider must be a PaddedRsa, or the cast
			// throws InvalidCastException.
			if (key is RSAParameters)
			{
				asymmetricAlgorithm = CryptoHelper.CreateAsymmetric("RSA");
				if (asymmetricAlgorithm is RSACryptoServiceProvider)
				{
					RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
					rsaProvider.ImportParameters((RSAParameters)key);
					return rsaProvider.SignHash(hash, hashName);
				}
				PaddedRsa paddedRsa = (PaddedRsa)asymmetricAlgorithm;
				paddedRsa.ImportParameters((RSAParameters)key);
				return paddedRsa.SignHash(hash, hashName, usePss, mgfHashName, saltLength);
			}
			else if (key is DSAParameters)
			{
				asymmetricAlgorithm = CryptoHelper.CreateAsymmetric("DSA");
				if (asymmetricAlgorithm is DSACryptoServiceProvider)
				{
					DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)asymmetricAlgorithm;
					dsaProvider.ImportParameters((DSAParameters)key);
					return dsaProvider.SignHash(hash, hashName);
				}
				DsaSigner dsaSigner = (DsaSigner)asymmetricAlgorithm;
				dsaSigner.Od((DSAParameters)key);
				// derFormat only affects the DsaSigner branch and the ECDSA branch, not the
				// DSACryptoServiceProvider branch.
				if (derFormat)
				{
					dsaSigner.a(1);
				}
				return dsaSigner.h(hash, hashName);
			}
			else if (key is KeyBlob)
			{
				// The ECDSA branch uses neither hashName nor the PSS options. Setting derFormat
				// calls SetIeeeFormat(false) before signing.
				asymmetricAlgorithm = CryptoHelper.CreateAsymmetric("ECDSA");
				EcdsaCngKey ecdsaKey = (EcdsaCngKey)asymmetricAlgorithm;
				ecdsaKey.OM((KeyBlob)key);
				if (derFormat)
				{
					ecdsaKey.SetIeeeFormat(false);
				}
				return ecdsaKey.SignHash(hash);
			}
			else
			{
				// A null key fails in ToString with NullReferenceException instead of reaching
				// this message.
				throw new CryptographicException("Cannot use \"" + key.ToString() + "\" algorithm for data signing.");
			}
		}

		public static bool VerifyData(object key, byte[] signature, byte[] hash, string hashName)
		{
			return CryptoHelper.VerifyHashValue(key, signature, hash, hashName, false, hashName, -1);
		}

		/// <summary>
		/// Parameters are used the same way as in SignHashValue. A CryptographicException anywhere
		/// turns into false, but other exceptions propagate.
		/// </summary>
		public static bool VerifyHashValue(object key, byte[] signature, byte[] hash, string hashName, bool usePss, string mgfHashName, int saltLength)
		{
			bool result;
			try
			{
				if (key is RSAParameters)
				{
					AsymmetricAlgorithm asymmetricAlgorithm = CryptoHelper.CreateAsymmetric("RSA");
					if (asymmetricAlgorithm is RSACryptoServiceProvider)
					{
						RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
						rsaProvider.ImportParameters((RSAParameters)key);
						result = rsaProvider.VerifyHash(hash, hashName, signature);
						return result;
					}
					PaddedRsa paddedRsa = (PaddedRsa)asymmetricAlgorithm;
					paddedRsa.ImportParameters((RSAParameters)key);
					result = paddedRsa.VerifyHash(hash, hashName, signature, usePss, mgfHashName, saltLength);
					return result;
				}
				else if (key is KeyBlob)
				{
					AsymmetricAlgorithm asymmetricAlgorithm = CryptoHelper.CreateAsymmetric("ECDSA");
					EcdsaCngKey ecdsaKey = (EcdsaCngKey)asymmetricAlgorithm;
					ecdsaKey.OM((KeyBlob)key);
					result = ecdsaKey.VerifyHash(hash, signature);
					return result;
				}
				else
				{
					// Every key that is neither RSAParameters nor KeyBlob is unboxed as
					// DSAParameters. A different type raises InvalidCastException, which the catch
					// below does not cover.
					AsymmetricAlgorithm asymmetricAlgorithm = CryptoHelper.CreateAsymmetric("DSA");
					if (asymmetricAlgorithm is DSACryptoServiceProvider)
					{
						DSACryptoServiceProvider dsaProvider = (DSACryptoServiceProvider)asymmetricAlgorithm;
						dsaProvider.ImportParameters((DSAParameters)key);
						result = dsaProvider.VerifyHash(hash, hashName, signature);
						return result;
					}
					DsaSigner dsaSigner = (DsaSigner)asymmetricAlgorithm;
					dsaSigner.Od((DSAParameters)key);
					result = dsaSigner.R(hash, hashName, signature);
					return result;
				}
			}
			catch (CryptographicException)
			{
			}
			result = false;
			return result;
		}

		public static byte[] EncryptWithKey(object key, byte[] data, bool useOaep)
		{
			string text = "UNKNOWN";
			if (key is RSAParameters)
			{
				text = "RSA";
				AsymmetricAlgorithm asymmetricAlgorithm = CryptoHelper.CreateAsymmetric(text);
				if (asymmetricAlgorithm is RSACryptoServiceProvider)
				{
					RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
					rsaProvider.ImportParameters((RSAParameters)key);
					return rsaProvider.Encrypt(data, useOaep);
				}
				PaddedRsa paddedRsa = (PaddedRsa)asymmetricAlgorithm;
				paddedRsa.ImportParameters((RSAParameters)key);
				return paddedRsa.Encrypt(data, useOaep);
			}
			else
			{
				if (key is DSAParameters)
				{
					text = "DSA";
				}
				throw new CryptographicException("Algorithm \"" + text + "\" cannot be used to for public-key data encryption.");
			}
		}

		public static byte[] DecryptWithKey(object key, byte[] data, bool useOaep)
		{
			string text = "UNKNOWN";
			if (key is RSAParameters)
			{
				text = "RSA";
				AsymmetricAlgorithm asymmetricAlgorithm = CryptoHelper.CreateAsymmetric(text);
				if (asymmetricAlgorithm is RSACryptoServiceProvider)
				{
					RSACryptoServiceProvider rsaProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
					rsaProvider.ImportParameters((RSAParameters)key);
					return rsaProvider.Decrypt(data, useOaep);
				}
				PaddedRsa paddedRsa = (PaddedRsa)asymmetricAlgorithm;
				paddedRsa.ImportParameters((RSAParameters)key);
				return paddedRsa.Decrypt(data, useOaep);
			}
			else
			{
				if (key is DSAParameters)
				{
					text = "DSA";
				}
				throw new CryptographicException("Algorithm \"" + text + "\" cannot be used to for public-key data decryption.");
			}
		}

		public static byte[] ToUnsignedBytes(BigNumber value)
		{
			// Drops the single zero sign byte that a two's-complement array carries when the top
			// bit of the magnitude is set.
			return CryptoHelper.TrimLeadingZero(value.ToByteArray());
		}

		public static byte[] TrimLeadingZero(byte[] data)
		{
			byte[] result;
			// Removes at most one zero byte: {0x00, 0x80} becomes {0x80}, and {0x00, 0x00, 0x01}
			// keeps one zero. An empty array throws IndexOutOfRangeException.
			if (data[0] == 0)
			{
				byte[] array = new byte[data.Length - 1];
				Array.Copy(data, 1, array, 0, array.Length);
				result = array;
				return result;
			}
			result = data;
			return result;
		}

		public static int GetMinKeySize(KeySizes sizes)
		{
			return sizes.MinSize;
		}

		public static int GetMaxKeySize(KeySizes sizes)
		{
			return sizes.MaxSize;
		}

		public static int GetSkipSize(KeySizes sizes)
		{
			return sizes.SkipSize;
		}

		/// <summary>
		/// Accepts a size that lies inside any entry and sits a whole number of skips above that
		/// entry's minimum. For KeySizes(128, 256, 64), 192 passes (64 % 64 == 0) and 160 fails. A
		/// skip of zero accepts any size in range.
		/// </summary>
		public static bool IsValidKeySize(KeySizes[] legalSizes, int size)
		{
			bool result;
			for (int i = 0; i < legalSizes.Length; i++)
			{
				KeySizes sizes = legalSizes[i];
				if (size >= CryptoHelper.GetMinKeySize(sizes) && size <= CryptoHelper.GetMaxKeySize(sizes))
				{
					int num = size - CryptoHelper.GetMinKeySize(sizes);
					if (CryptoHelper.GetSkipSize(sizes) == 0 || num % CryptoHelper.GetSkipSize(sizes) == 0)
					{
						result = true;
						return result;
					}
				}
			}
			result = false;
			return result;
		}

		public static void ThrowInvalidKeySize(KeySizes[] legalSizes)
		{
			// Across all entries, the message reports the smallest minimum, the largest maximum
			// and the first nonzero skip. For entries (128,128,0) and (256,256,0), the skip stays
			// 0. An empty table reports zeros. The method always throws.
			int minSize = 0;
			int maxSize = 0;
			int skipSize = 0;
			int index = 0;
			while (index < legalSizes.Length)
			{
				KeySizes keySizes = legalSizes[index];
				if (minSize == 0 || CryptoHelper.GetMinKeySize(keySizes) < minSize)
				{
					minSize = CryptoHelper.GetMinKeySize(keySizes);
				}
				if (maxSize == 0 || CryptoHelper.GetMaxKeySize(keySizes) > maxSize)
				{
					maxSize = CryptoHelper.GetMaxKeySize(keySizes);
				}
				if (skipSize == 0)
				{
					skipSize = CryptoHelper.GetSkipSize(keySizes);
				}
				index++;
			}
			throw new CryptographicException(string.Concat(new object[]
			{
				"Invalid key size: must be a multiple of ",
				skipSize,
				" bits between ",
				minSize,
				" and ",
				maxSize,
				"."
			}));
		}

		/// <summary>
		/// Returns value mod modulus when that remainder lies in [lower, upper]. For a zero
		/// remainder it recurses on a halved modulus when bit 0 is set, and otherwise sieves the
		/// range for a candidate that passes hr(20).
		/// </summary>
		private static BigNumber FindInRange(BigNumber lower, BigNumber upper, BigNumber value, BigNumber modulus)
		{
			BigNumber candidate = value.mod(modulus);
			BigNumber two = BigNumber.valueOf(2L);
			BigNumber result;
			// Any remainder other than one is returned only when it lies inside [lower, upper];
			// otherwise the result is null.
			if (!candidate.Equals(BigNumber.ONE))
			{
				if (lower.compareTo(candidate) > 0 || candidate.compareTo(upper) > 0)
				{
					result = null;
				}
				else
				{
					result = candidate;
				}
			}
			else if (modulus.hi(0))
			{
				// Recurses with value replaced by ((1 − value) mod 2) · modulus + value and with
				// the modulus doubled.
				result = CryptoHelper.FindInRange(lower, upper, BigNumber.ONE.subtract(value).mod(two).multiply(modulus).add(value), modulus.multiply(two));
			}
			else
			{
				// Raises lower to lower + ((value − lower) mod modulus), a number congruent to
				// value. For lower 11, value 3 and modulus 7, this gives 11 + 6 = 17.
				lower = value.subtract(lower).mod(modulus).add(lower);
				if (lower.compareTo(upper) == 1)
				{
					result = null;
				}
				else
				{
					PrimeSieve sieve = new PrimeSieve(lower, upper, modulus);
					for (lower = sieve.NextCandidate(); lower != null; lower = sieve.NextCandidate())
					{
						if (lower.hr(20))
						{
							result = lower;
							return result;
						}
					}
					result = null;
				}
			}
			return result;
		}

		public static BigNumber GenerateModularRoot(BigNumber lower, BigNumber upper, BigNumber value, BigNumber modulus, Random random)
		{
			// The attempt counter keeps rising past 16, so the deterministic search on attempt 16
			// runs at most once. All other attempts are random.
			int attempts = 0;
			BigNumber result;
			while (true)
			{
				if (++attempts == 16)
				{
					// On attempt 16 the whole range is searched from lower. No hit ends the method
					// with null. first is returned only if a second search starting at first
					// itself finds nothing; otherwise another random attempt follows.
					BigNumber first = CryptoHelper.FindInRange(lower, upper, value, modulus);
					if (first == null)
					{
						result = null;
						break;
					}
					if (CryptoHelper.FindInRange(first, upper, value, modulus) == null)
					{
						result = first;
						break;
					}
				}
				BigNumber range = upper.subtract(lower);
				BigNumber candidate;
				do
				{
					// Rejection sampling: numbers of range's bit length are drawn until one is at
					// most range, which gives a start offset in [0, range].
					candidate = new BigNumber(range.bitLength(), random);
				}
				while (candidate.compareTo(range) > 0);
				candidate = candidate.add(lower);
				// Each search window spans modulus times upper's bit length and is clipped at
				// upper. For a 512-bit upper, the window is 512 moduli wide.
				BigNumber limit = candidate.add(modulus.multiply(BigNumber.valueOf((long)upper.bitLength())));
				if (limit.compareTo(upper) > 0)
				{
					limit = upper;
				}
				candidate = CryptoHelper.FindInRange(candidate, limit, value, modulus);
				if (candidate != null)
				{
					result = candidate;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a DER SEQUENCE of two INTEGERs (0x30, then 0x02, 0x02) into parts.R and parts.S.
		/// It accepts long-form lengths up to 4 bytes, but each INTEGER only in short form, up to
		/// 127 bytes.
		/// </summary>
		public static bool TryDecodeSignatureParts(byte[] data, SignatureParts parts)
		{
			int length = (data == null) ? 0 : data.Length;
			int pos = 0;
			// Input shorter than six bytes is rejected before any indexing.
			if (length < 6)
			{
				return false;
			}
			int sequenceLength = 0;
			if (data[pos++] != 48)
			{
				return false;
			}
			int size = data[pos++] & 255;
			// A set high bit means long form, and the low seven bits give the count of length
			// bytes. The bytes 0x81 0x88 give a length of 136.
			if ((size & 128) > 0)
			{
				size &= -129;
				if (size > 4)
				{
					return false;
				}
				int i = 0;
				while (i < size)
				{
					if (pos >= length)
					{
						return false;
					}
					sequenceLength = (sequenceLength << 8 | (data[pos++] & 255));
					i++;
				}
			}
			else
			{
				sequenceLength = size;
			}
			// The declared sequence length is only checked to fit inside data. It is never
			// compared with the INTEGERs inside it.
			if (pos + sequenceLength > length)
			{
				return false;
			}
			if (data[pos++] != 2)
			{
				return false;
			}
			// The R length is not checked before copying, so an R running past the array makes
			// Array.Copy throw ArgumentException instead of returning false.
			size = (data[pos++] & 255);
			parts.R = new byte[size];
			Array.Copy(data, pos, parts.R, 0, size);
			pos += size;
			if (pos >= length)
			{
				return false;
			}
			if (data[pos++] != 2 || pos >= length)
			{
				return false;
			}
			size = (data[pos++] & 255);
			if (pos + size > length)
			{
				return false;
			}
			parts.S = new byte[size];
			Array.Copy(data, pos, parts.S, 0, size);
			// Bytes after S are ignored.
			return true;
		}

		public static byte[] EncodeDerInteger(byte[] value)
		{
			byte[] result = value;
			int length = value.Length;
			// A value longer than one byte with its top bit set gets a zero byte prepended, so
			// {0x80, 0x01} becomes {0x00, 0x80, 0x01}. A lone byte of 0x80 or above is left as is.
			if (length > 1 && (value[0] & 255) >= 128)
			{
				result = new byte[length + 1];
				Array.Copy(value, 0, result, 1, length);
			}
			else if (length > 2 && value[0] == 0 && (value[1] & 255) < 128)
			{
				result = new byte[length - 1];
				Array.Copy(value, 1, result, 0, result.Length);
			}
			return result;
		}

		public static byte[] EncodeDerSequence(byte[] first, byte[] second)
		{
			int pos = 0;
			first = CryptoHelper.EncodeDerInteger(first);
			second = CryptoHelper.EncodeDerInteger(second);
			// The 4 counts the tag and one-byte length of each INTEGER. Two 32-byte values with
			// their top bits set grow to 33 bytes each, giving 70. That is short form, and the
			// output is 72 bytes.
			int length = first.Length + second.Length + 4;
			byte[] result;
			// When bit 7 of the length is set, the long form 0x81 is written, followed by a single
			// length byte.
			if ((length & 128) > 0)
			{
				result = new byte[length + 3];
				result[pos++] = 48;
				result[pos++] = 129;
			}
			else
			{
				result = new byte[length + 2];
				result[pos++] = 48;
			}
			result[pos++] = (byte)(length & 255);
			result[pos++] = 2;
			result[pos++] = (byte)(first.Length & 255);
			Array.Copy(first, 0, result, pos, first.Length);
			pos += first.Length;
			result[pos++] = 2;
			result[pos++] = (byte)(second.Length & 255);
			Array.Copy(second, 0, result, pos, second.Length);
			return result;
		}
	}
}
