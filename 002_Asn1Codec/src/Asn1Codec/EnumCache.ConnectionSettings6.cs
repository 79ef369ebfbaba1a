using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names ConnectionSettings6.SetAuthSchemeName takes.</summary>
		internal static Dictionary<string, int> AuthSchemes;

		/// <summary>The names ConnectionSettings6.SetProxyAuthSchemeName takes.</summary>
		internal static Dictionary<string, int> ProxyAuthSchemes;

		/// <summary>The certificate store type names ConnectionSettings6.SetAcceptServerCertStoreTypeName takes.</summary>
		internal static Dictionary<string, int> AcceptServerCertStoreTypes;
	}
}
