using System;

namespace Asn1Codec
{
	internal sealed partial class Keccak256
	{
		/// <summary>Call proxy: the date moved by a number of minutes.</summary>
		internal static DateTime AddInterval(ref DateTime value, int minutes, char key1, int key2)
		{
			return value.AddMinutes(minutes);
		}
	}
}
