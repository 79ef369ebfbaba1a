using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The canonicalization names XmlSecurityFacade.SetCanonicalizationName takes.</summary>
		internal static Dictionary<string, int> io;

		/// <summary>The key store type names XmlSecurityFacade.SetStoreTypeName takes.</summary>
		internal static Dictionary<string, int> lkn;

		/// <summary>The key store type names XmlSecurityFacade.SetDigestTypeName takes.</summary>
		internal static Dictionary<string, int> iw;

		/// <summary>The key store type names KeyStoreWrapper3.SetKeyKindFromName takes.</summary>
		internal static Dictionary<string, int> lkm;

		/// <summary>The key store type names KeyStoreWrapper3.SetExportedKeyKindFromName takes.</summary>
		internal static Dictionary<string, int> ir;
	}
}
