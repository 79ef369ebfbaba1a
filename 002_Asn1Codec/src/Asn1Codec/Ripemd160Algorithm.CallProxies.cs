using System;

namespace Asn1Codec
{
	internal sealed partial class Ripemd160Algorithm
	{
		/// <summary>Call proxy: whether two dates are equal.</summary>
		internal static bool n(DateTime left, DateTime right, int key1, char key2)
		{
			return left == right;
		}
	}
}
