using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names SecureMailClient.SetAuthSchemeName takes.</summary>
		internal static Dictionary<string, int> ldi;

		/// <summary>The certificate store type names SecureMailClient.SetKeyStoreTypeName takes.</summary>
		internal static Dictionary<string, int> ldj;

		/// <summary>The certificate store type names SecureMailClient.SetKeyStoreIndexName takes.</summary>
		internal static Dictionary<string, int> ldk;

		/// <summary>The certificate store type names SecureMailClient.SetKeyStoreFlagName takes.</summary>
		internal static Dictionary<string, int> ldl;
	}
}
