using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The auth scheme names DataConnection.SetAuthScheme takes.</summary>
		internal static Dictionary<string, int> Xs;

		/// <summary>The proxy auth scheme names DataConnection.SetClientCertificateTypeName takes.</summary>
		internal static Dictionary<string, int> XM;

		/// <summary>The certificate store type names DataConnection's three certificates take (SetKeyStoreTypeName, SetKeyStoreModeName, SetKeyStoreFormatName).</summary>
		internal static Dictionary<string, int> Xf, Xz, gu;
	}
}
