using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class CombinedHashAlgorithm : HashAlgorithm
	{
		private HashAlgorithm secondHash;

		private XmlNode2.HashHolder firstHash;

		public CombinedHashAlgorithm()
		{
			// The 288-bit size is 36 bytes, which is a 16-byte MD5 digest followed by a 20-byte
			// SHA1 digest, as assembled in HashFinal.
			HashSizeValue = 288;
			try
			{
				HashDigestField.InitializeHash<HashAlgorithm>(this, 99, '>');
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The same input goes to both hashes, so the two digests always cover identical data.
		/// </summary>
		protected override void HashCore(byte[] data, int offset, int count)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			CacheEntry4.TransformBlocks<HashAlgorithm>(firstHash.Algorithm, data, offset, count, data, offset, 'Ŕ', 295);
			secondHash.TransformBlock(data, offset, count, data, offset);
		}

		protected override byte[] HashFinal()
		{
			// Finishing each hash with an empty final block closes it without adding more input.
			object empty = new byte[0];
			MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(firstHash.Algorithm, (byte[])empty, 0, ((byte[])empty).Length, 169, 219);
			MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(secondHash, (byte[])empty, 0, ((byte[])empty).Length, 411, 489);
			object firstValue = CryptoHelper3.GetHashValue(firstHash.Algorithm);
			object secondValue = CryptoHelper3.GetHashValue(secondHash);
			// The output is the first digest followed by the second. The second digest starts at
			// the first digest's length, so this order must match the size set in the constructor.
			HashValue = (byte[])new byte[HashSizeValue / 8];
			ArrayCopier.Copy<Array, Array>((byte[])firstValue, 0, HashValue, 0, ((byte[])firstValue).Length, 'ɤ', 616);
			Array.Copy((Array)(byte[])secondValue, 0, (Array)HashValue, ((byte[])firstValue).Length, ((byte[])secondValue).Length);
			return HashValue;
		}

		/// <summary>
		/// This creates fresh MD5 and SHA1 instances, discarding any partial state from an earlier
		/// hash.
		/// </summary>
		public override void Initialize()
		{
			CombinedHashAlgorithm self = this;
			object md5 = new Md5Hash();
			self.firstHash.Algorithm = md5 as HashAlgorithm;
			secondHash = ThisQuarterRange.CreateHashAlgorithm<string>("SHA1", 'ɂ', 'Ƚ');
		}
	}
}
