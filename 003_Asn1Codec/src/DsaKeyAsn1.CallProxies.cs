using System;

namespace Asn1Codec
{
	internal partial class DsaKeyAsn1
	{
		/// <summary>Call proxy: a time of day.</summary>
		internal static string FormatTime(ref DateTime date, int key1, int key2)
		{
			return date.ToLongTimeString();
		}
	}
}
