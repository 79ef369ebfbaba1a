using System;

namespace Asn1Codec
{
	public partial class SecureClient
	{
		/// <summary>Call proxy: a part of the date told by the XOR of the keys: 19 the hour (zip time,
		/// SYSTEMTIME wHour), 20 the minute (wMinute), otherwise the day of the year.</summary>
		internal static int GetDateField(ref DateTime value, int key1, int key2)
		{
			switch (key1 ^ key2)
			{
				case 19:
					return value.Hour;
				case 20:
					return value.Minute;
				default:
					return value.DayOfYear;
			}
		}
	}
}
