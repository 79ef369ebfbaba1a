using System;

namespace Asn1Codec
{
	sealed partial class JoinHelpers
	{
		/// <summary>Call proxy: the milliseconds part of the date (the SYSTEMTIME callers store it as wMilliseconds).</summary>
		internal static int ReadMilliseconds(ref DateTime value, int key1, char key2)
		{
			return value.Millisecond;
		}
	}
}
