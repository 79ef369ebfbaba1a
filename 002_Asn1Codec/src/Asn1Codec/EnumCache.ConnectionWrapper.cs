using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The certificate store type names ConnectionWrapper.SetKeyStoreTypeName takes.</summary>
		internal static Dictionary<string, int> Yd;

		/// <summary>The certificate store type names ConnectionWrapper.SetSecondaryKeyStoreTypeName takes.</summary>
		internal static Dictionary<string, int> YA;

		/// <summary>The certificate store type names ConnectionWrapper.SetTertiaryKeyStoreTypeName takes.</summary>
		internal static Dictionary<string, int> Yb;
	}
}
