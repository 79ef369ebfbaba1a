/*
 * A cursor over nothing. Previous, Next and Absolute always return false, tz returns 0, and page
 * watchers are ignored. Ul copies the state through tW into a new instance.
 */
using System;

namespace kwo170n
{
	internal class nTM : nHj
	{
		public override bool Previous()
		{
			bool moved = System.Convert.ToBoolean(default(int));
			return moved;
		}

		public override bool Next()
		{
			bool moved = System.Convert.ToBoolean(default(int));
			return moved;
		}

		public override bool Absolute(int position)
		{
			bool moved = System.Convert.ToBoolean(default(int));
			return moved;
		}

		public override int tz()
		{
			int index = default(int);
			return index;
		}

		public override nHj Ul()
		{
			object copy = new nTM();
			tW(copy as nTM);
			return (nHj)copy;
		}

		public override void AddNextPageWatcher(IPageWatcher watcher)
		{
		}

		public nTM()
		{
		}
	}
}
