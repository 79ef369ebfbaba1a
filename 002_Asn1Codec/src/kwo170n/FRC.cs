namespace kwo170n
{
	internal static class FRC
	{
		internal static bool F<T0, T1>(T0 text, T1 suffix, int key, int check)
		{
			return ((string)(object)text).EndsWith((string)(object)suffix);
		}

		/// <summary>
		/// A list of names, held by nLH.
		/// </summary>
		internal sealed class akr
		{
			internal ng<string> T;
		}
	}
}
