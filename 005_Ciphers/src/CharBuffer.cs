/*
 * Collects characters in a growable array. Append writes at the current length and doubles the
 * capacity as soon as the array fills, so the next slot is always free. The capacity is kept in
 * capacity.Offset, apart from length. Clear only resets length, and ToString and Substring copy
 * the first length characters into new strings.
 */
using System;

namespace Ciphers
{
	internal sealed class CharBuffer
	{
		private char[] buffer;

		private int length;

		private BerSegment.Frame capacity;

		public CharBuffer() : this(16)
		{
		}

		public CharBuffer(int size)
		{
			this.buffer = null;
			this.length = 0;
			int i = 0;
			this.capacity.Offset = i;
			this.buffer = new char[size];
			int i2 = size;
			this.capacity.Offset = i2;
		}

		private void Grow()
		{
			// Doubling can overflow to a negative value, for example from 1,500,000,000, so the
			// result is then clamped to int.MaxValue.
			int num = this.capacity.Offset * 2;
			this.capacity.Offset = num;
			bool flag = this.capacity.Offset < 0;
			if (flag)
			{
				int i = int.MaxValue;
				this.capacity.Offset = i;
			}
			char[] obj = new char[this.capacity.Offset];
			Array.Copy(this.buffer, 0, obj, 0, this.length);
			this.buffer = obj;
		}

		public void Append(char value)
		{
			int num = this.length;
			this.length = num + 1;
			this.buffer[num] = value;
			int num2 = ((this.length == this.capacity.Offset) ? 1 : 0);
			if (num2 != 0)
			{
				this.Grow();
			}
		}

		public int Length
		{
			get
			{
				int num = this.length;
				return num;
			}
		}

		public void Clear()
		{
			this.length = 0;
		}

		public override string ToString()
		{
			object obj = new string(this.buffer, 0, this.length);
			return (string)obj;
		}

		public string Substring(int start, int end)
		{
			// Out-of-range bounds are clamped rather than rejected. With length 5, Substring(-2,
			// 9) returns characters 0 to 4, and end <= start yields an empty string.
			bool flag = start < 0;
			if (flag)
			{
				start = 0;
			}
			flag = end > this.length;
			if (flag)
			{
				end = this.length;
			}
			object obj = ((end <= start) ? "" : new string(this.buffer, start, end - start));
			return (string)obj;
		}
	}
}
