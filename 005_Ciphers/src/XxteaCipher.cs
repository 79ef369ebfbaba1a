/*
 * Encrypts and decrypts a whole byte buffer in place as one run of big-endian 32-bit words under a
 * key that LoadKey reads into four words. It inherits BlockCipherAlgorithm's 128-bit key and
 * word-multiple block settings.
 */
using System.Collections.Generic;

namespace Ciphers
{
	internal sealed partial class XxteaCipher : BlockCipherAlgorithm
	{
		private static uint ReadUInt32(byte[] buffer, int offset)
		{
			return ((uint)buffer[offset] << 24 | (uint)buffer[offset + 1] << 16 | (uint)buffer[offset + 2] << 8 | (uint)buffer[offset + 3]);
		}

		private static void WriteUInt32(uint value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		internal static void LoadKey(byte[] key, uint[] words)
		{
			int num = 0;
			while (num < 4)
			{
				words[num] = XxteaCipher.ReadUInt32(key, num * 4);
				num++;
			}
		}

		/// <summary>
		/// Encrypts the whole buffer in place as big-endian 32-bit words; a buffer holding a single
		/// word is left as it is. Fewer than 4 bytes makes
		/// num 0, so 52 / num throws DivideByZeroException. Trailing bytes past a multiple of 4 are
		/// left as they are.
		/// </summary>
		internal static void EncryptXxtea(byte[] data, uint[] key)
		{
			int num = data.Length >> 2;
			// Larger buffers get fewer rounds: 8 bytes give 2 words and 52 / 2 + 6 = 32 rounds,
			// while 16 bytes give 4 words and 13 + 6 = 19.
			int num2 = 52 / num + 6;
			if (num < 2)
			{
				return;
			}
			uint num3 = 2654435769u;
			uint num4 = 0u;
			uint[] array = new uint[num];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = XxteaCipher.ReadUInt32(data, i * 4);
			}
			uint num5 = 0u;
			uint num6 = array[num - 1];
			uint num7 = 0u;
			while (num2-- > 0)
			{
				num4 += num3;
				// Bits 2 and 3 of the sum, XORed with the low two bits of the word index, choose
				// the key word. Each word is mixed with both neighbours, and the last word wraps
				// around to the first.
				num7 = (num4 >> 2 & 3u);
				for (int i = 0; i < num - 1; i++)
				{
					num5 = array[i + 1];
					array[i] += ((num6 >> 5 ^ num5 << 2) + (num5 >> 3 ^ num6 << 4) ^ (num4 ^ num5) + (key[i & 3 ^ (int)num7] ^ num6));
					num6 = array[i];
				}
				num5 = array[0];
				array[num - 1] += ((num6 >> 5 ^ num5 << 2) + (num5 >> 3 ^ num6 << 4) ^ (num4 ^ num5) + (key[(num - 1) & 3 ^ (int)num7] ^ num6));
				num6 = array[num - 1];
			}
			for (int i = 0; i < num; i++)
			{
				XxteaCipher.WriteUInt32(array[i], data, i * 4);
			}
		}

		internal static void DecryptXxtea(byte[] data, uint[] key)
		{
			// As in encryption, fewer than 4 bytes divide by zero, and 4 to 7 bytes are returned
			// unchanged.
			int num = data.Length >> 2;
			int num2 = 52 / num + 6;
			if (num < 2)
			{
				return;
			}
			uint num3 = 2654435769u;
			// The sum starts at the constant times the round count, wrapped to 32 bits. One
			// constant is taken off per pass until the sum reaches zero, so the number of passes
			// matches encryption.
			uint num4 = num3 * (uint)num2;
			uint[] array = new uint[num];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = XxteaCipher.ReadUInt32(data, i * 4);
			}
			uint num5 = array[0];
			uint num6 = 0u;
			uint num7 = 0u;
			while (num4 != 0u)
			{
				num7 = (num4 >> 2 & 3u);
				// Words are undone from last to first, the reverse of encryption's order.
				for (int i = num - 1; i > 0; i--)
				{
					num6 = array[i - 1];
					array[i] -= ((num6 >> 5 ^ num5 << 2) + (num5 >> 3 ^ num6 << 4) ^ (num4 ^ num5) + (key[i & 3 ^ (int)num7] ^ num6));
					num5 = array[i];
				}
				num6 = array[num - 1];
				array[0] -= ((num6 >> 5 ^ num5 << 2) + (num5 >> 3 ^ num6 << 4) ^ (num4 ^ num5) + (key[(int)num7] ^ num6));
				num5 = array[0];
				num4 -= num3;
			}
			for (int i = 0; i < num; i++)
			{
				XxteaCipher.WriteUInt32(array[i], data, i * 4);
			}
		}

	}
}
