using System.Collections;

namespace Asn1Codec
{
	internal static partial class ArrayCopyHelper
	{
		/// <summary>Puts the value in the table under the key.</summary>
		internal static void F(Hashtable table, object key, object value)
		{
			table[key] = value;
		}
	}
}
