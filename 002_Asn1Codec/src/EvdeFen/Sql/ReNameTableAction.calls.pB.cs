namespace EvdeFen.Sql
{
	public partial class ReNameTableAction
	{
		/// <summary>The text in lower case (culture-independent).</summary>
		internal static string t<T0>(T0 text, int key1, int key2)
		{
			return ((string)(object)text).ToLowerInvariant();
		}
	}
}
