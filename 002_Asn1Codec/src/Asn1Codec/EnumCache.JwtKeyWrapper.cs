using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>JwtKeyWrapper's signing algorithm names.</summary>
		internal static Dictionary<string, int> Tf;
		/// <summary>JwtKeyWrapper's certificate store type names.</summary>
		internal static Dictionary<string, int> Tz;
	}
}
