
/*
 * Keeps a three-word key state that is seeded from a password, advanced one byte at a time, and
 * used to derive a byte on demand. Init resets the state to fixed seeds and then feeds the
 * password through UpdateKeys. The parameterless constructor leaves the keys unseeded until Init
 * is called.
 */
namespace kwo170n
{
	internal sealed class ZipCryptoKeys
	{
		internal sealed class Holder
		{
			internal niO Value;

			internal Holder()
			{
			}
		}

		internal struct EntryFields
		{
			internal string EncodingName;

			internal string Name;

			internal int Level;

			internal long Crc;

			internal long CompressedSize;

			internal long Offset;

			internal bool DescriptorFlag;

			internal long Ticks;

			internal int DosTime;

			internal int DiskNumber;

			internal int AesVersion;
		}

		private uint key1;

		private akp keys;

		public ZipCryptoKeys()
		{
			keys.K = 0u;
			key1 = 0u;
			keys.H = 0u;
		}

		public ZipCryptoKeys(byte[] password)
		{
			keys.K = 0u;
			key1 = 0u;
			keys.H = 0u;
			Init(password);
		}

		public void Init(byte[] password)
		{
			keys.K = 305419896u;
			key1 = 591751049u;
			keys.H = 878082192u;
			UpdateKeys(password);
		}

		/// <summary>
		/// Only the low 16 bits of keys.H are used. For example, low bits 0x0100 give temp 0x0102;
		/// 258 * 259 = 66822, and shifting right by 8 gives 261, which truncates to byte 5.
		/// </summary>
		public byte DecryptByte()
		{
			uint temp = (keys.H & 0xFFFFu) | 2u;
			return (byte)((temp * (temp ^ 1u)) >> 8);
		}

		/// <summary>
		/// The order of steps matters: key1 takes the new K's low byte, and H takes the new key1's
		/// top byte. The uint arithmetic wraps modulo 2^32 in the default unchecked context.
		/// </summary>
		public void UpdateKeys(byte value)
		{
			keys.K = RjT.N(keys.K, value);
			key1 += keys.K & 0xFFu;
			key1 = key1 * 134775813u + 1u;
			keys.H = RjT.N(keys.H, (byte)(key1 >> 24));
		}

		public void UpdateKeys(byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				UpdateKeys(data[i]);
			}
		}
	}
}
