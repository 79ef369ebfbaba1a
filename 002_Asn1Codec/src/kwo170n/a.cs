using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// A one-way cursor over an ArrayList. Count is read on each call, so items added while
	/// reading are still reached.
	/// </summary>
	public partial class a
	{
		private ArrayList list;

		private int position;

		internal a()
		{
			list = null;
		}

		internal a(ArrayList list)
		{
			this.list = list;
		}

		public virtual object A()
		{
			// A null list counts as empty.
			if (list == null || position >= list.Count)
			{
				throw new System.InvalidOperationException("No more elements.");
			}
			return list[position++];
		}

		public virtual bool l()
		{
			return list != null && position < list.Count;
		}
	}
}
