using System;

namespace Asn1Codec
{
	internal sealed partial class DistinguishedNameWrapper
	{
		/// <summary>Call proxy: the local time now.</summary>
		internal static DateTime GetCurrentTime(int key1, int key2)
		{
			return DateTime.Now;
		}
	}
}
