using System.Collections.Generic;

namespace Asn1Codec
{
	internal static partial class EnumCache
	{
		/// <summary>The cipher mode names SymmetricCipher4.SetModeName takes.</summary>
		internal static Dictionary<string, int> CipherModeNames;
	}
}
