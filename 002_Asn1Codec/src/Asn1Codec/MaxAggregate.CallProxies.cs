using System;

namespace Asn1Codec
{
	internal sealed partial class MaxAggregate
	{
		/// <summary>Call proxy: whether the zone keeps daylight-saving time at that date.</summary>
		internal static bool IsDaylightSavingTime<T0>(T0 c, System.DateTime d, char e, char f) where T0 : System.TimeZone
		{
			return c.IsDaylightSavingTime(d);
		}
	}
}
