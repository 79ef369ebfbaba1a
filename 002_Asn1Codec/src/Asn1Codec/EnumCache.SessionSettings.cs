using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The name maps of SessionSettings' SetAuthSchemeByName, SetFormEncodingByName, the key store, key blob and certificate type setters.</summary>
		internal static Dictionary<string, int> AuthSchemeMap, FormEncodingMap, KeyStoreTypeMap, KeyBlobTypeMap, CertTypeMap;
		/// <summary>The name maps of ConnectionSettings5: auth scheme, proxy auth scheme and the three certificate store types.</summary>
		internal static Dictionary<string, int> lkr, lks, iz, Yu, YT;
	}
}
