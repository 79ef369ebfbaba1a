using System;

namespace Asn1Codec
{
	internal sealed partial class AuthBlob
	{
		/// <summary>Call proxy: the local time.</summary>
		internal static DateTime CurrentTimestamp(int key1, int key2)
		{
			return DateTime.Now;
		}
	}
}
