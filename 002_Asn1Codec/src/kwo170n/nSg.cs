namespace kwo170n
{
	/// <summary>
	/// Visitor over the parts of a parsed SQL statement: tables, expressions, columns and
	/// conditions. Each part's WG passes itself to the matching kt.
	/// </summary>
	public interface nSg
	{
		void kt(StatementTable table);

		void kt(ERE expression);

		void kt(ERj column);

		void kt(ERQ condition);
	}
}
