using System;

namespace Asn1Codec
{
	internal sealed partial class UniversalTimeCalls
	{
		/// <summary>Call proxy: the date in UTC.</summary>
		internal static DateTime O(ref DateTime value, int key1, int key2)
		{
			return value.ToUniversalTime();
		}
	}
}
