using MelmeTro.ApiOps;
using System;
using System.Security.Cryptography;
using System.Xml;
namespace kwo170n
{
	/// <summary>
	/// Key expansion that stretches a key and seed into any number of bytes through chained keyed
	/// hashing.
	/// </summary>
	internal sealed class RRR
	{
		internal sealed class r
		{
			internal Xj C;
			internal Xj x;
		}
		public static byte[] w(byte[] key, byte[] seed, int length)
		{
			object hash = new RkZ(key);
			byte[] result = RRR.Expand((Asn1Codec.HmacBase)hash, seed, length);
			return result;
		}
		public static byte[] Q(byte[] key, byte[] seed, int length)
		{
			object hash = new Rnk(key);
			byte[] result = RRR.Expand(hash as Asn1Codec.HmacBase, seed, length);
			return result;
		}
		/// <summary>
		/// Splits the key into two halves, expands each with a different keyed hash and XORs the
		/// results. For an odd length the middle byte is skipped, e.g. 5 bytes give halves 0-1 and
		/// 3-4.
		/// </summary>
		public static byte[] C(byte[] key, byte[] seed, int length)
		{
			int keyLength = key.Length;
			int halfLength = (int)nMM.i(keyLength / 2d, 273, 374);
			byte[] firstHalf = new byte[halfLength];
			byte[] secondHalf = new byte[halfLength];
			nFj.x<System.Array, System.Array>(key, 0, firstHalf, 0, halfLength, 895, 815);
			nFj.x<System.Array, System.Array>(key, keyLength - halfLength, secondHalf, 0, halfLength, 320, 272);
			Asn1Codec.HmacBase firstHash = new RRF(firstHalf);
			object secondHash = new Rki(secondHalf);
			byte[] firstBytes = RRR.Expand(firstHash, seed, length);
			byte[] secondBytes = RRR.Expand((Asn1Codec.HmacBase)secondHash, seed, length);
			byte[] result = new byte[firstBytes.Length];
			int index = 0;
			while (index < result.Length)
			{
				result[index] = (byte)(firstBytes[index] ^ secondBytes[index]);
				index++;
			}
			return result;
		}
		/// <summary>
		/// Each round hashes a prefix of repeated label bytes, then key, then salt, and hashes the
		/// key with that digest; block n uses n copies of label 65+n-1.
		/// </summary>
		public static byte[] N(byte[] key, byte[] salt, int length)
		{
			HashAlgorithm md5 = (HashAlgorithm)EnR.Q<string>("MD5", 506, 453);
			HashAlgorithm sha1 = (HashAlgorithm)EnR.Q<string>("SHA1", 243, 204);
			byte label = 65;
			byte[] result = new byte[length];
			// The prefix buffer allows at most 100 rounds; a longer output would overrun it.
			byte[] prefix = new byte[100];
			int count = 1;
			int remaining = result.Length;
			int offset = 0;
			while (remaining > 0)
			{
				int index = 0;
				while (index < count)
				{
					prefix[index] = label;
					index++;
				}
				sha1.Initialize();
				sha1.TransformBlock(prefix, 0, count, prefix, 0);
				sha1.TransformBlock(key, 0, key.Length, key, 0);
				sha1.TransformFinalBlock(salt, 0, salt.Length);
				byte[] digest = sha1.Hash;
				md5.Initialize();
				md5.TransformBlock(key, 0, key.Length, key, 0);
				md5.TransformFinalBlock(digest, 0, digest.Length);
				digest = md5.Hash;
				nFj.x<System.Array, System.Array>(digest, 0, result, offset, System.Math.Min(digest.Length, remaining), 387, 467);
				remaining -= digest.Length;
				offset += digest.Length;
				count++;
				label += 1;
			}
			return result;
		}
		/// <summary>
		/// Each step re-hashes the previous chain value; the output block is the hash of (chain
		/// value followed by seed).
		/// </summary>
		private static byte[] Expand(Asn1Codec.HmacBase hash, byte[] seed, int length)
		{
			byte[] result = new byte[length];
			byte[] current = seed;
			// Hash size in bits divided by 8 gives the chain value length in bytes.
			int hashLength = MelmeTro.ApiOps.TestConnection.G<HashAlgorithm>(hash, 1021, 969) / 8;
			byte[] buffer = new byte[hashLength + seed.Length];
			// The seed stays fixed at the end of the buffer; only the front part changes each
			// round.
			nFj.x<System.Array, System.Array>(seed, 0, buffer, hashLength, seed.Length, 423, 503);
			int remaining = length;
			int offset = 0;
			while (remaining > 0)
			{
				byte[] next = (byte[])ndF.T<System.Array>(ComputeHashProxy.t<HashAlgorithm>(hash, current, 58, 44), 'ǃ', 'ǹ');
				nFj.x<System.Array, System.Array>(next, 0, buffer, 0, next.Length, 81, 1);
				byte[] block = (byte[])ndF.T<System.Array>(ComputeHashProxy.t<HashAlgorithm>(hash, buffer, 581, 595), '˹', '˃');
				// The last block is cut to the bytes still needed.
				int count = MathMinProxy.j(block.Length, remaining, 349, 303);
				System.Array.Copy(block, 0, result, offset, count);
				offset += count;
				remaining -= count;
				current = next;
			}
			return result;
		}
		internal static void I<T0, T1, T2, T3>(T1 writer, T2 prefix, T0 localName, T3 ns, short check1, short check2) where T0 : class where T1 : XmlWriter where T2 : class where T3 : class
		{
			writer.WriteStartElement((string)(object)prefix, (string)(object)localName, (string)(object)ns);
		}
	}
}
