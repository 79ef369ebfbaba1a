using System;

namespace Asn1Codec
{
	internal sealed partial class TimeZoneCalls
	{
		/// <summary>Call proxy: the time zone of this machine.</summary>
		internal static TimeZone B(int key1, int key2)
		{
			return TimeZone.CurrentTimeZone;
		}
	}
}
