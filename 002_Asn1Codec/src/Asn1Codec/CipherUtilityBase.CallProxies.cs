using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxy: a generated file name.</summary>
	internal static partial class CipherUtilityBase
	{
		internal static string BuildSystemInfo(int key1, int key2)
		{
			return Path.GetRandomFileName();
		}
	}
}
