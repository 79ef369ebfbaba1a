using System;

namespace Asn1Codec
{
	internal sealed partial class DsaKeyFactory2
	{
		/// <summary>Call proxy: sets the machine's clock to the time given.</summary>
		internal static void ApplySystemTime(DateTime time, char first, int second)
		{
			if (((first ^ second) - 26) == 0)
			{
				nsoftware.Sys.Internal.Public.CSystemTime.SetSystemTime(time);
			}
		}
	}
}
