using System;

namespace Asn1Codec
{
	internal sealed partial class RdnSequence
	{
		internal static double RoundUp(double value, int key1, int key2)
		{
			return Math.Ceiling(value);
		}
	}
}
