/*
 * Keeps a stack of strings with a parallel int marker for each entry. Both arrays double together
 * before a push into a full stack, and each push starts its marker at 0. SetMarker, PeekMarker and
 * IncrementMarker act on the top entry, while GetString and GetMarker index from the bottom, where
 * 0 is the first pushed. The tag is one value for the whole stack and is not changed by Push, Pop
 * or Reset.
 */
using System;

namespace Ciphers
{
	internal sealed class StringStack
	{
		private string[] values = new string[16];

		private int[] markers = new int[16];

		private int capacity = 16;

		private int count = 0;

		private int tag = 0;

		public void Reset()
		{
			this.count = 0;
		}

		public void Push(string value)
		{
			if (this.count == this.capacity)
			{
				this.capacity *= 2;
				string[] obj = new string[this.capacity];
				Array.Copy(this.values, 0, obj, 0, this.count);
				this.values = obj;
				int[] obj2 = new int[this.capacity];
				Array.Copy(this.markers, 0, obj2, 0, this.count);
				this.markers = obj2;
			}
			this.values[this.count] = value;
			this.markers[this.count] = 0;
			this.count++;
		}

		public void Pop()
		{
			this.count--;
		}

		public void SetTag(int value)
		{
			this.tag = value;
		}

		public int GetTag()
		{
			int num;
			return num = this.tag;
		}

		public string Peek()
		{
			object obj = this.values[this.count - 1];
			return (string)obj;
		}

		public string GetString(int index)
		{
			return (string)this.values.GetValue((long)index);
		}

		public void SetMarker(int value)
		{
			this.markers[this.count - 1] = value;
		}

		public int PeekMarker()
		{
			int num;
			return num = this.markers[this.count - 1];
		}

		public int GetMarker(int index)
		{
			int num;
			return num = this.markers[index];
		}

		public void IncrementMarker()
		{
			this.markers[this.count - 1]++;
		}

		public int Size()
		{
			int num;
			return num = this.count;
		}
	}
}
