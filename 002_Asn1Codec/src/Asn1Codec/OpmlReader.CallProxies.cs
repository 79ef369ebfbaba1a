using System;

namespace Asn1Codec
{
	internal sealed partial class OpmlReader
	{
		internal static string[] SplitString<T0>(T0 th, char[] vK, StringSplitOptions mK, char rs, char cs)
			where T0 : class
		{
			// Returns null unless rs XOR cs equals 124.
			if (((rs ^ cs) - 124) != 0)
			{
				return null;
			}
			return (th as string).Split(vK, mK);
		}
	}
}
