using System;

namespace Asn1Codec
{
	internal sealed partial class BearerAuthenticator
	{
		/// <summary>Call proxy: the month, or the second for the calls whose keys XOR to 34
		/// (SYSTEMTIME wSecond).</summary>
		internal static int ReadDatePart(ref DateTime value0, char value1, char value2)
		{
			return (value1 ^ value2) == 34 ? value0.Second : value0.Month;
		}
	}
}
