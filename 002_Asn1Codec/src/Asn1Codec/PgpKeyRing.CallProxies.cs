using System;

namespace Asn1Codec
{
	internal sealed partial class PgpKeyRing
	{
		/// <summary>Call proxy: the time from one date to another.</summary>
		internal static TimeSpan GetElapsedSpan(DateTime value, DateTime start, int key1, int key2)
		{
			return value - start;
		}
	}
}
