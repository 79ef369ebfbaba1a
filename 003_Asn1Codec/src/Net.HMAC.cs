using System;
using System.Security.Cryptography;


namespace Asn1Codec
{
	internal class HmacHelper
	{
		private const int BlockSize = 64;
		/// <summary>
		/// These are the HMAC inner and outer pad bytes, 0x36 and 0x5C.
		/// </summary>
		private const int InnerPad = 54;
		private const int OuterPad = 92;

		/// <summary>
		/// key must hold at least 64 bytes, or the pad loops index past its end. Pass it through
		/// NormalizeKey first.
		/// </summary>
		internal static byte[] ComputeHmac(HashAlgorithm hash, byte[] key, byte[] data) {
			byte[] innerKey = new byte[BlockSize];
			for (int index = 0; index < BlockSize; index++) {
				innerKey[index] = (byte)(key[index] ^ InnerPad);
			}

			byte[] outerKey = new byte[BlockSize];
			for (int index = 0; index < BlockSize; index++) {
				outerKey[index] = (byte)(key[index] ^ OuterPad);
			}

			// Inner hash over (key XOR ipad) followed by data. Empty data gives a 64-byte input.
			byte[] innerInput = new byte[BlockSize + data.Length];
			ArrayCopier.Copy(innerKey, 0, innerInput, 0, BlockSize);
			ArrayCopier.Copy(data, 0, innerInput, BlockSize, data.Length);
			byte[] innerHash = Asn1DigestReader.ComputeDigest<HashAlgorithm>(hash, innerInput, 744, 655);
			// Outer hash over (key XOR opad) followed by the inner digest. For MD5 this is 64 + 16
			// = 80 bytes.
			byte[] outerInput = new byte[BlockSize + innerHash.Length];
			ArrayCopier.Copy(outerKey, 0, outerInput, 0, BlockSize);
			ArrayCopier.Copy(innerHash, 0, outerInput, BlockSize, innerHash.Length);
			return Asn1DigestReader.ComputeDigest<HashAlgorithm>(hash, outerInput, 959, 984);
		}

		internal static byte[] NormalizeKey(HashAlgorithm hash, byte[] key) {
			// Keys longer than the block are hashed first. A 100-byte key becomes 16 bytes under
			// MD5, then it is zero-padded to 64.
			if (key.Length > BlockSize) {
				key = Asn1DigestReader.ComputeDigest<HashAlgorithm>(hash, key, 572, 603);
			}

			// Shorter keys are right-padded with zeros to exactly 64 bytes.
			byte[] normalized = new byte[BlockSize];
			ArrayCopier.Copy(key, 0, normalized, 0, ClampHelper.Min(BlockSize, key.Length, 'E', 108));
			return normalized;
		}

		public HmacHelper() {
		}

		internal static System.Net.ICredentials GetDefaultCredentials(char key, char salt) {
			return System.Net.CredentialCache.DefaultCredentials;
		}

		internal static byte[] ReadCertificateExtension(nint handle, short key, short salt) {
			return (byte[])nsoftware.Sys.Internal.Public.CertLib.GetExtensionValue(handle);
		}
	}
}
