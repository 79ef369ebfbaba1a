namespace Ciphers
{
	/// <summary>
	/// Call helper that copies an array.
	/// </summary>
	internal static class CryptoUtil
	{
		internal static object CloneArray<T0>(T0 array, int key1, int key2) where T0 : class
		{
			return ((System.Array)(object)array).Clone();
		}
	}
}
