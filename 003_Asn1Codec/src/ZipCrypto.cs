/*
 * Keeps three 32-bit key words for a byte-wise key stream. InitializeKeys loads fixed starting
 * words and mixes in the key bytes, UpdateKeys advances the words by one byte, and
 * GetKeyStreamByte derives the next key byte from the third word.
 */
namespace Asn1Codec
{
	internal sealed class ZipCrypto
	{
		private HashTransform.HashWords keys;

		public ZipCrypto()
		{
			this.keys = new HashTransform.HashWords();
			this.keys.Word0 = 0u;
			this.keys.Word1 = 0u;
			this.keys.Word2 = 0u;
		}

		public ZipCrypto(byte[] key)
		{
			this.keys = new HashTransform.HashWords();
			this.keys.Word0 = 0u;
			this.keys.Word1 = 0u;
			this.keys.Word2 = 0u;
			this.InitializeKeys(key);
		}

		public void InitializeKeys(byte[] key)
		{
			this.keys.Word0 = 305419896u;
			this.keys.Word1 = 591751049u;
			this.keys.Word2 = 878082192u;
			this.UpdateKeysFromBuffer(key);
		}

		public byte GetKeyStreamByte()
		{
			// Example: if the low 16 bits of Word2 are 0, num is 2, 2*3 = 6, and 6>>8 gives 0.
			uint num = (this.keys.Word2 & 65535u) | 2u;
			return (byte)(num * (num ^ 1u) >> 8);
		}

		public void UpdateKeys(byte c)
		{
			this.keys.Word0 = Crc32.r(this.keys.Word0, c);
			this.keys.Word1 = this.keys.Word1 + (this.keys.Word0 & 255u);
			this.keys.Word1 = this.keys.Word1 * 134775813u + 1u;
			this.keys.Word2 = Crc32.r(this.keys.Word2, (byte)(this.keys.Word1 >> 24));
		}

		public void UpdateKeysFromBuffer(byte[] key)
		{
			for (int i = 0; i < key.Length; i++)
			{
				this.UpdateKeys(key[i]);
			}
		}
	}
}
