/*
 * Encrypts and decrypts 8-byte blocks in place as two big-endian 32-bit words under a 16-byte key.
 * LoadKeyWords turns the key into the four words the block routines index, and decryption runs the
 * rounds backwards from the sum that encryption ends with. Two small generic wrappers call
 * HashAlgorithm.Create and DbCommand.ExecuteNonQuery.
 */
using System.IO;

namespace Ciphers
{
	internal sealed class TeaCipher : TeaAlgorithm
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

		internal static void LoadKeyWords(byte[] key, uint[] words)
		{
			int num = 0;
			// Needs at least 16 key bytes and room for four words.
			while (num < 4)
			{
				words[num] = TeaCipher.ReadUInt32(key, num * 4);
				num++;
			}
		}

		internal static void EncryptBlock(byte[] block, uint[] key, int rounds, int variant)
		{
			uint num = 2654435769u;
			uint num2 = 0u;
			uint num3 = TeaCipher.ReadUInt32(block, 0);
			uint num4 = TeaCipher.ReadUInt32(block, 4);
			int num5;
			// Each round adds the constant to the sum, and key words are picked by the sum's low
			// two bits and by bits 11 and 12. Variant 0 XORs the left shift with the right shift
			// plus the word; any other variant XORs the two shifts first and then adds the word.
			if (variant == 0)
			{
				for (num5 = 0; num5 < rounds; num5++)
				{
					num3 += num4 << 4 ^ (num4 >> 5) + num4 ^ num2 + key[num2 & 3u];
					num2 += num;
					num4 += num3 << 4 ^ (num3 >> 5) + num3 ^ num2 + key[num2 >> 11 & 3u];
				}
			}
			else
			{
				for (num5 = 0; num5 < rounds; num5++)
				{
					num3 += (num4 << 4 ^ num4 >> 5) + num4 ^ num2 + key[num2 & 3u];
					num2 += num;
					num4 += (num3 << 4 ^ num3 >> 5) + num3 ^ num2 + key[num2 >> 11 & 3u];
				}
			}
			TeaCipher.WriteUInt32(num3, block, 0);
			TeaCipher.WriteUInt32(num4, block, 4);
		}

		internal static void DecryptBlock(byte[] block, uint[] key, int rounds, int variant)
		{
			uint num = 2654435769u;
			// For 32 rounds a precomputed value is used that equals the constant times 32 wrapped
			// to 32 bits; other counts compute that product directly.
			uint num2 = (rounds == 32) ? 3337565984u : (num * (uint)rounds);
			uint num3 = TeaCipher.ReadUInt32(block, 0);
			uint num4 = TeaCipher.ReadUInt32(block, 4);
			int num5;
			if (variant == 0)
			{
				for (num5 = 0; num5 < rounds; num5++)
				{
					num4 -= num3 << 4 ^ (num3 >> 5) + num3 ^ num2 + key[num2 >> 11 & 3u];
					num2 -= num;
					num3 -= num4 << 4 ^ (num4 >> 5) + num4 ^ num2 + key[num2 & 3u];
				}
			}
			else
			{
				for (num5 = 0; num5 < rounds; num5++)
				{
					num4 -= (num3 << 4 ^ num3 >> 5) + num3 ^ num2 + key[num2 >> 11 & 3u];
					num2 -= num;
					num3 -= (num4 << 4 ^ num4 >> 5) + num4 ^ num2 + key[num2 & 3u];
				}
			}
			TeaCipher.WriteUInt32(num3, block, 0);
			TeaCipher.WriteUInt32(num4, block, 4);
		}

		internal static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm<T0>(T0 name, short token1, int token2) where T0 : class
		{
			return System.Security.Cryptography.HashAlgorithm.Create(name as string);
		}

		internal static int ExecuteCommandCount<T0>(T0 command, short token1, int token2) where T0 : System.Data.Common.DbCommand
		{
			return command.ExecuteNonQuery();
		}
	}
}
