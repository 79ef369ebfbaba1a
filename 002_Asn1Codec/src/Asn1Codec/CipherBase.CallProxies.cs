using System;

namespace Asn1Codec
{
	internal sealed partial class CipherBase
	{
		/// <summary>Call proxy: the date moved by days, or by hours for the calls whose keys XOR to 113
		/// (as the daylight-saving shift of one hour).</summary>
		internal static DateTime AddInterval(ref DateTime value, double amount, int key1, char key2)
		{
			return (key1 ^ key2) == 113 ? value.AddHours(amount) : value.AddDays(amount);
		}
	}
}
