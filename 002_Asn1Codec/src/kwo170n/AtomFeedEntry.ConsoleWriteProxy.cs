namespace kwo170n
{
	internal partial class AtomFeedEntry
	{
		internal static void H<T0>(T0 text, int key, int check)
		{
			System.Console.Write(text);
		}
	}
}
