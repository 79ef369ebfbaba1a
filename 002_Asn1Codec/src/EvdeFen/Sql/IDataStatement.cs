namespace EvdeFen.Sql
{
	/// <summary>
	/// A statement being executed that hands out the data access its parts read through
	/// (BaseDataStatement and the other statement bases implement it).
	/// </summary>
	public interface IDataStatement
	{
		IDataAccess CreateDataContextChain(DataAccessOptions options);

		/// <summary>
		/// Fits a query built for one of the statement's tables to the statement's own settings.
		/// </summary>
		void Normalize(SqlParser query);
	}
}
