using System;

namespace Asn1Codec
{
	internal sealed partial class DateHourPart
	{
		/// <summary>Call proxy: the day of the month (the zip and certificate callers pack it as the day).</summary>
		internal static int l(ref DateTime value, int key1, char key2)
		{
			return value.Day;
		}
	}
}
