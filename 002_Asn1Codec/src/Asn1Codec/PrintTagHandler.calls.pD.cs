using System.IO;

namespace Asn1Codec
{
	internal sealed partial class PrintTagHandler
	{
		/// <summary>Call proxy: whether a path is rooted.</summary>
		internal static bool ResolveFlag<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Path.IsPathRooted((string)(object)path);
		}
	}
}
