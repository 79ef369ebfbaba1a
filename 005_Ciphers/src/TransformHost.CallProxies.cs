using System.Security.Cryptography;

namespace Ciphers
{
	internal partial class TransformHost
	{
		internal static bool h<T0, T1>(T0 text, T1 suffix, int key1, int key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).EndsWith((string)(object)suffix);
		}
		internal static bool HasSuffix<T0, T1>(T0 text, T1 suffix, int key1, int key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).EndsWith((string)(object)suffix);
		}
	}
}
