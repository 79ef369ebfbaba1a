using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names Col.SetAuthType takes.</summary>
		internal static Dictionary<string, int> lcv;

		/// <summary>The certificate store type names Col.SetCertStoreType takes.</summary>
		internal static Dictionary<string, int> lcw;

		/// <summary>The certificate store type names Col.SetSslCertStoreType takes.</summary>
		internal static Dictionary<string, int> lcx;

		/// <summary>The certificate store type names Col.SetSslServerCertStoreType takes.</summary>
		internal static Dictionary<string, int> lcy;
	}
}
