/*
 * A stack of strings in which each entry also has an int counter kept in a parallel array, plus a
 * separate marker value. slots.Length is the entry count and slots.Position is the shared capacity
 * of both arrays.
 */
using System;

namespace Asn1Codec {
    partial class StringStack
    {
        private string[] items;
		private DsaAlgorithmWrapper.KeySlots slots;

		public void Clear()
		{
			slots.Length = 0;
		}

		public void Push(string c)
		{
			// Both arrays grow together before the write, so they always stay the same size; the
			// 17th push doubles them from 16 to 32.
			if (slots.Length == slots.Position)
			{
				slots.Position *= 2;
				string[] e = new string[slots.Position];
				Array.Copy(items, 0, e, 0, slots.Length);
				items = e;
				int[] f = new int[slots.Position];
				Array.Copy(slots.Slots, 0, f, 0, slots.Length);
				slots.Slots = f;
			}
			items[slots.Length] = c;
			// Each new entry's counter starts at zero.
			slots.Slots[slots.Length] = 0;
			slots.Length++;
		}

		public void Pop()
		{
			// Only the count goes down; the string stays in the array until a later push
			// overwrites it.
			slots.Length--;
		}

		public void SetMarker(int c)
		{
			slots.Capacity = c;
		}

		public int GetMarker()
		{
			return slots.Capacity;
		}

		public string Peek()
		{
			return items[slots.Length - 1];
		}

		public string GetAt(int c)
		{
			return items[c];
		}

		public void SetTopValue(int c)
		{
			slots.Slots[slots.Length - 1] = c;
		}

		public int GetTopValue()
		{
			return slots.Slots[slots.Length - 1];
		}

		public int GetValueAt(int c)
		{
			return slots.Slots[c];
		}

		public void IncrementTopValue()
		{
			slots.Slots[slots.Length - 1]++;
		}

		public int Count()
		{
			return slots.Length;
		}

		public StringStack()
		{
			this.slots = new DsaAlgorithmWrapper.KeySlots();
			this.items = new string[16];
			this.slots.Slots = new int[16];
			this.slots.Position = 16;
			this.slots.Length = 0;
			this.slots.Capacity = 0;
		}

		internal sealed class OptionsHolder
		{
			internal EvdeFen.Sql.RebuildOptions options;

			internal OptionsHolder()
			{
			}
		}
	}
}
