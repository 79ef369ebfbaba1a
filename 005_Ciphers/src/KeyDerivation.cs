/*
 * Derives keying material of a requested length from a secret and a seed. Expand chains a keyed
 * hash: each round hashes the previous chain value, then hashes that new value followed by the
 * seed to produce output bytes. DeriveCombined XORs the Expand outputs of two keyed hashes, each
 * keyed from one part of the secret. DeriveHashChain uses plain hashes instead, fed with a growing
 * label prefix. The remaining helpers are guarded conversions that return fixed values when the
 * guard fails.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using MelmeTro;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using KeyedHashBase = Asn1Codec.HmacBase;
using HmacMd5Hash = Asn1Codec.HmacMd53;
using Sha1Hash = Asn1Codec.HmacSha12;

namespace Ciphers
{
	internal sealed class KeyDerivation
	{
		internal sealed class DecodeState
		{
			internal int Index;

			internal int Length;

			internal int Count;

			internal bool IsFinal;

			internal bool IsPadded;

			internal char Separator;

			internal bool IsOpen;

			internal bool IsReady;

			internal bool HasData;
		}

		public static byte[] DeriveWithHmacSha1 (byte[] secret, byte[] seed, int length)
		{
			KeyedHashBase hmac = new Asn1Codec.HmacSha2562 (secret);
			byte[] result = Expand (hmac, seed, length);
			return result;
		}

		public static byte[] DeriveWithHmacSha256 (byte[] secret, byte[] seed, int length)
		{
			KeyedHashBase hmac = new Asn1Codec.HmacSha3842 (secret);
			byte[] result = Expand (hmac, seed, length);
			return result;
		}

		public static byte[] DeriveCombined (byte[] secret, byte[] seed, int length)
		{
			int secretLength = secret.Length;
			// Both parts get this same size; the first part is copied from the start of the secret
			// and the second from its end.
			int half = (int)MathUtil.P (secretLength / 2d, 290, 268);
			byte[] firstHalf = new byte[half];
			byte[] secondHalf = new byte[half];
			ArrayUtil.m (secret, 0, firstHalf, 0, half);
			ArrayUtil.m (secret, secretLength - half, secondHalf, 0, half);
			KeyedHashAlgorithm md5Hmac = new HmacMd5Hash (firstHalf);
			KeyedHashAlgorithm sha1Hmac = new Sha1Hash (secondHalf);
			byte[] md5Output = Expand (md5Hmac as KeyedHashBase, seed, length);
			byte[] sha1Output = Expand (sha1Hmac as KeyedHashBase, seed, length);
			// Both Expand calls return arrays of the requested length, so the XOR runs byte by
			// byte over that full length.
			byte[] result = new byte[md5Output.Length];
			for (int i = 0; i < result.Length; i++) {
				result [i] = (byte)(md5Output [i] ^ sha1Output [i]);
			}
			return result;
		}

		public static byte[] DeriveHashChain (byte[] secret, byte[] seed, int length)
		{
			HashAlgorithm md5 = (HashAlgorithm)TeaCipher.CreateHashAlgorithm<string> ("MD5", 299, 280);
			HashAlgorithm sha1 = (HashAlgorithm)TeaCipher.CreateHashAlgorithm<string> ("SHA1", 644, 695);
			byte label = 65;
			byte[] output = new byte[length];
			// Block n is prefixed with n copies of its label: block 1 gets one byte 65, block 2
			// gets two bytes 66, and so on. Because this array holds 100 bytes, the requested
			// length must need no more than 100 blocks.
			byte[] prefix = new byte[100];
			int count = 1;
			int remaining = output.Length;
			int offset = 0;
			while (remaining > 0) {
				for (int j = 0; j < count; j++) {
					prefix [j] = label;
				}
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm> (sha1, 456, '\u01e1');
				// The calls on sha1 take the first count prefix bytes, then the secret, then the
				// seed; the hash value becomes inner, which md5 then takes after the secret.
				HashBlockWriter.Q<HashAlgorithm> (sha1, prefix, 0, count, prefix, 0, 536, 632);
				HashBlockWriter.Q<HashAlgorithm> (sha1, secret, 0, secret.Length, secret, 0, 345, 313);
				ZipEntryMetadata.FinalizeTransform<HashAlgorithm> (sha1, seed, 0, seed.Length, 268, 293);
				byte[] inner = (byte[])CryptoBridge.GetHashValue (sha1);
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm> (md5, 871, '\u034e');
				HashBlockWriter.Q<HashAlgorithm> (md5, secret, 0, secret.Length, secret, 0, 315, 347);
				ZipEntryMetadata.FinalizeTransform<HashAlgorithm> (md5, inner, 0, inner.Length, 258, 299);
				byte[] block = (byte[])CryptoBridge.GetHashValue (md5);
				// Only the bytes still needed are copied. For example, length 40 with 16-byte
				// blocks copies 16, 16, then 8. remaining may go negative after the last block,
				// which ends the loop.
				ArrayUtil.m (block, 0, output, offset, System.Math.Min (block.Length, remaining));
				remaining -= block.Length;
				offset += block.Length;
				count++;
				label += 1;
			}
			return output;
		}

		/// <summary>
		/// Returns an empty array for length 0, because the loop never runs.
		/// </summary>
		private static byte[] Expand (KeyedHashBase hmac, byte[] seed, int length)
		{
			byte[] output = new byte[length];
			byte[] previous = seed;
			// The first hashLength bytes of buffer hold the current chain value and the seed
			// follows them. Each chain value must therefore be exactly hashLength bytes long, so
			// that it fills this prefix.
			int hashLength = ZipCryptoKeys.GetHashLength<HashAlgorithm> (hmac, 80, 115) / 8;
			byte[] buffer = new byte[hashLength + seed.Length];
			ArrayUtil.m (seed, 0, buffer, hashLength, seed.Length);
			int remaining = length;
			int offset = 0;
			while (remaining > 0) {
				// The first chain value is computed from the seed itself. Each later value is
				// computed from the one before it, kept in previous.
				byte[] next = (byte[])CryptoUtil.CloneArray<Array> (WideStateCipher.HashBytes<HashAlgorithm> (hmac, previous, '\u0126', 365), 808, '\u0314');
				ArrayUtil.m (next, 0, buffer, 0, next.Length);
				byte[] block = (byte[])CryptoUtil.CloneArray<Array> (WideStateCipher.HashBytes<HashAlgorithm> (hmac, buffer, '\u00fe', 181), 525, '\u0231');
				// For a 50-byte request with 20-byte blocks, this takes 20, 20, then 10 bytes.
				int take = SpecialFolderEntry.Minimum (block.Length, remaining, 379, 364);
				ArrayUtil.m (block, 0, output, offset, take);
				offset += take;
				remaining -= take;
				previous = next;
			}
			return output;
		}

		internal static long IntPtrToLong (ref IntPtr handle, int key, short check)
		{
			// Returns 4 instead of the handle's value unless key XOR check equals 51.
			if (((key ^ check) - 51) != 0) {
				return 4L;
			}
			return handle.ToInt64 ();
		}

		internal static long ParseInt64<T0> (T0 value, int key, short check) where T0 : class
		{
			if (((check ^ key) - 101) != 0) {
				return 14L;
			}
			return Convert.ToInt64 ((string)(object)value);
		}
	}
}
