namespace kwo170n
{
	internal static partial class Epn
	{
		/// <summary>
		/// The text without its trailing whitespace (RTRIM); leading spaces stay.
		/// </summary>
		public static string ut(string text)
		{
			return text.TrimEnd();
		}
	}
}
