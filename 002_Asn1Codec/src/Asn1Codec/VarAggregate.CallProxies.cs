using System;

namespace Asn1Codec
{
	internal sealed partial class VarAggregate
	{
		/// <summary>Call proxy: the day of the week.</summary>
		internal static System.DayOfWeek GetDayOfWeek(ref System.DateTime c, char d, char e)
		{
			return c.DayOfWeek;
		}
	}
}
