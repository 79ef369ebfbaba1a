/*
 * Implements the HMAC pad scheme over a 64-byte block for any supplied HashAlgorithm. NormalizeKey
 * turns a key of any length into exactly 64 bytes. ComputeHmac XORs that key with the 0x36 and
 * 0x5c pads and hashes in an inner and an outer pass. Subclasses keep the normalized key and call
 * ComputeHmac for each message.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec 
{

	internal class HmacCore 
	{
		private const int BlockSize = 64;
		private const int InnerPad = 0x36;
		private const int OuterPad = 0x5c;

        /// <summary>
        /// The key must be at least 64 bytes, as NormalizeKey returns, because both pad loops read
        /// key[0] through key[63]; a shorter key throws IndexOutOfRangeException. The outer input
        /// is sized for 64 pad bytes plus the inner digest, for example 80 bytes with a 16-byte
        /// digest.
        /// </summary>
        internal static byte[] ComputeHmac(HashAlgorithm algorithm, byte[] key, byte[] data)
		{
			byte[] inner = new Byte[HmacCore.BlockSize];
			for (int index = 0; index < HmacCore.BlockSize; index++) {
				inner[index] = (byte)(key[index] ^ HmacCore.InnerPad);
			}
			byte[] outer = new Byte[HmacCore.BlockSize];
			for (int index = 0; index < HmacCore.BlockSize; index++) {
				outer[index] = (byte)(key[index] ^ HmacCore.OuterPad);
			}
			byte[] innerInput = new Byte[HmacCore.BlockSize + data.Length];
			Clock.c(inner, 0, innerInput, 0, HmacCore.BlockSize);
			Clock.c(data, 0, innerInput, HmacCore.BlockSize, data.Length);
			object innerHash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(algorithm, innerInput, 290, 296);
			object outerInput = new Byte[HmacCore.BlockSize + ((innerHash as byte[]).Length)];
			Clock.c(outer, 0, outerInput as byte[], 0, HmacCore.BlockSize);
			Clock.c(innerHash as byte[], 0, outerInput as byte[], HmacCore.BlockSize, (innerHash as byte[]).Length);
			return ReplaySocket.ComputeKeyedHash<HashAlgorithm>(algorithm, outerInput as byte[], 248, 242);
		}

        internal static byte[] NormalizeKey(HashAlgorithm algorithm, byte[] key)
		{
			object padded;
			object result;
			// A key longer than the block is hashed first, so a 100-byte key shrinks to the digest
			// length. The key then goes into a new 64-byte array, and the bytes past the key
			// length stay zero.
			bool tooLong = key.Length > HmacCore.BlockSize;
			if (tooLong) {
				key = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(algorithm, key, 505, 499);
			}
			padded = new Byte[HmacCore.BlockSize];
			Clock.c(key, 0, padded as byte[], 0, MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(HmacCore.BlockSize, key.Length, 639, 'Ƀ'));
			result = padded as byte[];
			return result as byte[];
		}

		public HmacCore()
		{
		}
	}
}
