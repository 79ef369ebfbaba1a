using System.IO;

namespace Asn1Codec
{
    /// <summary>
    /// Call proxies on a path. The keyed forms pick their test from the two keys: an empty text,
    /// an existing folder or an existing file.
    /// </summary>
    internal sealed partial class NameValidator
    {
        internal static bool IsNullOrEmpty<T0>(T0 text, int key1, int key2) where T0 : class {
            return string.IsNullOrEmpty((string)(object)text);
        }

		internal static bool N(string path)
		{
			return Directory.Exists(path);
		}

		internal static bool N<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return Check<T0>(path, key1, key2);
		}

		internal static bool Check<T0>(T0 path, int key1, int key2) where T0 : class
		{
			switch ((key1 ^ key2) - 58)
			{
				case 0:
					return string.IsNullOrEmpty((string)(object)path);
				case 1:
					return Directory.Exists((string)(object)path);
				case 2:
					return File.Exists((string)(object)path);
				default:
					return false;
			}
		}
    }
}
