using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The certificate store type names KeyStoreWrapper2.SetStoreTypeByName takes.</summary>
		internal static Dictionary<string, int> lct;

		/// <summary>The store type names KeyStoreWrapper2.SetNativeStoreByName takes.</summary>
		internal static Dictionary<string, int> lcu;
	}
}
