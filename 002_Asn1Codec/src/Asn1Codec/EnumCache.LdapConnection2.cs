using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The certificate store type names LdapConnection2 takes for the client certificate.</summary>
		internal static Dictionary<string, int> ClientCertStoreTypes;

		/// <summary>The certificate store type names LdapConnection2 takes for its own (owner) certificate.</summary>
		internal static Dictionary<string, int> OwnerCertStoreTypes;

		/// <summary>The certificate store type names LdapConnection2 takes for the server certificate.</summary>
		internal static Dictionary<string, int> ServerCertStoreTypes;
	}
}
