namespace Asn1Codec
{
	/// <summary>
	/// Block routines for triple DES in encrypt-decrypt-encrypt order over an 8-byte block.
	/// </summary>
	internal sealed partial class TripleDesCore : TripleDesAlgorithm
	{
		internal static void EncryptBlock(byte[] block, uint[] firstKeys, uint[] secondKeys, uint[] thirdKeys)
		{
			uint[] halves = new uint[2];
			int position;
			int index = position = 0;
			while (index < 2)
			{
				// Reads two little-endian 32-bit halves from the 8-byte block; the block must hold
				// at least 8 bytes.
				halves[index] = (uint)(block[position++] & 255 | block[position++] << 8 & 65280 | block[position++] << 16 & 16711680) | ((uint)block[position++] << 24 & 4278190080u);
				index++;
			}
			// Encrypt with the first schedule, decrypt with the second, encrypt with the third.
			BlowfishRounds.P(halves, firstKeys);
			BlowfishRounds.B(halves, secondKeys);
			BlowfishRounds.P(halves, thirdKeys);
			index = (position = 0);
			while (index < 2)
			{
				// Writes the halves back in place in the same little-endian byte order.
				block[position++] = (byte)halves[index];
				block[position++] = (byte)(halves[index] >> 8);
				block[position++] = (byte)(halves[index] >> 16);
				block[position++] = (byte)(halves[index] >> 24);
				index++;
			}
		}

		internal static void DecryptBlock(byte[] block, uint[] firstKeys, uint[] secondKeys, uint[] thirdKeys)
		{
			uint[] halves = new uint[2];
			int position;
			int index = position = 0;
			while (index < 2)
			{
				halves[index] = (uint)(block[position++] & 255 | block[position++] << 8 & 65280 | block[position++] << 16 & 16711680) | ((uint)block[position++] << 24 & 4278190080u);
				index++;
			}
			// Exact reverse of encryption: the schedules and steps run in opposite order.
			BlowfishRounds.B(halves, thirdKeys);
			BlowfishRounds.P(halves, secondKeys);
			BlowfishRounds.B(halves, firstKeys);
			index = (position = 0);
			while (index < 2)
			{
				block[position++] = (byte)halves[index];
				block[position++] = (byte)(halves[index] >> 8);
				block[position++] = (byte)(halves[index] >> 16);
				block[position++] = (byte)(halves[index] >> 24);
				index++;
			}
		}
	}
}
