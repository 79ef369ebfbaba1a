namespace Ciphers
{
	internal partial class ChaCha20Algorithm
	{
		internal static string ResolvePath<T0>(T0 path, short check1, short check2) where T0 : class
		{
			return System.IO.Path.GetFullPath((string)(object)path);
		}
			internal static int ExtractSecond(ref System.DateTime value, char check1, char check2)
		{
			return value.Second;
		}
}
}
