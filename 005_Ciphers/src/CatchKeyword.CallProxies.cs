using MelmeTro;

namespace Ciphers {
    internal sealed partial class CatchKeyword {
		internal static int CompareText<T0, T1>(T0 text, T1 value, int key1, int key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value);
		}

		internal static int P<T0>(T0 version, int key1, int key2)
		{
			return ((System.Version)(object)version).Major;
		}
    }
}
