using System.Collections;

namespace Ciphers
{
	/// <summary>
	/// A list of items with index access.
	/// </summary>
	internal sealed class ItemList : ArrayList
	{
		public object Get(int index)
		{
			return this[index];
		}

		public int Size()
		{
			return Count;
		}
		internal struct ZipOptions
		{
			internal long I;
			internal bool Y;
			internal IRecordWriter f;
			internal bool h;
		}
	}
}
