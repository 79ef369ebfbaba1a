using System;

namespace Asn1Codec
{
	/// <summary>Call proxies: the system clock.</summary>
	internal static class SystemClock
	{
		/// <summary>The current time in UTC (ASN.1 UTCTime and GeneralizedTime values).</summary>
		internal static DateTime GetUtcNow(char key1, int key2)
		{
			return DateTime.UtcNow;
		}

		/// <summary>The current time in UTC (certificate validity, seconds since 1970).</summary>
		internal static DateTime i(char key1, int key2)
		{
			return DateTime.UtcNow;
		}
	}
}
