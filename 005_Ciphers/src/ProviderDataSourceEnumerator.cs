namespace Ciphers
{
	/// <summary>
	/// Call helper for the Unicode category of a character.
	/// </summary>
	internal static class ProviderDataSourceEnumerator
	{
		internal static System.Globalization.UnicodeCategory GetUnicodeCategory(char c, int key1, int key2)
		{
			return char.GetUnicodeCategory(c);
		}
	}
}
