using System;
using System.Collections;

namespace Asn1Codec
{
	sealed partial class SignerInfo
	{
		/// <summary>The comparer of names that ignores case.</summary>
		internal static IComparer GetStringComparer(int a, int b)
		{
			return StringComparer.OrdinalIgnoreCase;
		}
	}
}
