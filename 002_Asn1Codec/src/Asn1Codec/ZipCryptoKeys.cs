/*
 * Keeps three 32-bit keys that are reset to fixed seeds and then stirred byte by byte through
 * Crc32Algorithm.ComputeStep and a multiply-add. DecryptByte reads them to yield one keystream
 * byte.
 */
namespace Asn1Codec
{
	internal sealed class ZipCryptoKeys
	{
		private uint key0 = 0u;

		private uint key1 = 0u;

		private uint key2 = 0u;

		public ZipCryptoKeys()
		{
		}

		public ZipCryptoKeys(byte[] d)
		{
			InitializeKeys(d);
		}

		public void InitializeKeys(byte[] d)
		{
			key0 = 305419896u;
			key1 = 591751049u;
			key2 = 878082192u;
			UpdateKeysWithBytes(d);
		}

		/// <summary>
		/// Reads key2 without changing any key, so the output only advances when UpdateKeys is
		/// called.
		/// </summary>
		public byte DecryptByte()
		{
			uint num = (key2 & 0xFFFFu) | 2u;
			return (byte)((num * (num ^ 1u)) >> 8);
		}

		public void UpdateKeys(byte d)
		{
			key0 = Crc32Algorithm.ComputeStep(key0, d);
			key1 += key0 & 0xFFu;
			key1 = key1 * 134775813u + 1u;
			key2 = Crc32Algorithm.ComputeStep(key2, (byte)(key1 >> 24));
		}

		public void UpdateKeysWithBytes(byte[] d)
		{
			for (int i = 0; i < d.Length; i++)
			{
				UpdateKeys(d[i]);
			}
		}
	}
}
