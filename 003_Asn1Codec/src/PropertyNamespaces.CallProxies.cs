using System;

namespace Asn1Codec
{
	internal sealed partial class PropertyNamespaces
	{
		/// <summary>Call proxy: a date in short form.</summary>
		internal static string FormatShortDate(ref DateTime date, int key1, int key2)
		{
			return date.ToShortDateString();
		}
	}
}
