using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names ClientFacade.SetAuthTypeName takes.</summary>
		internal static Dictionary<string, int> lkv;

		/// <summary>The certificate store type names ClientFacade.SetCertStoreTypeName takes.</summary>
		internal static Dictionary<string, int> gH;

		/// <summary>The certificate store type names ClientFacade.SetKeyStoreTypeName takes.</summary>
		internal static Dictionary<string, int> lkw;

		/// <summary>The certificate store type names ClientFacade.SetSslCertStoreTypeName takes.</summary>
		internal static Dictionary<string, int> lkx;

		/// <summary>The certificate store type names ClientFacade.SetServerCertStoreTypeName takes.</summary>
		internal static Dictionary<string, int> gV;
	}
}
