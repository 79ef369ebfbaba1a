namespace kwo170n
{
	internal static class Lv
	{
		/// <summary>
		/// A pair of texts: a name and its alias (or value), as ERj, EdL, DirectoryListingParser, RSk, Rpa and the
		/// multicast socket keep them.
		/// </summary>
		internal sealed class TextPair
		{
			internal string j;

			internal string t;
		}
	}
}
