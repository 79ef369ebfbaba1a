/*
 * Runs a fixed-delta round function over an 8-byte block, which is held as two big-endian 32-bit
 * words. The 16-byte key is loaded into four words by LoadKeyWords. Decipher undoes Encipher only
 * when it is given the same key words and the same round count.
 */
namespace Ciphers
{
	internal sealed class TeaCipher2 : Cipher64
	{
		private static uint ReadWord (byte[] data, int offset)
		{
			// Big-endian: bytes 01 02 03 04 give the word 0x01020304. WriteWord stores a word back
			// in the same byte order.
			uint word = (uint)data [offset] << 24 & 4278190080u | (uint)data [offset + 1] << 16 & 16711680u | (uint)data [offset + 2] << 8 & 65280u | (uint)data [offset + 3] & 255u;
			return word;
		}

		private static void WriteWord (uint value, byte[] data, int offset)
		{
			data [offset] = (byte)(value >> 24);
			data [offset + 1] = (byte)(value >> 16);
			data [offset + 2] = (byte)(value >> 8);
			data [offset + 3] = (byte)value;
		}

		internal static void LoadKeyWords (byte[] key, uint[] words)
		{
			int index = 0;
			while (index < 4) {
				words [index] = ReadWord (key, index * 4);
				index++;
			}
		}

		internal static void Encipher (byte[] block, uint[] key, int rounds)
		{
			uint delta = 2654435769u;
			uint sum = 0u;
			uint left = ReadWord (block, 0);
			uint right = ReadWord (block, 4);
			int round = 0;
			while (round < rounds) {
				sum += delta;
				left += ((right << 4) + key [0] ^ right + sum ^ (right >> 5) + key [1]);
				right += ((left << 4) + key [2] ^ left + sum ^ (left >> 5) + key [3]);
				round++;
			}
			WriteWord (left, block, 0);
			WriteWord (right, block, 4);
		}

		internal static void Decipher (byte[] block, uint[] key, int rounds)
		{
			uint delta = 2654435769u;
			// The starting sum must equal the sum reached after all rounds of Encipher. For 32
			// rounds, the constant equals 2654435769 × 32 wrapped to 32 bits, which is the value
			// the multiplication branch would also give.
			uint sum = ((rounds != 32) ? ((uint)((int)delta * rounds)) : (3337565984u));
			uint left = ReadWord (block, 0);
			uint right = ReadWord (block, 4);
			int round = 0;
			while (round < rounds) {
				// Each round undoes one encipher round in reverse: right is restored first, then
				// left, and sum steps back only afterwards.
				right -= ((left << 4) + key [2] ^ left + sum ^ (left >> 5) + key [3]);
				left -= ((right << 4) + key [0] ^ right + sum ^ (right >> 5) + key [1]);
				sum -= delta;
				round++;
			}
			WriteWord (left, block, 0);
			WriteWord (right, block, 4);
		}
	}
}
