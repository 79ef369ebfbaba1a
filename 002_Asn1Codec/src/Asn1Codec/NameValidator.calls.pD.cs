using System.IO;

namespace Asn1Codec
{
	/// <summary>Call proxies: whether a folder exists.</summary>
	internal sealed partial class NameValidator
	{
		internal static bool N(string path)
		{
			return Directory.Exists(path);
		}

		internal static bool N<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Directory.Exists((string)(object)path);
		}

		internal static bool Check<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Directory.Exists((string)(object)path);
		}
	}
}
