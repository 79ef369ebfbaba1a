/*
 * Keeps ints in a RangeState, where Positions holds the values and Index holds the array's
 * capacity. Push doubles the array right after the write that fills it. Pop and Peek need a
 * non-empty stack, and Reset keeps the array for reuse.
 */
using System;

namespace Ciphers
{
	internal sealed class IntStack
	{
		private int count;

		private RangeState state;

		public void Reset()
		{
			this.count = 0;
		}

		public void Push(int value)
		{
			this.state.Positions[this.count++] = value;
			if (this.count == this.state.Index)
			{
				this.state.Index *= 2;
				int[] array = new int[this.state.Index];
				Array.Copy(this.state.Positions, 0, array, 0, this.count);
				this.state.Positions = array;
			}
		}

		public int Pop()
		{
			int num;
			return num = this.state.Positions[--this.count];
		}

		public int Peek()
		{
			int num;
			return num = this.state.Positions[this.count - 1];
		}

		public int Depth()
		{
			int num;
			return num = this.count;
		}

		public IntStack()
		{
			this.state = new RangeState();
			int[] m = new int[16];
			this.state.Positions = m;
			int i = 16;
			this.state.Index = i;
			this.count = 0;
		}

		/// <summary>The stack's values and their capacity.</summary>
		private sealed class RangeState
		{
			internal int[] Positions;
			internal int Index;
		}
	}
}
