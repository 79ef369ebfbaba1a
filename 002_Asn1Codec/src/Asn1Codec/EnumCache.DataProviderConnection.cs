using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names DataProviderConnection.SetApplicationType takes.</summary>
		internal static Dictionary<string, int> YN;

		/// <summary>The names DataProviderConnection.SetAuthTypeByName takes.</summary>
		internal static Dictionary<string, int> Ys;

		/// <summary>The store type names DataProviderConnection.SetKeyStoreTypeByName takes.</summary>
		internal static Dictionary<string, int> YM;

		/// <summary>The store type names DataProviderConnection.SetCertificateStoreTypeByName takes.</summary>
		internal static Dictionary<string, int> Yf;

		/// <summary>The store type names DataProviderConnection.SetCertificateStoreRawTypeByName takes.</summary>
		internal static Dictionary<string, int> Yz;
	}
}
