namespace Asn1Codec
{
	public partial class ElementReader
	{
		/// <summary>
		/// Both seed and salt are ignored; the result is a shallow copy of the list.
		/// </summary>
		internal static object CloneList<T0>(T0 list, int seed, char salt) where T0 : global::System.Collections.ArrayList
		{
			return list.Clone();
		}
	}
}
