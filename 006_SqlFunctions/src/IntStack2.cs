/*
 * Keeps a stack of ints in an array that starts with 16 slots and doubles as soon as a push fills
 * it, so the next push always has room; Clear only resets the count.
 */
using SqlFunctions;
namespace SqlFunctions
{
	internal sealed class IntStack2
	{
		public void Clear()
		{
			count = 0;
		}

		public void Push(int value)
		{
			items[count++] = value;
			if (count == capacity)
			{
				capacity *= 2;
				int[] grown = new int[capacity];
				ArrayUtils.g(items, 0, grown, 0, count);
				items = grown;
			}
		}

		public int Pop()
		{
			return items[--count];
		}

		public int Peek()
		{
			return items[count - 1];
		}

		public int Count()
		{
			return count;
		}

		private int[] items = new int[16];
		private int capacity = 16;
		private int count = 0;
	}
}
