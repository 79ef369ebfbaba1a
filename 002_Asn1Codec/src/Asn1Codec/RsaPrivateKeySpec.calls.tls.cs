using System;

namespace Asn1Codec
{
	internal partial class RsaPrivateKeySpec
	{
		/// <summary>Call proxy: the integer the text writes in the radix given.</summary>
		internal static int ParseInteger<T0>(T0 text, int radix, char first, int second)
		{
			if (((first ^ second) - 85) == 0)
			{
				return Convert.ToInt32((string)(object)text, radix);
			}
			return 0;
		}
	}
}
