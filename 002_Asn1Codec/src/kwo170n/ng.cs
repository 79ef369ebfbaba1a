using System;
using System.Collections.Generic;

namespace kwo170n
{
	/// <summary>
	/// Typed list.
	/// </summary>
	public class ng<T> : List<T>
	{
		public ng()
		{
		}

		public ng(int capacity) : base(capacity)
		{
		}

		public ng(IEnumerable<T> items) : base(items)
		{
		}

		public T Get(int index)
		{
			return this[index];
		}

		public void Set(int index, T item)
		{
			this[index] = item;
		}

		public int h()
		{
			return Count;
		}

		public nS<T> x()
		{
			return new nS<T>(this);
		}

		/// <summary>
		/// Replaces the item at the index, as Set does (the name its callers use).
		/// </summary>
		public void x(int index, T item)
		{
			this[index] = item;
		}

		public void N(ICollection<T> items)
		{
			AddRange(items);
		}

		public T[] m()
		{
			return ToArray();
		}

		public Array p(Type type)
		{
			Array result = Array.CreateInstance(type, Count);
			for (int i = 0; i < Count; i++)
			{
				result.SetValue(this[i], i);
			}
			return result;
		}

		public bool v(T item)
		{
			return Contains(item);
		}
	}
}
