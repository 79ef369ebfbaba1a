namespace Asn1Codec
{
	public partial class ObjectStack2
	{
		/// <summary>The first item; the list must not be empty.</summary>
		public object GetFirst() {
			return GetAt(0);
		}

		public int asc() { return GetCount(); }

		public object v(int index) { return GetAt(index); }

		public ArrayListEnumerator N() { return CreateCursor(); }
	}
}
