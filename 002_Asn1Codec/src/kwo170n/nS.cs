using System.Collections;
using System.Collections.Generic;

namespace kwo170n
{
	/// <summary>
	/// Enumerator over a typed list; i is the current item.
	/// </summary>
	public class nS<T> : IEnumerator<T>
	{
		private ng<T> list;

		private int position = -1;

		public T i;

		public nS(ng<T> list)
		{
			this.list = list;
		}

		public bool MoveNext()
		{
			// Past the end i keeps the last item.
			if (++position >= list.Count)
			{
				return false;
			}
			i = list[position];
			return true;
		}

		public void Reset()
		{
			position = -1;
		}

		public T Current
		{
			get { return i; }
		}

		object IEnumerator.Current
		{
			get { return i; }
		}

		public void Dispose()
		{
		}
	}
}
