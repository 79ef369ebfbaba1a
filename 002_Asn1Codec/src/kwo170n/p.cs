using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// ArrayList of objects.
	/// </summary>
	public class p : ArrayList
	{
		public p()
		{
		}

		public p(ICollection items) : base(items)
		{
		}

		public p(int capacity) : base(capacity)
		{
		}

		public int R()
		{
			return Count;
		}

		public object c(int index)
		{
			return this[index];
		}

		public object e(int index)
		{
			return this[index];
		}

		public virtual void E(object item, int index)
		{
			this[index] = item;
		}

		public virtual void A(int index)
		{
			RemoveAt(index);
		}

		public a GetItemIterator()
		{
			return new a(this);
		}

		public override object Clone()
		{
			return new p(this);
		}
	}
}
