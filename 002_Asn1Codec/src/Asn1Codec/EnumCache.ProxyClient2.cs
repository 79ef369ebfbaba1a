using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The certificate store type names the SNPP component ProxyClient2 takes for the client certificate.</summary>
		internal static Dictionary<string, int> ClientStoreTypes;

		/// <summary>The certificate store type names ProxyClient2 takes for the server certificate.</summary>
		internal static Dictionary<string, int> ServerStoreTypes;

		/// <summary>The certificate store type names ProxyClient2 takes for the signing certificate.</summary>
		internal static Dictionary<string, int> SigningStoreTypes;
	}
}
