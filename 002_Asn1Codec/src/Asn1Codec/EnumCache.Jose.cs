using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>JoseCryptoContext's certificate store type names.</summary>
		internal static Dictionary<string, int> TN;

		/// <summary>JoseCryptoContext's content encryption algorithm names.</summary>
		internal static Dictionary<string, int> lkc;

		/// <summary>JoseCryptoContext's key encryption algorithm names.</summary>
		internal static Dictionary<string, int> lkd;

		/// <summary>HashAlgorithmWrapper's hash algorithm names.</summary>
		internal static Dictionary<string, int> lkb;

		/// <summary>BlockCipher's cipher mode names (BlockCipher.cs).</summary>
		internal static Dictionary<string, int> TA;

		/// <summary>SymmetricCipher2's cipher mode names (BlockCipher.cs).</summary>
		internal static Dictionary<string, int> ljv;

		/// <summary>SymmetricCipher5's cipher mode names.</summary>
		internal static Dictionary<string, int> lkl;
	}
}
