namespace kwo170n
{
	internal static class FRC
	{
		internal static bool F<T0, T1>(T0 text, T1 other, int key, int check)
		{
			return string.Equals((string)(object)text, (string)(object)other);
		}

		/// <summary>
		/// A list of names, held by nLH.
		/// </summary>
		internal sealed class UsedNames
		{
			internal ng<string> T;
		}
	}
}
