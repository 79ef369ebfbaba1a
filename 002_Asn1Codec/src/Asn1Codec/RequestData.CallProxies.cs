using System;

namespace Asn1Codec
{
	internal sealed partial class RequestData
	{
		/// <summary>Call proxy: the year.</summary>
		internal static int GetYear(ref DateTime value, int key1, char key2)
		{
			return value.Year;
		}
	}
}
