namespace Ciphers
{
	/// <summary>
	/// Call helper for the position of a substring from a start index.
	/// </summary>
	internal static class SignedDataSequence
	{
		internal static int FindIndex<T0, T1>(T0 text, T1 value, int start, int key1, int key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, start);
		}
	}
}
