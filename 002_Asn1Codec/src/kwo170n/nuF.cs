namespace kwo170n
{
	/// <summary>
	/// Writes query results into a cache table, as CacheTableWriter does.
	/// </summary>
	internal interface nuF
	{
		void SetWriterOption(bool value);

		nid Write(IResultCursor reader, StatementTable table, niS options);
	}
}
