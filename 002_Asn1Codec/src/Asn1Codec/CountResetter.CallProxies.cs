namespace Asn1Codec
{
	internal sealed partial class CountResetter
	{
		/// <summary>Call proxy: removes the first occurrence of item from the list.</summary>
		internal static void RemoveFromList<T0, T1>(T1 list, T0 item, int key1, int key2) where T1 : System.Collections.ArrayList
		{
			list.Remove(item);
		}
	}
}
