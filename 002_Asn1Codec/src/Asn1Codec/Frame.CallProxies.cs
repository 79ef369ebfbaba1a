namespace Asn1Codec
{
	internal partial class Frame
	{
		internal static int IndexOfItem<T0, T1>(T1 list, T0 item, int key1, int key2) where T1 : System.Collections.ArrayList
		{
			return list.IndexOf(item);
		}
	}
}
