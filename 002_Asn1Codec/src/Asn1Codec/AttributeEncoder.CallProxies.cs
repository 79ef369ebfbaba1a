using System.Collections;

namespace Asn1Codec
{
	internal static partial class AttributeEncoder
	{
		internal static bool ContainsItem<T0, T1>(T1 table, T0 key, int key1, char key2) where T1 : Hashtable
		{
			return table.ContainsKey(key);
		}
	}
}
