using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>KeyedHash's hash algorithm names.</summary>
		internal static Dictionary<string, int> HashAlgorithmNames;
	}
}
