using System.Collections.Generic;

namespace Asn1Codec
{
	/// <summary>Name-to-value tables of the enum properties, built once on first use.</summary>
	internal static partial class EnumCache
	{
		/// <summary>SymmetricCipherWrapper2's mode names.</summary>
		internal static Dictionary<string, int> TP;
	}
}
