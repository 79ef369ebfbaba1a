using System;

namespace Asn1Codec
{
	internal sealed partial class MiscCommand
	{
		/// <summary>Call proxy: the date moved by a number of years.</summary>
		internal static DateTime AddYearsToDate(ref DateTime value, int years, char key1, char key2)
		{
			return value.AddYears(years);
		}
	}
}
