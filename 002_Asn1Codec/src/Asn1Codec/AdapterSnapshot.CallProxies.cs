using System;

namespace Asn1Codec
{
	internal sealed partial class AdapterSnapshot
	{
		/// <summary>Call proxy: the date moved by a number of milliseconds.</summary>
		internal static DateTime AddMillisecondsSafe(ref DateTime time, double milliseconds, int first, int second)
		{
			if (((second ^ first) - 10) == 0)
			{
				return time.AddMilliseconds(milliseconds);
			}
			return default(DateTime);
		}
	}
}
