using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxies: whether a file exists.</summary>
	internal static partial class PathChecker
	{
		internal static bool P(string path)
		{
			return File.Exists(path);
		}

		internal static bool IsValid<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return File.Exists((string)(object)path);
		}

		internal static bool P<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return File.Exists((string)(object)path);
		}
	}
}
