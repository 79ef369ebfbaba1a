using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// ArrayList of items of one type, used as a stack or a fixed-order list.
	/// </summary>
	public class T<I> : ArrayList
	{
		public T()
		{
		}

		public T(ICollection items) : base(items)
		{
		}

		public T(int capacity) : base(capacity)
		{
		}

		public int x()
		{
			return Count;
		}

		public I x(int index)
		{
			return (I)this[index];
		}

		public I p(int index)
		{
			return (I)this[index];
		}

		public I L(int index)
		{
			return (I)this[index];
		}

		/// <summary>
		/// Shrinks by dropping items from the end, or grows by padding with nulls.
		/// </summary>
		public void f(int size)
		{
			if (size < Count)
			{
				RemoveRange(size, Count - size);
				return;
			}
			while (size > Count)
			{
				Add(null);
			}
		}

		public virtual void K(I item, int index)
		{
			Insert(index, item);
		}

		public virtual void q(I item, int index)
		{
			this[index] = item;
		}

		public virtual void k(int index)
		{
			RemoveAt(index);
		}

		public virtual bool v(I item)
		{
			int index = IndexOf(item);
			if (index != -1)
			{
				RemoveAt(index);
			}
			return index != -1;
		}

		public a O()
		{
			return new a(this);
		}

		public override object Clone()
		{
			return new T<I>(this);
		}
	}
}
