namespace Ciphers
{
	/// <summary>
	/// Call helpers that open a file for reading and parse a number.
	/// </summary>
	internal static class SmallBlockCipher
	{
		internal static System.IO.Stream OpenFileStream<T0>(T0 path, int key1, int key2) where T0 : class
		{
			return System.IO.File.OpenRead((string)(object)path);
		}

		internal static int ParseInt<T0, T1>(T0 text, System.Globalization.NumberStyles style, T1 provider, int key1, int key2) where T0 : class where T1 : System.IFormatProvider
		{
			return int.Parse((string)(object)text, style, provider);
		}
	}
}
