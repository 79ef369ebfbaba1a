using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The names RemoteSession.SetAuthSchemeByName takes.</summary>
		internal static Dictionary<string, int> Xu;

		/// <summary>The proxy auth scheme names RemoteSession.SetCompressionName takes.</summary>
		internal static Dictionary<string, int> XT;

		/// <summary>The certificate store type names RemoteSession.SetPageFileStoreTypeName takes.</summary>
		internal static Dictionary<string, int> Xi;

		/// <summary>The certificate store type names RemoteSession.SetPageFileBodyStoreTypeName takes.</summary>
		internal static Dictionary<string, int> XY;

		/// <summary>The certificate store type names RemoteSession.SetPageFileBodyModeStoreTypeName takes.</summary>
		internal static Dictionary<string, int> XX;
	}
}
