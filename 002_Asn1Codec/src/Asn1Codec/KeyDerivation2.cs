using System;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Derives key material from a secret and seed with the legacy SSL and TLS expansion schemes;
	/// output length always equals the requested length.
	/// </summary>
	internal sealed partial class KeyDerivation2
	{
		public static byte[] DeriveWithKeyedHash(byte[] secret, byte[] seed, int length)
		{
			HmacSha2562 hmac = new HmacSha2562(secret);
			return KeyDerivation2.Expand(hmac, seed, length);
		}

		public static byte[] DeriveWithHmac(byte[] secret, byte[] seed, int length)
		{
			HmacSha3842 hmac = new HmacSha3842(secret);
			return KeyDerivation2.Expand(hmac, seed, length);
		}

		public static byte[] DeriveXorSplit(byte[] secret, byte[] seed, int length)
		{
			int secretLength = secret.Length;
			// Halves overlap by one byte when the secret length is odd, e.g. 5 bytes gives half 3,
			// taking bytes 0-2 and 2-4.
			int half = (int)RdnSequence.RoundUp((double)secretLength / 2.0, 781, 775);
			byte[] firstHalf = new byte[half];
			byte[] secondHalf = new byte[half];
			Clock.c(secret, 0, firstHalf, 0, half);
			Clock.c(secret, secretLength - half, secondHalf, 0, half);
			HmacMd53 md5 = new HmacMd53(firstHalf);
			HmacSha12 sha1 = new HmacSha12(secondHalf);
			// Both streams are expanded from the same seed to the same length so they can be XORed
			// byte for byte.
			byte[] md5Output = KeyDerivation2.Expand(md5, seed, length);
			byte[] sha1Output = KeyDerivation2.Expand(sha1, seed, length);
			byte[] result = new byte[md5Output.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (byte)(md5Output[i] ^ sha1Output[i]);
			}
			return result;
		}

		public static byte[] DeriveLegacyPbkdf1(byte[] secret, byte[] seed, int length)
		{
			IDisposable md5 = ThisQuarterRange.CreateHashAlgorithm<string>("MD5", '\u007F', '\0');
			object sha1 = ThisQuarterRange.CreateHashAlgorithm<string>("SHA1", '̃', 'ͼ');
			byte label = 65;
			byte[] result = new byte[length];
			byte[] pad = new byte[100];
			int count = 1;
			int remaining = result.Length;
			int offset = 0;
			// Each round appends one 16-byte MD5 digest; the final round copies only the bytes
			// still wanted, so a length that is not a multiple of 16 gets a prefix of that digest.
			while (remaining > 0)
			{
				// Round n prefixes n copies of the label byte, so round 1 uses one byte 65, round
				// 2 two bytes 66, and so on; the 100-byte pad bounds the round count.
				for (int i = 0; i < count; i++)
				{
					pad[i] = label;
				}
				HashDigestField.InitializeHash<HashAlgorithm>((HashAlgorithm)sha1, 681, '˴');
				CacheEntry4.TransformBlocks<HashAlgorithm>((HashAlgorithm)sha1, pad, 0, count, pad, 0, '̖', 869);
				CacheEntry4.TransformBlocks<HashAlgorithm>((HashAlgorithm)sha1, secret, 0, secret.Length, secret, 0, 'ő', 290);
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>((HashAlgorithm)sha1, seed, 0, seed.Length, 160, 210);
				byte[] innerHash = CryptoHelper3.GetHashValue((HashAlgorithm)sha1);
				HashDigestField.InitializeHash<HashAlgorithm>((HashAlgorithm)md5, 789, '͈');
				CacheEntry4.TransformBlocks<HashAlgorithm>((HashAlgorithm)md5, secret, 0, secret.Length, secret, 0, '\u001f', 108);
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>((HashAlgorithm)md5, innerHash, 0, innerHash.Length, 443, 457);
				byte[] outerHash = CryptoHelper3.GetHashValue((HashAlgorithm)md5);
				Clock.c(outerHash, 0, result, offset, Math.Min(outerHash.Length, remaining));
				remaining -= outerHash.Length;
				offset += outerHash.Length;
				count++;
				label++;
			}
			return result;
		}

		/// <summary>
		/// Chained expansion: each step hashes the previous chain value, then hashes that value
		/// followed by the seed to produce one output block.
		/// </summary>
		private static byte[] Expand(HmacBase hmac, byte[] seed, int length)
		{
			byte[] result = new byte[length];
			byte[] previous = seed;
			int hashLength = HeaderField.GetHashSize<HashAlgorithm>(hmac, 830, 808) / 8;
			// Buffer layout is chain value first, seed after, so only the leading hashLength bytes
			// are rewritten per round.
			byte[] buffer = new byte[hashLength + seed.Length];
			Clock.c(seed, 0, buffer, hashLength, seed.Length);
			int remaining = length;
			int offset = 0;
			while (remaining > 0)
			{
				byte[] current = (byte[])EncryptingStream.CloneValue<Array>(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hmac, previous, 600, 594), 299, 364);
				Clock.c(current, 0, buffer, 0, current.Length);
				byte[] block = (byte[])EncryptingStream.CloneValue<Array>(ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hmac, buffer, 451, 457), 608, 551);
				// The last block is truncated to what remains, so a 48-byte request with a 32-byte
				// hash takes 32 then 16 bytes.
				int count = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(block.Length, remaining, 301, 'đ');
				Clock.c(block, 0, result, offset, count);
				offset += count;
				remaining -= count;
				previous = current;
			}
			return result;
		}

	}
}
