/*
 * A last-in, first-out stack of ints kept in an array that doubles whenever it fills.
 */
using System;

namespace Asn1Codec {
    class IntStack {

		private int[] items = new int[16];
		private int capacity = 16;
		private int count = 0;

		public void Reset () { count = 0; }

		public void Push (int d) {

			// The value is written first, and the array doubles as soon as count reaches capacity,
			// so the next push always has room.
			int[] j = items; int f = count; count = f + 1; j[f] = d;

			if (count == capacity) {
				capacity *= 2;
				int[] e = new int[capacity];
				Array.Copy(items, 0, e, 0, count);
				items = e;
			}
		}

		public int Pop () { return items[count -= 1]; }

		public int Peek () { return items[count - 1]; }

		public int Count () { return count; }

        internal static byte[] ToBytes (ushort d, int e, short f) {
			byte[] j = null;
			if (((e ^ f) - 79) == 0)
				j = System.BitConverter.GetBytes(d);
			return j;
		}
	}
}
