/*
 * Stack of names with a parallel int flag for each entry and one stack-wide mode value; both
 * arrays double together when full. JsonXPathReader uses the flags as element counters and the
 * mode as the kind of the last closed value.
 */
using SqlFunctions;
namespace SqlFunctions
{
	internal sealed class StringStack2
	{
		public void Push(string name)
		{
			if (count == capacity)
			{
				capacity *= 2;
				string[] grownNames = new string[capacity];
				ArrayUtils.g(names, 0, grownNames, 0, count);
				names = grownNames;
				int[] grownFlags = new int[capacity];
				ArrayUtils.g(flags, 0, grownFlags, 0, count);
				flags = grownFlags;
			}
			names[count] = name;
			flags[count] = 0;
			count++;
		}

		public void Pop()
		{
			// Only lowers the count; the next Push overwrites the slot and resets its flag to 0.
			count--;
		}

		public void SetMode(int value)
		{
			mode = value;
		}

		public int GetMode()
		{
			return mode;
		}

		public string Peek()
		{
			return names[count - 1];
		}

		public string GetAt(int index)
		{
			return names[index];
		}

		public void SetTopFlag(int value)
		{
			flags[count - 1] = value;
		}

		public int GetFlagAt(int index)
		{
			return flags[index];
		}

		public void IncrementTopFlag()
		{
			flags[count - 1]++;
		}

		public int GetDepth()
		{
			return count;
		}

		private string[] names = new string[16];
		private int[] flags = new int[16];
		private int capacity = 16;
		private int count = 0;
		private int mode = 0;
	}
}
