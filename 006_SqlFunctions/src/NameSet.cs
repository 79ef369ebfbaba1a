using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// An ArrayList with method-style accessors. GetItem throws for an index outside 0..Count-1.
	/// </summary>
	internal class NameSet : ArrayList
	{
		public NameSet()
			: base()
		{
		}

        public int GetCount()
		{
			int v = this.Count;
			return v;
		}
        public object GetItem(int index)
		{
			object v = this[index];
			return v;
		}
	}
}
