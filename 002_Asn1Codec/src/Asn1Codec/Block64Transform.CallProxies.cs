using System.IO;

namespace Asn1Codec
{
	internal sealed partial class Block64Transform
	{
		/// <summary>Call proxy: delete a folder.</summary>
		internal static void DeleteDirectory<T0>(T0 path, int key1, int key2) where T0 : class
		{
			Directory.Delete((string)(object)path);
		}
	}
}
