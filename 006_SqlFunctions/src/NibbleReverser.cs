/*
 * Sends each of the four nibbles of a 16-bit value through a 16-entry table and reverses their
 * order.
 */
namespace SqlFunctions
{
	internal sealed class NibbleReverser
	{
		private static byte[] table;

		static NibbleReverser()
		{
			NibbleReverser.table = null;
			NibbleReverser.table = new byte[16];
			NibbleReverser.table[0] = 0;
			NibbleReverser.table[1] = 8;
			NibbleReverser.table[2] = 4;
			NibbleReverser.table[3] = 12;
			// Entries 4-15 come from entries 0-3 by adding 2, 1 or 3 and keeping the low four
			// bits; for example entry 5 is 8 + 2 = 10.
			for (int i = 0; i < 4; i++)
			{
				NibbleReverser.table[4 + i] = (byte)((int)NibbleReverser.table[i] + 2 & 15);
				NibbleReverser.table[8 + i] = (byte)((int)NibbleReverser.table[i] + 1 & 15);
				NibbleReverser.table[12 + i] = (byte)((int)NibbleReverser.table[i] + 3 & 15);
			}
		}

		public static short ReverseNibbles(int value)
		{
			// The lowest input nibble lands at the top of the result, so a top result nibble of 8
			// or more gives a negative short; input bits above the sixteenth are ignored.
			return (short)(NibbleReverser.table[value & 15] << 12 | NibbleReverser.table[value >> 4 & 15] << 8 | NibbleReverser.table[value >> 8 & 15] << 4 | NibbleReverser.table[value >> 12 & 15] & 15);
		}
	}
}
