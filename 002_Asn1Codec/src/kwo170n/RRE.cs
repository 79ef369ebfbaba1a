namespace kwo170n
{
	/// <summary>
	/// Cipher on 8-byte blocks with a 16-byte key held as four 32-bit words.
	/// </summary>
	internal sealed class RRE : REZ
	{
		private static uint ReadUInt32(byte[] buffer, int offset)
		{
			// Big-endian: the byte at offset is the most significant.
			uint value = (uint)buffer[offset] << 24 & 4278190080u | (uint)buffer[offset + 1] << 16 & 16711680u | (uint)buffer[offset + 2] << 8 & 65280u | buffer[offset + 3] & 255u;
			return value;
		}
		private static void WriteUInt32(uint value, byte[] buffer, int offset)
		{
			// Writes big-endian, the reverse of ReadUInt32.
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
		/// <summary>
		/// Needs at least 16 key bytes; schedule must hold at least four words.
		/// </summary>
		internal static void u(byte[] key, uint[] schedule)
		{
			int index = 0;
			while (index < 4)
			{
				schedule[index] = RRE.ReadUInt32(key, index * 4);
				index++;
			}
		}
		/// <summary>
		/// Encrypts one 8-byte block in place; each round adds delta to sum before mixing both
		/// halves.
		/// </summary>
		internal static void Q(byte[] block, uint[] key, int rounds)
		{
			uint delta = 2654435769u;
			uint sum = 0u;
			uint left = RRE.ReadUInt32(block, 0);
			uint right = RRE.ReadUInt32(block, 4);
			int round = 0;
			while (round < rounds)
			{
				sum += delta;
				// Arithmetic wraps modulo 2^32, which the mixing relies on.
				left += (right << 4) + key[0] ^ right + sum ^ (right >> 5) + key[1];
				right += (left << 4) + key[2] ^ left + sum ^ (left >> 5) + key[3];
				round++;
			}
			RRE.WriteUInt32(left, block, 0);
			RRE.WriteUInt32(right, block, 4);
		}
		internal static void u(byte[] block, uint[] key, int rounds)
		{
			uint delta = 2654435769u;
			// The start sum must equal the sum encryption reached after the same number of rounds;
			// the 32-round constant is that value written as a signed int.
			uint sum = (uint)((rounds == 32) ? -957401312 : ((int)delta * rounds));
			uint left = RRE.ReadUInt32(block, 0);
			uint right = RRE.ReadUInt32(block, 4);
			int round = 0;
			while (round < rounds)
			{
				// Undoes the encryption steps in reverse order: right half first, sum reduced
				// afterwards.
				right -= (left << 4) + key[2] ^ left + sum ^ (left >> 5) + key[3];
				left -= (right << 4) + key[0] ^ right + sum ^ (right >> 5) + key[1];
				sum -= delta;
				round++;
			}
			RRE.WriteUInt32(left, block, 0);
			RRE.WriteUInt32(right, block, 4);
		}
	}
}
