namespace EvdeFen.Sql
{
	/// <summary>
	/// How a table in a FROM clause joins the tables before it; NONE for the first table.
	/// </summary>
	public enum JoinType
	{
		NONE,
		INNER,
		LEFT,
		RIGHT,
		FULL,
		CROSS,
		NATURAL,
		COMMA
	}
}
