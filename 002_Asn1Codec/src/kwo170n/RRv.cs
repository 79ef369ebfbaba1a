using System.Security.Cryptography;
namespace kwo170n
{
	/// <summary>
	/// Block routines for the three-key cipher on one 8-byte block in place.
	/// </summary>
	internal sealed class RRv : RRg
	{
		internal static void L(byte[] data, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
		{
			uint[] words = new uint[2];
			int index = 0;
			int offset = 0;
			while (index < 2)
			{
				// Words are little-endian, unlike RRE.
				words[index] = ((uint)data[offset++] & 255u | (uint)data[offset++] << 8 & 65280u | (uint)data[offset++] << 16 & 16711680u) | (uint)data[offset++] << 24 & 4278190080u;
				index++;
			}
			// Forward, inverse, forward with the first, second and third keys in that order.
			EZw.Q(words, firstKey);
			EZw.i(words, secondKey);
			EZw.Q(words, thirdKey);
			// Resets both counters so the words are written back over the same 8 bytes.
			index = (offset = 0);
			while (index < 2)
			{
				data[offset++] = (byte)words[index];
				data[offset++] = (byte)(words[index] >> 8);
				data[offset++] = (byte)(words[index] >> 16);
				data[offset++] = (byte)(words[index] >> 24);
				index++;
			}
		}
		internal static void E(byte[] data, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
		{
			uint[] words = new uint[2];
			int index = 0;
			int offset = 0;
			while (index < 2)
			{
				words[index] = ((uint)data[offset++] & 255u | (uint)data[offset++] << 8 & 65280u | (uint)data[offset++] << 16 & 16711680u) | (uint)data[offset++] << 24 & 4278190080u;
				index++;
			}
			// Exact inverse of L: keys in reverse order with each step inverted.
			EZw.i(words, thirdKey);
			EZw.Q(words, secondKey);
			EZw.i(words, firstKey);
			index = (offset = 0);
			while (index < 2)
			{
				data[offset++] = (byte)words[index];
				data[offset++] = (byte)(words[index] >> 8);
				data[offset++] = (byte)(words[index] >> 16);
				data[offset++] = (byte)(words[index] >> 24);
				index++;
			}
		}
	}
}
