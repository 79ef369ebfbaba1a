namespace EvdeFen.Functions
{
	/// <summary>
	/// Where the pattern stands in the source text: its position, or -1 when it is not there
	/// (CONTAINS reads a negative result as "not contained").
	/// </summary>
	internal static class Sql92TextComparator
	{
		internal static int Compare(string source, string pattern)
		{
			return source.IndexOf(pattern, System.StringComparison.Ordinal);
		}
	}
}
