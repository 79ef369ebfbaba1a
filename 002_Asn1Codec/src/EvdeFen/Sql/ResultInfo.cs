namespace EvdeFen.Sql
{
	/// <summary>
	/// How much of a query a source can run itself: none of it, part of it (the rest is done
	/// in memory), or all of it.
	/// </summary>
	public enum ResultInfo
	{
		None,
		Partial,
		Complete
	}
}
