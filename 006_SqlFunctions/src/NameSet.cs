/*
 * An ArrayList with method-style accessors for its count and for items by index.
 */
using System.Collections;

namespace SqlFunctions
{
	internal class NameSet : ArrayList
	{
		public NameSet()
			: base()
		{
		}

        public int GetCount()
		{
			return this.Count;
		}
        public object GetItem(int index)
		{
			return this[index];
		}
	}
}
