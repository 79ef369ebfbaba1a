namespace Ciphers
{
	/// <summary>
	/// Call helper for string lengths.
	/// </summary>
	internal static class AtomFeedWriter3
	{
		internal static int GetStringLength<T0>(T0 text, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).Length;
		}
	}
}
