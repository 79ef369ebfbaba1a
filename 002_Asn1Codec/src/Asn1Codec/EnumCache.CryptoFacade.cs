using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>CryptoFacade's key store type names.</summary>
		internal static Dictionary<string, int> KeyStoreTypes;

		/// <summary>CryptoFacade's hash algorithm names.</summary>
		internal static Dictionary<string, int> HashTypes;

		/// <summary>Another store type setting of CryptoFacade (its store type names).</summary>
		internal static Dictionary<string, int> PaddingModes;

		/// <summary>A third store type setting of CryptoFacade (its store type names).</summary>
		internal static Dictionary<string, int> BlockCodeTypes;
	}
}
