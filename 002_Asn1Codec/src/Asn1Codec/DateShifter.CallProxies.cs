using System;

namespace Asn1Codec
{
	internal sealed partial class DateShifter
	{
		/// <summary>Call proxy: the date moved by a number of seconds.</summary>
		internal static DateTime X(ref DateTime value, int seconds, char key1, char key2)
		{
			return value.AddSeconds(seconds);
		}
	}
}
